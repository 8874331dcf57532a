/*
 * Moves the pet either from the pet axes of PlayerInput or along a NavMeshAgent path to target,
 * and hands it to a free rigidbody only for jumps. Each Update measures the distance to target,
 * picks manual or follow mode, drives the agent or the body, forwards activations and refills the
 * camouflage budget. CheckGroundStatus runs every frame and gives the pet back to the agent on
 * landing. The trigger callbacks track nearby activators, camouflage zones and death zones.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using matnesis.TeaTime;

public class MascotMovement : MonoBehaviour {
    public bool manualControl, jumpWithMain, activateWithMain, currInvisible;
    public LayerMask whatIsGround;

    private float speed, turnAmount, targetRotation, turnSmoothVelocity;
    /// <summary>
    /// Holds the full camouflage budget, copied in Start. invisibleDuration drains below it inside
    /// camouflage zones and refills toward it.
    /// </summary>
    private float invisibleDurationOrigin;
    /// <summary>
    /// Records that the pet was steered, so the pet waits waitUntilFollow seconds after being left
    /// far away before auto-follow resumes.
    /// </summary>
    private bool wasMoving, isGrounded;
    private Vector3 move, targetDistance, groundNormal;
    /// <summary>
    /// The material color captured on entering a camouflage zone and restored when invisibility
    /// ends.
    /// </summary>
    private Color meshColor;

    /// <summary>
    /// Variables de posicionamiento del Mascot.
    /// </summary>
    public float walkSpeed = 5f, runSpeed = 10f;
    public float turnSmoothTime = .2f, closeDistance = 10;
    public float waitUntilFollow = 2f, invisibleDuration = 5f, invisibleCD = 1f, jumpPower = 6f;
    public float gravityMultiplier = 1f, groundDistance = .1f;

    /// <summary>
    /// Referencia al input del player.
    /// </summary>
    public PlayerInput input;

    /// <summary>
    /// Referencia al character del player.
    /// </summary>
    public Transform target;

    /// <summary>
    /// Referencia al NavMeshAgent del Mascot.
    /// </summary>
    public NavMeshAgent agent;
    public MeshRenderer render;
    public ItemActivator itemToActivate;

    /// <summary>
    /// Referencia al Rigidbody del Mascot.
    /// </summary>
    private Rigidbody rbody;

    // Use this for initialization
    void Start () {
        rbody = GetComponent<Rigidbody>();
        invisibleDurationOrigin = invisibleDuration;
    }
    
    // Update is called once per frame
    void Update () {
        // Squared distances avoid a square root. A closeDistance of 10 compares against 100, so a
        // gap of 12 (squared, 144) counts as far.
        targetDistance = target.position - transform.position;
        speed = input.isRunning ? runSpeed : walkSpeed;
        agent.speed = speed;
        agent.acceleration = input.isRunning ? runSpeed * 2f : runSpeed;
        CheckGroundStatus();

        /// Esto es para que el mascot siga a la vaca si no lo manejo por X segundos (waitUntilFollow)
        if (targetDistance.sqrMagnitude > closeDistance * closeDistance && !input.IsMovingMascot()) {
            if (wasMoving) {
                // The same named queue is requested every frame while this holds. It loops for
                // waitUntilFollow seconds and stops itself if the pet axes move. When it finishes,
                // it clears the path and returns to follow mode.
                this.tt("@FollowDelay")
                    .Loop(waitUntilFollow, t =>
                    {
                        if (input.IsMovingMascot()) {
                            t.self.Stop();
                        }
                    }).Add(t =>
                    {
                        agent.ResetPath();
                        manualControl = false;
                        wasMoving = false;
                    }).Immutable();
            } else {
                manualControl = false;
            }
        } else if (targetDistance.sqrMagnitude <= closeDistance * closeDistance || input.IsMovingMascot()) {
            // Close or steered: switch to manual mode. While grounded the path is dropped, so the
            // agent does not pull against the input.
            manualControl = true;
            if (isGrounded) {
                agent.ResetPath();
            }
            if (input.IsMovingMascot()) {
                wasMoving = true;
            }
        }

        // Player movement keeps the agent's destination on target, even in manual mode.
        if (input.IsMovingPlayer() && isGrounded) {
            agent.SetDestination(target.position);
        }

        if (manualControl) {
            move = input.mascotMovement * speed;
            // A non-kinematic body is falling or jumping, so its own vertical speed is kept.
            if (!rbody.isKinematic) {
                move.y = rbody.velocity.y;
            }
            // The agent takes the velocity while it is enabled. During a jump the agent is off, so
            // the rigidbody moves instead.
            if (agent.enabled) {
                agent.velocity = move;
            } else {
                rbody.velocity = move;
            }

            // A jump hands the pet to physics. CheckGroundStatus restores kinematic mode and the
            // agent once the ray finds ground again.
            if (jumpWithMain && input.hasJumped && isGrounded) {
                move.y = jumpPower;
                rbody.isKinematic = false;
                agent.enabled = false;
                rbody.velocity = move;
            }
        } else if (isGrounded && !agent.hasPath) {
            // In follow mode, a grounded pet with no path is sent toward target.
            agent.SetDestination(target.position);
        }

        if (input.doActivation) {
            agent.SetDestination(target.position);
        }

        if (itemToActivate != null) {
            // activateWithMain chooses whether the player's activation button or the pet's
            // triggers the nearby item.
            if (activateWithMain && input.doActivation) {
                itemToActivate.DoAction();
            } else if (!activateWithMain && input.doPetActivation) {
                itemToActivate.DoAction();
            }
        }

        // The budget refills at invisibleCD per second while camouflage is released. With an
        // origin of 5 and a rate of 1, a budget of 2 is full again after 3 seconds.
        if (invisibleDuration < invisibleDurationOrigin && !input.invisible) {
            invisibleDuration += invisibleCD * Time.deltaTime;
        } else if (invisibleDuration <= 0f && input.invisible && invisibleDurationOrigin > 0f) {
            // Holding camouflage with an empty budget brings back the stored color.
            render.material.color = meshColor;
            currInvisible = false;
        }
    }

    /// <summary>
    /// The ray starts one unit above the pivot and reaches groundDistance below it.
    /// </summary>
    private void CheckGroundStatus() {
        // Chequeo si está en contacto con el suelo.
        Debug.DrawRay(transform.position + Vector3.up, Vector3.down * (1f + groundDistance), Color.red);
        RaycastHit hitInfo;
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hitInfo, 1f + groundDistance, whatIsGround)) {
            isGrounded = true;
            groundNormal = hitInfo.normal;

            // While grounded, the agent drives the pet and the body stays kinematic.
            rbody.isKinematic = true;
            agent.enabled = true;
        } else {
            isGrounded = false;
            groundNormal = Vector3.up;
            // Adds only the gravity beyond what the engine already applies. A multiplier of 2 adds
            // one more g, and a multiplier of 1 adds nothing.
            rbody.AddForce(Physics.gravity * gravityMultiplier - Physics.gravity);
            // While airborne, the pet turns smoothly toward its last move direction. Atan2(x, z)
            // gives the yaw, so a move of (1,0,0) gives 90 degrees.
            targetRotation = Mathf.Atan2(move.x, move.z) * Mathf.Rad2Deg;

            transform.eulerAngles = Vector3.up * Mathf.SmoothDampAngle(transform.eulerAngles.y,
                targetRotation, ref turnSmoothVelocity, turnSmoothTime);
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("Activator")) {
            itemToActivate = other.GetComponent<ItemActivator>();
        } else if (other.gameObject.CompareTag("Camouflage")) {
            meshColor = render.material.color;
        } else if (other.gameObject.CompareTag("Death")) {
            // Fades the screen to opaque, then reloads the current scene two seconds later.
            this.tt("@ResetGame").Add(() =>
            {
                FadeScreen.Instance.FadeIn();
            }).Add(2f, () =>
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            });
        }
    }

    private void OnTriggerStay(Collider other) {
        if (other.gameObject.CompareTag("Camouflage")) {
            if (input.invisible && invisibleDuration > 0f) {
                // Keeps the stored color at alpha 0.2 and drains the budget by the frame time
                // while the button is held.
                render.material.color = new Color(meshColor.r, meshColor.g, meshColor.b, .2f);
                currInvisible = true;
                if (invisibleDuration > 0f) {
                    invisibleDuration -= Time.deltaTime;
                }
            } else {
                render.material.color = meshColor;
                currInvisible = false;
            }
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag("Activator")) {
            itemToActivate = null;
        } else if (other.gameObject.CompareTag("Camouflage")) {
            render.material.color = meshColor;
            currInvisible = false;
        }
    }
}
