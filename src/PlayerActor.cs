using UnityEngine;
using UnityEngine.SceneManagement;
using matnesis.TeaTime;

/// <summary>
/// Esta clase controla al Player.
/// </summary>
public class PlayerActor : MonoBehaviour {
    public float walkSpeed, runSpeed;
    public float turnSmoothTime = .2f, jumpPower = 6f;
    public float gravityMultiplier = 1F, groundDistance = .1f;
    public LayerMask whatIsGround;
    public Animator anim;

    private float speed, turnAmount, targetRotation, turnSmoothVelocity;
    private bool isGrounded, jumpPressed;
    private Vector3 move, localRelative, groundNormal;

    public ItemActivator itemToActivate;

    /// <summary>
    /// Read every frame; a PlayerInput must sit on the same object.
    /// </summary>
    private PlayerInput input;
    private Rigidbody rbody;

    // Use this for initialization
    void Start () {
        /// Guarda referencia de lo que necesite.
        input = GetComponent<PlayerInput>();
        rbody = GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update () {
        /// Controla velocidad de personaje.
        speed = input.isRunning ? runSpeed : walkSpeed;
        // Run follows the button even when standing still.
        anim.SetBool("Run", input.isRunning);

        // The press is kept for the next physics step, which may not run in this frame.
        jumpPressed |= input.hasJumped;

        /// Si tiene un item a mano y activa el botón correspondiente, le hace la acción.
        if (itemToActivate != null && input.doActivation && !itemToActivate.active) {
            anim.SetTrigger("Action");
            itemToActivate.DoAction();
        }

        // Any non-zero stick value plays the moving animation at full direction weight.
        anim.SetFloat("Direction", input.IsMovingPlayer() ? 1 : 0);
    }

    private void FixedUpdate() {
        /// Si no está en contacto con el suelo aplica gravedad fake.
        CheckGroundStatus();
        // Velocity is written in FixedUpdate, using speed chosen in the last Update.
        move = input.movement * speed;
        // Keeps the vertical speed so gravity and jumps are not overwritten by walking.
        move.y = rbody.velocity.y;

        // Without stick input the player keeps its last facing.
        if (input.IsMovingPlayer()) {
            targetRotation = Mathf.Atan2(move.x, move.z) * Mathf.Rad2Deg;

            transform.eulerAngles = Vector3.up * Mathf.SmoothDampAngle(transform.eulerAngles.y,
                targetRotation, ref turnSmoothVelocity, turnSmoothTime);
        }
        // Horizontal velocity is replaced every physics step, so other horizontal forces do not
        // persist.
        rbody.velocity = move;

        // Jumping needs both a press since the last physics step and the grounded check.
        if (jumpPressed && isGrounded) {
            move.y = jumpPower;
            rbody.velocity = move;
        }
        jumpPressed = false;
    }

    private void CheckGroundStatus() {
        // Chequeo si está en contacto con el suelo.
        RaycastHit hitInfo;
        // Same ray as the pet: from 1.0 above the pivot down to groundDistance below it.
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hitInfo, 1f + groundDistance, whatIsGround)) {
            isGrounded = true;
            groundNormal = hitInfo.normal;
        } else {
            isGrounded = false;
            groundNormal = Vector3.up;
            // Adds gravity times (gravityMultiplier - 1), so 1 adds nothing.
            rbody.AddForce(Physics.gravity * gravityMultiplier - Physics.gravity);
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("Activator")) {
            itemToActivate = other.GetComponent<ItemActivator>();
        } else if (other.gameObject.name.Contains("Exit")) {
            // Input is cut and the body frozen so the player cannot move during the exit fade.
            input.enabled = false;
            FadeScreen.Instance.FadeIn();
            rbody.isKinematic = true;
            this.tt().Add(2f, () =>
            {
                // Level order is Nivel1.5 to Nivel2, names containing 2 to Splash, and any other
                // scene to Nivel1.5.
                if (SceneManager.GetActiveScene().name.Contains("1.5")) {
                    SceneManager.LoadScene("Nivel2");
                } else if (SceneManager.GetActiveScene().name.Contains("2")) {
                    SceneManager.LoadScene("Splash");
                } else {
                    SceneManager.LoadScene("Nivel1.5");
                }
            });
        } else if (other.gameObject.CompareTag("Death")) {
            // Same reset as the pet: fade, then reload the active scene after two seconds.
            this.tt("@ResetGame").Add(() =>
            {
                FadeScreen.Instance.FadeIn();
            }).Add(2f, () =>
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            });
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag("Activator")) {
            itemToActivate = null;
        }
    }
}
