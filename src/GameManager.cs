/*
 * Restores or seeds the saved checkpoint when the scene starts, and writes it again whenever a
 * checkpoint is taken. All state passes through PlayerPrefs keys and the single GameCheckpoints
 * component held in checkpoints. GameCheckpoints fills that component and calls SaveRegistry.
 * Start reads the saved values back with CheckRegistry and then uncovers the screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Receives the loaded values and is later replaced by whichever checkpoint was taken last. It
    /// must be assigned in the scene, because CheckRegistry reads it without a null check.
    /// </summary>
    public GameCheckpoints checkpoints;
    public List<GameCheckpoints> allCheckpoints;
    public Transform player, pet;

    private int lastCheckIndex = 0;

    // Use this for initialization
    void Start () {
        CheckRegistry();
        // Relies on FadeScreen.Instance, which FadeScreen sets in its Awake before Start methods
        // run.
        FadeScreen.Instance.FadeOutFromStart();
    }

    /// <summary>
    /// Chequea que almacena datos.
    /// Cada vez que se activa un nuevo checkpoint sobreescribe el anterior.
    /// </summary>
    private void CheckRegistry() {
        // Si existe el checkpoint...
        if (PlayerPrefs.HasKey("Checkpoint")) {
            // lo leo
            checkpoints.lastCheckPointName = PlayerPrefs.GetString("LastCPName");
            // The Checkpoint flag alone decides this branch. The other keys are read as stored,
            // and any missing key yields the PlayerPrefs default.
            checkpoints.level = PlayerPrefs.GetString("LevelName");
            checkpoints.characterPositionX = PlayerPrefs.GetFloat("CharacterPositionX");
            checkpoints.characterPositionY = PlayerPrefs.GetFloat("CharacterPositionY");
            checkpoints.characterPositionZ = PlayerPrefs.GetFloat("CharacterPositionZ");
            checkpoints.petPositionX = PlayerPrefs.GetFloat("PetPositionX");
            checkpoints.petPositionY = PlayerPrefs.GetFloat("PetPositionY");
            checkpoints.petPositionZ = PlayerPrefs.GetFloat("PetPositionZ");
            // y lo dejo
            if (!string.IsNullOrEmpty(checkpoints.lastCheckPointName)) {
                // An empty saved name leaves player and pet at their scene positions. The level
                // name is copied into checkpoints but is not compared with the active scene here.
                player.position = new Vector3(checkpoints.characterPositionX, checkpoints.characterPositionY, checkpoints.characterPositionZ);
                pet.position = new Vector3(checkpoints.petPositionX, checkpoints.petPositionY, checkpoints.petPositionZ);
            }
        } else { // Sino, se lo creo con los datos actuales.
            // First run: stores the component's current values and sets the flag, so the next load
            // takes the branch above.
            PlayerPrefs.SetString("LastCPName", checkpoints.lastCheckPointName);
            PlayerPrefs.SetString("LevelName", checkpoints.level);
            PlayerPrefs.SetFloat("CharacterPositionX", checkpoints.characterPositionX);
            PlayerPrefs.SetFloat("CharacterPositionY", checkpoints.characterPositionY);
            PlayerPrefs.SetFloat("CharacterPositionZ", checkpoints.characterPositionZ);
            PlayerPrefs.SetFloat("PetPositionX", checkpoints.petPositionX);
            PlayerPrefs.SetFloat("PetPositionY", checkpoints.petPositionY);
            PlayerPrefs.SetFloat("PetPositionZ", checkpoints.petPositionZ);
            PlayerPrefs.SetInt("Checkpoint", 1);
        }
    }

    private void OnApplicationPause(bool pause) {
        if (pause) {
        }
    }

    private void OnApplicationQuit() {
    }

    /// <summary>
    /// Writes the same keys as the seeding branch, using whatever checkpoints holds at call time.
    /// </summary>
    public void SaveRegistry() {
        PlayerPrefs.SetString("LastCPName", checkpoints.lastCheckPointName);
        PlayerPrefs.SetString("LevelName", checkpoints.level);
        PlayerPrefs.SetFloat("CharacterPositionX", checkpoints.characterPositionX);
        PlayerPrefs.SetFloat("CharacterPositionY", checkpoints.characterPositionY);
        PlayerPrefs.SetFloat("CharacterPositionZ", checkpoints.characterPositionZ);
        PlayerPrefs.SetFloat("PetPositionX", checkpoints.petPositionX);
        PlayerPrefs.SetFloat("PetPositionY", checkpoints.petPositionY);
        PlayerPrefs.SetFloat("PetPositionZ", checkpoints.petPositionZ);
        PlayerPrefs.SetInt("Checkpoint", 1);
    }
}
