/*
 * Samples Rewired player 0 once per frame into public fields that the movement scripts read. These
 * hold XZ-plane vectors for player and pet, held buttons, and presses that are true only on the
 * frame they happen.
 */
using UnityEngine;
using Rewired;

public class PlayerInput : MonoBehaviour {
    private Player player;

    public Vector3 movement;
    public bool invertMovement;
    public Vector3 mascotMovement;
    public bool invertPetMovement;
    public bool canJump;
    public bool isRunning;
    public bool hasJumped;
    public bool doActivation;
    public bool doPetActivation;
    public bool invisible;

    private void Awake() {
        player = ReInput.players.GetPlayer(0);
    }
	
	// Update is called once per frame
	void Update () {
        movement = new Vector3(player.GetAxis("Horizontal"), 0, player.GetAxis("Vertical"));
        mascotMovement = new Vector3(player.GetAxis("MHorizontal"), 0, player.GetAxis("MVertical"));
        // Inversion negates the whole vector. Axes of 0.5 and -1 give (0.5,0,-1), and inverted
        // they give (-0.5,0,1).
        movement = invertMovement ? -movement : movement;
        mascotMovement = invertPetMovement ? -mascotMovement : mascotMovement;

        isRunning = player.GetButton("Run");
        // Jump presses are ignored while canJump is false.
        hasJumped = canJump ? player.GetButtonDown("Jump") : false;
        doActivation = player.GetButtonDown("Activate");
        doPetActivation = player.GetButtonDown("MActivate");
        invisible = player.GetButton("Camouflage");
	}

    /// <summary>
    /// Reads the axes directly rather than the cached vectors. The answer therefore ignores
    /// inversion and does not depend on whether this Update has already run this frame.
    /// </summary>
    public bool IsMovingMascot() {
        return (player.GetAxis("MHorizontal") != 0 || player.GetAxis("MVertical") != 0);
    }

    public bool IsMovingPlayer() {
        return (player.GetAxis("Horizontal") != 0 || player.GetAxis("Vertical") != 0);
    }

    public bool IsPressing(string btnName) {
        return player.GetButton(btnName);
    }

    public bool Pressed(string btnName) {
        return player.GetButtonDown(btnName);
    }
}
