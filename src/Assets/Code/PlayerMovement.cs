/*
 * Drives a Rigidbody player from Input System actions. Each physics step in the Game state, it
 * pushes the body along camera-relative input, damps horizontal velocity, records ground contact
 * with a short downward raycast and adds lift while jump is held. The jump action's performed
 * event starts a jump, which is allowed only within the coyote window after ground contact, and
 * its canceled event ends the hold. Mass, speed cap, jump force and acceleration come from one of
 * three tier settings. These are applied whenever the state manager reports a tier change, which
 * also supplies the Animator used here.
 */
using System;
using KBCore.Refs;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody))]
public class PlayerMovement : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private InputActionReference moveAction;
    [SerializeField] private InputActionReference attackAction;
    [SerializeField] private InputActionReference jumpAction;
    /// <summary>
    /// Filled from this same GameObject by the Self attribute when OnValidate runs ValidateRefs.
    /// </summary>
    [SerializeField, Self] private PlayerStateManager stateManager;
    [SerializeField, Self] private Rigidbody rb;
    [SerializeField] private Camera cam;

    [Header("Movement")]
    [SerializeField, Range(0f, 1f)] private float frictionFactor = 0.99f;
    [SerializeField, Min(0f)] private float maxSpeed = 15f;

    [Header("Jumping")]
    [SerializeField, Min(0.1f)] private float raycastLength = 0.1f;
    [SerializeField, Min(0f)] private float coyoteTime = 0.1f;
    [SerializeField, Min(0f)] private float minTimeBetweenJumps = 0.1f;

    [Header("Hold Jump Settings")]
    [SerializeField, Min(0f)] private float additionalJumpForce = 1f;
    [SerializeField, Min(0f)] private float additionalJumpForceMaxTime = 1f;
    
    /// <summary>
    /// Ground and float rays start this far above the transform position; the same value is also
    /// the debug ray's display duration.
    /// </summary>
    private const float RAYCAST_OFFSET = 0.1f;
    

    [Header("Other")]
    [SerializeField] private TierMassSettings tier1Settings;
    [SerializeField] private TierMassSettings tier2Settings;
    [SerializeField] private TierMassSettings tier3Settings;

    [SerializeField]
    private AudioSource stepSound;

    /// <summary>
    /// Turned on only by the first tier; it enables the upward float push at the end of Move.
    /// </summary>
    private bool canFloat = false;
    [SerializeField]private float tier1FloatForce = 1f;
    public float RotationSmoothTime = 0.12f;
    
    private Animator anim;
    
    /// <summary>
    /// Acceleration and jump force stay zero until a tier change event assigns them.
    /// </summary>
    private float accelerationForce;
    
    private float lastJumpTime;
    private float lastGroundedTime;
    private float jumpForce;
    private float TimeSinceLastJump => Time.time - lastJumpTime;
    private float TimeSinceLastGrounded => Time.time - lastGroundedTime;
    /// <summary>
    /// A jump needs at least minTimeBetweenJumps since the last jump, no jump still held, and
    /// ground seen within coyoteTime; for example, with coyoteTime 0.1, walking off a ledge still
    /// allows a jump for 0.1 s.
    /// </summary>
    private bool CanJump
    {
        get
        {
            if (TimeSinceLastJump < minTimeBetweenJumps)
            {
                return false;
            }

            if (IsJumping)
            {
                return false;
            }

            if (TimeSinceLastGrounded > coyoteTime) return false;

            return true;
        }
    }

    /// <summary>
    /// Set by a successful Jump and cleared when the jump action is released; JumpBoost adds lift
    /// only while it is set.
    /// </summary>
    public bool IsJumping { get; private set; }

    private float targetRotation;
    private float _rotationVelocity;
    private AnimationCommand jump;
    private AnimationCommand attack;
    private AnimationMovement movement;
    private void OnValidate() => this.ValidateRefs();

    private void Awake()
    {
        // The tier handler is the only place mass, speed, forces and the Animator are assigned.
        stateManager.OnTierChanged += StateManagerOnOnTierChanged;
    }

    private void Start()
    {
        if (!cam)
        {
            // Falls back to the main-tagged camera when none is assigned in the Inspector.
            cam = Camera.main;
        }
        moveAction.action.Enable();
        jumpAction.action.Enable();
        attackAction.action.Enable();
        // Jump runs from the input callback rather than FixedUpdate; releasing the button clears
        // IsJumping, which ends the hold boost.
        jumpAction.action.performed += _ => this.Jump();
        jumpAction.action.canceled += _ => IsJumping = false;
        movement = new Move();
    }

    private void StateManagerOnOnTierChanged(PlayerStateEnum state, Animator animator)
    {
        // Reset first so that only the first tier leaves floating on; an unknown state throws
        // before the Animator is replaced.
        canFloat = false;
        switch (state)
        {
            case PlayerStateEnum.First:
                
                rb.mass = tier1Settings.mass;
                maxSpeed = tier1Settings.maxSpeed;
                jumpForce = tier1Settings.jumpForce;
                accelerationForce = tier1Settings.accelerationForce;
                canFloat = true;
                break;
            case PlayerStateEnum.Second:
                
                rb.mass = tier2Settings.mass;
                maxSpeed = tier2Settings.maxSpeed;
                jumpForce = tier2Settings.jumpForce;
                accelerationForce = tier2Settings.accelerationForce;
                break;
            case PlayerStateEnum.Third:
                
                rb.mass = tier3Settings.mass;
                maxSpeed = tier3Settings.maxSpeed;
                jumpForce = tier3Settings.jumpForce;
                accelerationForce = tier3Settings.accelerationForce;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
        
        anim = animator;
    }

    private void FixedUpdate()
    {
        // Outside the Game state, no movement, friction, ground check or boost is applied.
        if (GameManager.GameState != GameStateEnum.Game) return;
        Move();
        Friction();
        // Runs every step so that lastGroundedTime stays current for the coyote window in CanJump.
        CheckGround();
        JumpBoost();
    }

    private void Move()
    {
        // Only the horizontal part of the velocity is read, so vertical motion does not count
        // against the speed cap.
        Vector3 xzVelocity = Vector3.ProjectOnPlane(rb.linearVelocity, Vector3.up);
        Vector2 axis = moveAction.action.ReadValue<Vector2>();

        Vector3 cameraForward = Vector3.ProjectOnPlane(cam.transform.forward, Vector3.up);
        Vector3 cameraRight = Vector3.ProjectOnPlane(cam.transform.right, Vector3.up);

        // Input is mapped onto the camera's flattened forward and right axes and scaled by mass
        // and the fixed step.
        Vector3 zForce = cameraForward * (accelerationForce * Time.fixedDeltaTime * axis.y * rb.mass);
        Vector3 xForce = cameraRight * (accelerationForce * Time.fixedDeltaTime * axis.x * rb.mass);

        Vector3 finalVelocity = xzVelocity + zForce + xForce;

        // This is the remaining speed budget: with maxSpeed 15 and horizontal speed 9, 225 - 81 =
        // 144, so the vector is clamped to 12; at or above 15 the clamp is 0 and no push is
        // applied.
        float maxSpeedSqr = maxSpeed * maxSpeed - xzVelocity.sqrMagnitude;

        finalVelocity = Vector3.ClampMagnitude(finalVelocity, Mathf.Sqrt(Mathf.Max(0f, maxSpeedSqr)));

        // The clamped vector, which includes the current horizontal velocity, is applied as a
        // continuous force.
        rb.AddForce(finalVelocity, ForceMode.Force);
        
        Vector3 inputDir = new Vector3(axis.x, 0.0f, axis.y).normalized;
        // Atan2(x, z) gives the input heading relative to forward (input (1, 0) gives 90 degrees),
        // then the camera yaw is added so steering follows the camera.
        targetRotation = Mathf.Atan2(inputDir.x, inputDir.z) * Mathf.Rad2Deg +
                         cam.transform.eulerAngles.y;
        float rotation = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetRotation, ref _rotationVelocity, RotationSmoothTime);
        transform.rotation = Quaternion.Euler(0.0f, rotation, 0.0f);
        movement.Execute(anim, rb.linearVelocity.magnitude);
        if (canFloat)
        {
            // The float raycast hits every layer except Soap.
            int layerMask = ~LayerMask.GetMask("Soap");
            rb.AddForce(tier1FloatForce * Time.deltaTime * Vector3.up, ForceMode.Force);
            // A second, equal upward push is added when anything other than Soap lies within ten
            // times raycastLength below.
            if (Physics.Raycast(transform.position + Vector3.up * RAYCAST_OFFSET, Vector3.down, 10f * raycastLength,
                    layerMask))
            {
                rb.AddForce(tier1FloatForce * Time.deltaTime * Vector3.up, ForceMode.Force);
            }
        }
    }

    private void Friction()
    {
        // Vertical velocity is left untouched, so damping does not slow jumps or falls.
        rb.linearVelocity = new Vector3(rb.linearVelocity.x * frictionFactor, rb.linearVelocity.y,
            rb.linearVelocity.z * frictionFactor);
    }

    private void Jump()
    {
        if (GameManager.GameState != GameStateEnum.Game) return;
        if (!CanJump)
        {
            return;
        }
        IsJumping = true;

        // The impulse is jumpForce times the fixed step; for example, 500 with a 0.02 s step gives
        // 10.
        rb.AddForce(Vector3.up * (jumpForce * Time.fixedDeltaTime), ForceMode.Impulse);
        // Recording the time starts both the minTimeBetweenJumps cooldown and the hold-boost
        // window.
        lastJumpTime = Time.time;
        anim.Play("BubbleJump");
     }

    private void JumpBoost()
    {
        // The boost applies only while the button is held and for at most
        // additionalJumpForceMaxTime after the jump began.
        if (!IsJumping || TimeSinceLastJump > additionalJumpForceMaxTime)
        {
            return;
        }

        rb.AddForce(Vector3.up * (additionalJumpForce * jumpForce * Time.fixedDeltaTime), ForceMode.Force);
    }

    private void CheckGround()
    {
        Debug.DrawRay(transform.position + Vector3.up * RAYCAST_OFFSET, Vector3.down * raycastLength, Color.green, RAYCAST_OFFSET);
        // Any collider within raycastLength below the raised start point counts as ground, since
        // no layer mask is used here.
        if(!Physics.Raycast(transform.position + Vector3.up * RAYCAST_OFFSET, Vector3.down, raycastLength))
        {
            return;
        }

        lastGroundedTime = Time.time;
    }
    

    /// <summary>
    /// Per-tier values copied into the Rigidbody and movement fields on a tier change.
    /// </summary>
    [Serializable]
    private struct TierMassSettings
    {
        public float mass;
        public float maxSpeed;
        public float jumpForce;
        public float accelerationForce;
    }
}
