/*
 * Charges and fires a pooled bubble while the attack input is held. A press takes a
 * "BubbleProjectile" from the pool, parents it at the pivot, and starts the attack animation and
 * the charge sound. Update grows the bubble's size from 0 to 1 over chargeTime seconds. Release
 * launches it along the pivot's forward direction and detaches it. The component stays enabled
 * only in the second player tier.
 */
using KBCore.Refs;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerBubbleAttack : MonoBehaviour
{
    [Header("Shooting")]
    [SerializeField] float shootingForce = 10f;
    [SerializeField, Min(float.Epsilon)] float chargeTime = 1f;

    [SerializeField] private InputActionReference attackAction;
    [SerializeField, Self] PlayerStateManager stateManager;
    [SerializeField] private Animator animator;
    public Transform pivot;
    private AnimationCommand attackAnimation;
    private static readonly int AttackAnimationSpeedHash = Animator.StringToHash("Attack Anim Speed");
    [SerializeField] AudioSource audioSource;

    private BubbleProjectile bubbleProjectile;
    private bool isCharging;
    private float chargeProgress;

    void OnValidate()
    {
        // this ensures SceneRef component is not null
        this.ValidateRefs();
    }
    private void Awake()
    {
        // Subscribed in Awake rather than OnEnable, so the handler still runs while this component
        // is disabled and can switch it back on.
        stateManager.OnTierChanged += StateManagerOnOnTierChanged;
    }
    private void OnEnable()
    {
        attackAction.action.performed += StartChargingAttack;
        attackAction.action.canceled += ShootBubble;
    }
    private void OnDisable()
    {
        if(isCharging)
        {
            // Fires a bubble that is still charging, so it is not left parented to the player;
            // ShootBubble ignores the empty context.
            ShootBubble(new InputAction.CallbackContext());
        }
        attackAction.action.performed -= StartChargingAttack;
        attackAction.action.canceled -= ShootBubble;
    }
    void Start()
    {
        attackAnimation = new Attack();
        // Scales the attack animation to last chargeTime: a charge time of 0.5 seconds plays it at
        // speed 2.
        animator.SetFloat(AttackAnimationSpeedHash, 1f / chargeTime);
    }
    void Update()
    {
        if(!isCharging || chargeProgress >= 1.0f)
        {
            audioSource.Stop();
            return;
        }

        // Charge rises linearly: with chargeTime 2 and a 0.02 s frame it gains 0.01 per frame,
        // reaching full size after 100 frames.
        chargeProgress += Time.deltaTime / chargeTime;
        chargeProgress = Mathf.Clamp01(chargeProgress);
        bubbleProjectile.SetSize(chargeProgress);
    }
    private void StateManagerOnOnTierChanged(PlayerStateEnum state, Animator _)
    {
        enabled = state == PlayerStateEnum.Second;
    }
    private void StartChargingAttack(InputAction.CallbackContext _)
    {
        if(GameManager.GameState != GameStateEnum.Game)
            return;

        // spawn a bubble projectile and start charging, it should also start with scale 0 until charged
        GameObject instance = Pool.singleton.Get("BubbleProjectile");

        if(!instance) return;
        audioSource.Play();
        this.isCharging = true;
        this.chargeProgress = 0.0f;
        attackAnimation.Execute(animator, true);
        instance.transform.position = pivot.position;
        instance.transform.rotation = pivot.localRotation;
        instance.transform.SetParent(transform);
        instance.SetActive(true);
        if(!instance.TryGetComponent(out bubbleProjectile))
        {
            Debug.LogError("BubbleProjectile component not found");
        }
    }
    private void ShootBubble(InputAction.CallbackContext _)
    {
        if(!isCharging)
            return;
        audioSource.Stop();
        this.isCharging = false;
        attackAnimation.Execute(animator, false);
        bubbleProjectile.Shoot(shootingForce * pivot.forward);
        bubbleProjectile.transform.SetParent(null);
    }
}
