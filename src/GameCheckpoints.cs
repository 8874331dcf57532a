/*
 * A trigger that reacts to the first touch by a Player-layer or Mascot-layer collider. It records
 * its own name, the active scene and the current player and pet positions, then hands itself to
 * GameManager, which writes the values to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class GameCheckpoints : MonoBehaviour {
    public GameManager manager;
    public GameObject particles;
    public string lastCheckPointName, level;
    public float characterPositionX, characterPositionY, characterPositionZ;
    public float petPositionX, petPositionY, petPositionZ;
    public bool taken;

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player") || other.gameObject.layer == LayerMask.NameToLayer("Mascot")) {
            // taken makes the checkpoint fire once, so later touches by either character are
            // ignored.
            if (taken) {
                return;
            }

            lastCheckPointName = gameObject.name;
            level = SceneManager.GetActiveScene().name;
            if (particles != null) {
                particles.SetActive(true);
            }

            characterPositionX = manager.player.position.x;
            characterPositionY = manager.player.position.y;
            characterPositionZ = manager.player.position.z;

            petPositionX = manager.pet.position.x;
            petPositionY = manager.pet.position.y;
            petPositionZ = manager.pet.position.z;

            // Must come before SaveRegistry, because SaveRegistry reads every value through
            // manager.checkpoints.
            manager.checkpoints = this;
            manager.SaveRegistry();
            taken = true;
        }
    }
}
