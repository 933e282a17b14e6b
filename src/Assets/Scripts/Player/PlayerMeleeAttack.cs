using System;
using System.Collections.Generic;
using KBCore.Refs;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerMeleeAttack : MonoBehaviour
{
    [SerializeField, Min(0f)] float bubblePowerCost = 2.5f;

    [SerializeField] private InputActionReference attackAction;
    [SerializeField, Self] PlayerStateManager stateManager;
    [SerializeField] private Animator animator;
    private AnimationIntCommand attackAnimation;
    private ArmAttack[] armAttacks;

    void OnValidate()
    {
        // this ensures SceneRef component is not null
        this.ValidateRefs();
    }

    void Start()
    {
        // Add the specific animation using the [+ values] from the animator
        attackAnimation = new AttackT3();

        // Subscribe to tier change events
        stateManager.OnTierChanged += StateManagerOnOnTierChanged;

        // Find all ArmAttack objects in the children recursively
        armAttacks = GetComponentsInChildren<ArmAttack>(true);

        // Disable the collider of each ArmAttack object
        foreach (ArmAttack armAttack in armAttacks)
        {
            Collider armAttackCollider = armAttack.GetComponent<Collider>();
            if (armAttackCollider != null)
            {
                armAttackCollider.enabled = false;
            }
            else
            {
                Debug.LogWarning("Collider not found on the ArmAttack object.");
            }
        }
    }


    private void StateManagerOnOnTierChanged(PlayerStateEnum state, Animator _)
    {
        enabled = state == PlayerStateEnum.Third;
    }

    void Update()
    {
        if (!enabled)
            return;
        if (GameManager.PlayerState != PlayerStateEnum.Third)
            return;
        if (!gameObject.activeSelf)
            return;
        if (GameManager.GameState != GameStateEnum.Game)
            return;

        if (attackAction.action.WasPressedThisFrame())
        {
            // The int Range excludes its max, so this picks 1 to 3; 0 below means no attack.
            attackAnimation.Execute(animator, UnityEngine.Random.Range(1, 4));

            // Activate the colliders for the player's arm objects
            ActivateArmAttackColliders();


        }

        else
        {
            // Runs on every frame without a press, resetting the value to 0.
            attackAnimation.Execute(animator, 0);
        }
    }

    private void ActivateArmAttackColliders()
    {
        // Cancels earlier timers so a new press gets a full 0.75 s; an old timer would otherwise
        // switch the colliders off early.
        StopAllCoroutines();
        foreach (ArmAttack armAttack in armAttacks)
        {
            Collider armAttackCollider = armAttack.GetComponent<Collider>();
            if (armAttackCollider != null)
            {
                armAttackCollider.enabled = true;

                // Implement a coroutine to disable the collider after a short delay
                StartCoroutine(DisableColliderAfterDelay(armAttackCollider, 0.75f));
            }
        }
    }

    private System.Collections.IEnumerator DisableColliderAfterDelay(Collider collider, float delay)
    {
        yield return new WaitForSeconds(delay);
        collider.enabled = false;
    }
}
