/*
 * Moves the locally owned character through a CharacterController. Input callbacks, subscribed in
 * OnNetworkSpawn, set the horizontal direction and toggle sprint speed. Each Update runs
 * JumpAndGravity, which uses the grounded flag left by the previous frame, then GroundedCheck; if
 * the window has focus it moves by the horizontal input plus the vertical velocity and turns
 * toward the input direction.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Unity.Netcode;
using DungeonDelvers.Input;

public class PlayerController : NetworkBehaviour
{
    [SerializeField] private float defaultSpeed = 2f;
    [SerializeField] private float sprintSpeed = 3.5f;
    [SerializeField] private float rotateSpeed = 2f;
    [SerializeField] private float JumpHeight = 1.2f;
    [SerializeField] private float JumpTimeout = 0.25f;
    [SerializeField] private float Gravity = -15.0f;
    [SerializeField] private float FallTimeout = 0.15f;
    [SerializeField] private float groundedOffset = -0.14f;
    [SerializeField] private float groundedRadius = 0.28f;
    [SerializeField] private LayerMask groundLayerMask;
    private readonly float terminalVelocity = 53.0f;

    private InputActions inputManager;
    private CharacterController characterController;
    private float moveSpeed;
    private Vector2 horizontalTargetVector = new Vector2();
    private float verticalVelocity;
    private Vector3 inputDirection;
    private bool isSprinting;
    private float jumpTimeoutDelta;
    private float fallTimeoutDelta;
    private bool grounded = true;
    private Vector3 groundCheckSphere;

    //Spawn In
    public override void OnNetworkSpawn()
    {
        inputManager = new InputActions();
        characterController = GetComponent<CharacterController>();

        inputManager.Player.Enable();
        inputManager.Player.Move.performed += OnPlayerMove;
        inputManager.Player.Move.canceled += OnPlayerStop;
        inputManager.Player.Sprint.performed += OnSprintStateChange;

        moveSpeed = defaultSpeed;
    }

    //On Despawn
    public override void OnNetworkDespawn()
    {

        inputManager.Player.Move.performed -= OnPlayerMove;
        inputManager.Player.Move.canceled -= OnPlayerStop;
        inputManager.Player.Sprint.performed -= OnSprintStateChange;
        inputManager.Player.Disable();

    }

    private void OnPlayerMove(InputAction.CallbackContext context)
    {
        // Normalized, so a diagonal input is no faster than a straight one.
        horizontalTargetVector = context.ReadValue<Vector2>().normalized;
    }

    private void OnPlayerStop(InputAction.CallbackContext context)
    {
        horizontalTargetVector = Vector2.zero;
    }

    private void OnSprintStateChange(InputAction.CallbackContext context)
    {
        // Sprint toggles: a performed event while not sprinting turns it on; any other performed
        // event falls through and restores the default speed.
        if (!isSprinting)
        {
            if (inputManager.Player.Sprint.triggered)
            {
                isSprinting = true;
                moveSpeed = sprintSpeed;
                return;
            }
        }

        isSprinting = false;
        moveSpeed = defaultSpeed;
    }

    private void JumpAndGravity()
    {
        if (grounded)
        {
            // reset the fall timeout timer
            fallTimeoutDelta = FallTimeout;

            // stop our velocity dropping infinitely when grounded
            if (verticalVelocity < 0.0f)
            {
                // A small downward push keeps the controller pressed to the ground instead of
                // resting at zero.
                verticalVelocity = -2f;
            }

            // Jump
            if (inputManager.Player.Jump.triggered && jumpTimeoutDelta <= 0.0f)
            {
                // the square root of H * -2 * G = how much velocity needed to reach desired height
                verticalVelocity = Mathf.Sqrt(JumpHeight * -2f * Gravity);
            }

            // jump timeout
            if (jumpTimeoutDelta >= 0.0f)
            {
                // Counts down only while grounded and is reset to JumpTimeout in the air, so after
                // landing a new jump waits 0.25 s; it starts at 0, so the first jump is immediate.
                jumpTimeoutDelta -= Time.deltaTime;
            }
        }
        else
        {
            // reset the jump timeout timer
            jumpTimeoutDelta = JumpTimeout;

            // fall timeout
            if (fallTimeoutDelta >= 0.0f)
            {
                fallTimeoutDelta -= Time.deltaTime;
            }
        }

        // apply gravity over time if under terminal (multiply by delta time twice to linearly speed up over time)
        if (Mathf.Abs(verticalVelocity) < Mathf.Abs(terminalVelocity))
        {
            // Runs on grounded frames too and only while the speed's magnitude is under 53; at -15
            // and 0.02 s per frame this adds -0.3 per frame.
            verticalVelocity += Gravity * Time.deltaTime;
        }
    }

    private void GroundedCheck()
    {
        // set sphere position, with offset
        groundCheckSphere = new Vector3(transform.position.x, transform.position.y - groundedOffset, transform.position.z);
        // Only colliders on groundLayerMask count, and triggers are ignored.
        grounded = Physics.CheckSphere(groundCheckSphere, groundedRadius, groundLayerMask, QueryTriggerInteraction.Ignore);
    }

    // Update is called once per frame
    void Update()
    {
        // Instances this client does not own skip all movement and input handling.
        if (!IsOwner)
        {
            return;
        }

        JumpAndGravity();
        GroundedCheck();

        //Disables movement on focus change
        if (!Application.isFocused)
        {
            // Without focus no Move call happens, so the character neither walks nor falls.
            return;
        }


        // Input x maps to world X and y to world Z, so movement is in world axes, not relative to
        // a camera.
        inputDirection = (Vector3.right * horizontalTargetVector.x) + (Vector3.forward * horizontalTargetVector.y);

        // Horizontal and vertical parts go in one Move; for example, sprinting at 3.5 over 0.02 s
        // covers 0.07 units sideways.
        characterController.Move((inputDirection.normalized * (moveSpeed * Time.deltaTime)) + (new Vector3(0.0f, verticalVelocity, 0.0f) * Time.deltaTime));


        if (inputDirection != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(inputDirection, Vector3.up);
            // Each frame turns a fraction rotateSpeed * deltaTime of the way (about 0.03 at 60
            // fps), easing toward the target; with no input the facing is kept.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotateSpeed * Time.deltaTime);
        }
    }
}
