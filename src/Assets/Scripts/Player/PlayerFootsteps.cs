/*
 * Starts the footstep sound while the parent Rigidbody moves faster than 0.1 units per second and
 * the player is not jumping, and stops it otherwise. Tier changes decide whether the sound plays
 * at all and at what pitch.
 */
using KBCore.Refs;
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour
{
    [SerializeField]
    [Range(-3f, 3f)] float pitch = 1f;
    [SerializeField]
    [Range(-3f, 3f)] float pitchHeavy = 0.5f;
    [SerializeField, Parent] Rigidbody rb;
    [SerializeField, Parent] PlayerStateManager stateManager;
    [SerializeField, Parent] PlayerMovement playerMovement;
    [SerializeField, Self] AudioSource audioSource;

    void OnValidate()
    {
        // this ensures SceneRef component is not null
        this.ValidateRefs();
    }

    private void OnEnable()
    {
        stateManager.OnTierChanged += StateManagerOnOnTierChanged;
    }

    private void OnDisable()
    {
        stateManager.OnTierChanged -= StateManagerOnOnTierChanged;
    }

    void Update()
    {
        if (playerMovement.IsJumping)
        {
            audioSource.Stop();
            return;
        }

        if (rb.linearVelocity.magnitude > 0.1f)
        {
            // Starts only when not already playing, so the clip is not restarted every frame.
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }
        else
        {
            audioSource.Stop();
        }
    }

    private void StateManagerOnOnTierChanged(PlayerStateEnum state, Animator _)
    {
        // The first tier silences footsteps by disabling the source. The second tier uses pitch,
        // the third uses the lower pitchHeavy, and any other state falls back to 1.
        audioSource.enabled = state != PlayerStateEnum.First;
        audioSource.pitch = state switch
        {
            PlayerStateEnum.Second => pitch,
            PlayerStateEnum.Third => pitchHeavy,
            _ => 1f,
        };
    }
}
