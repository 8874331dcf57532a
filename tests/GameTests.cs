/*
 * Drives the built scenes through whole gameplay situations by setting Rewired player 0's axes and
 * buttons, advancing frames with Engine.Run, then reading state through Level's static references
 * and PlayerPrefs. Every test starts with Load, which wipes saved prefs, releases all input and
 * switches scene, so no test depends on another's leftovers. Hold is the only way input changes,
 * and it rewrites every axis and button each call. Positions are set with Put and checked with
 * Near or exact equality when a thing must not move at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One test a job, through the scenes that example/'s Level builds, driven by Rewired player 0.
/// </summary>
public class GameTests {
    private readonly Player input = ReInput.players.GetPlayer(0);

    /// <summary>
    /// Static, so the handler is subscribed once per test run even though xUnit builds a new
    /// GameTests for every test; each scene load afterwards calls Level.OnSceneLoaded.
    /// </summary>
    static GameTests() {
        SceneManager.sceneLoaded += Level.OnSceneLoaded;
    }

    private void Load(string scene) {
        // Clearing prefs first keeps a checkpoint saved by an earlier test from placing the player
        // on the next load.
        PlayerPrefs.DeleteAll();
        Hold();
        SceneManager.LoadScene(scene);
        // Unity's LoadScene only finishes on a later frame, so one step is run before the caller
        // touches the new scene.
        Engine.Run(1);
    }

    /// <summary>
    /// Holds these axes and buttons, all else released.
    /// </summary>
    private void Hold(params (string name, float value)[] held) {
        foreach (string axis in Program.axes) {
            // A missing axis yields the default tuple, whose value is 0, so Hold(("Jump", 1))
            // leaves every axis at 0; if a name appears twice, the first entry wins.
            input.SetAxis(axis, held.FirstOrDefault(h => h.name == axis).value);
        }
        foreach (string button in Program.buttons) {
            // Buttons are pressed by presence alone, so the paired value is ignored for them.
            input.SetButton(button, held.Any(h => h.name == button));
        }
    }

    private static void Put(Component component, float x, float z) {
        // Height is always reset to 0, so Put also drops a jumping actor back to the ground plane.
        component.transform.position = new Vector3(x, 0, z);
    }

    private static void Near(Vector3 expected, Vector3 actual, float tolerance) {
        // Compares Euclidean distance, so the tolerance bounds the whole 3D error, not each axis.
        Assert.True((expected - actual).magnitude <= tolerance, expected + " is not " + actual);
    }

    private static Vector3 Saved(string who) {
        // GetFloat returns 0 for a key never written, so a missing save reads as the origin.
        return new Vector3(PlayerPrefs.GetFloat(who + "PositionX"), PlayerPrefs.GetFloat(who + "PositionY"), PlayerPrefs.GetFloat(who + "PositionZ"));
    }

    private float Walk(params (string, float)[] held) {
        float start = Level.player.transform.position.x;
        // Horizontal is appended last, so a caller's own Horizontal entry would take precedence
        // over it.
        Hold(held.Append(("Horizontal", 1)).ToArray());
        Engine.Run(25);
        Hold();
        // Returns only the x displacement over the 25 held steps; input is released again before
        // measuring.
        return Level.player.transform.position.x - start;
    }

    [Fact]
    public void SplashButtonFadesAndLoadsNivel1() {
        Load("Splash");
        Engine.Run(5);
        Hold(("Jump", 1));
        Engine.Run(90);
        // After 90 steps the fade is past half but the scene has not changed yet; 15 more steps
        // complete the switch.
        Assert.True(Level.fade.alpha > 0.5f);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Engine.Run(15);
        Assert.Equal("Nivel1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LevelOpensWithTheFadeFallingFromOne() {
        Load("Nivel1");
        Engine.Run(1);
        Assert.InRange(Level.fade.alpha, 0.95f, 1f);
        Engine.Run(100);
        Assert.True(Level.fade.alpha < 0.2f);
    }

    [Fact]
    public void PlayerWalksRunsJumpsOnlyWhenGroundedAndInverts() {
        Load("Nivel1");
        Engine.Run(5);
        // Walking covers about 2 units in 25 steps and running about 4, so Run roughly doubles
        // speed.
        Assert.InRange(Walk(), 1.5f, 2.5f);
        Assert.InRange(Walk(("Run", 1)), 3.5f, 4.5f);
        Hold(("Jump", 1));
        Engine.Run(10);
        Assert.True(Level.player.transform.position.y > 0.5f);
        Hold();
        Engine.Run(1);
        // Jump is released for one step and pressed again mid-air; a low vertical velocity shows
        // the second press did not jump.
        Hold(("Jump", 1));
        Engine.Run(2);
        Assert.True(Level.player.GetComponent<Rigidbody>().velocity.y < 5f);
        // The long wait lets the player land before the inverted walk, which must move in −x.
        Engine.Run(100);
        Level.player.GetComponent<PlayerInput>().invertMovement = true;
        Assert.True(Walk() < -1.5f);
    }

    [Fact]
    public void ActivateInTheActivatorOpensTheDoorOnceForPlayerAndPet() {
        // The same sequence runs once for the player's button and once for the pet's.
        foreach (string button in new[] { "Activate", "MActivate" }) {
            Load("Nivel1");
            Engine.Run(2);
            Put(Level.player, -6, 0);
            Put(Level.pet, -6, 2);
            Engine.Run(1);
            Hold((button, 1));
            Engine.Run(160);
            Assert.True(Level.door.door.position.y > 3.5f);
            Assert.Equal(Level.door.totemColor, Level.door.totem.materials[1].color);
            Vector3 opened = Level.door.door.position;
            Hold();
            Engine.Run(1);
            Hold((button, 1));
            Engine.Run(5);
            // Exact equality: a second press after release must not move the opened door at all.
            Assert.Equal(opened, Level.door.door.position);
        }
    }

    [Fact]
    public void CheckpointSavesAndDeathReloadsThere() {
        Load("Nivel1");
        Engine.Run(2);
        // Placing the player at x 7.2 enters the checkpoint, and one step is enough to write both
        // positions.
        Put(Level.player, 7.2f, 0);
        Vector3 pet = Level.pet.transform.position;
        Engine.Run(1);
        Vector3 savedPlayer = Saved("Character"), savedPet = Saved("Pet");
        Assert.Equal("Checkpoint", PlayerPrefs.GetString("LastCPName"));
        Near(new Vector3(7.2f, 0, 0), savedPlayer, 0.05f);
        Near(pet, savedPet, 0.05f);

        PlayerActor dead = Level.player;
        Put(Level.player, 16, 0);
        // A reload replaces the player object, so a changed reference marks the death; the loop
        // gives up after 200 steps.
        for (int i = 0; i < 200 && Level.player == dead; i++) {
            Engine.Run(1);
        }
        Engine.Run(1);
        Near(savedPlayer, Level.player.transform.position, 0.05f);
        // The pet gets a looser tolerance than the player after the reload.
        Near(savedPet, Level.pet.transform.position, 0.15f);
    }

    [Fact]
    public void ExitsFollowTheLevelOrderAndThePlayerCantMoveDuringTheFade() {
        Load("Nivel1");
        // Load runs only once: each exit leads into the next scene, and Horizontal stays held
        // across loads.
        foreach (string next in new[] { "Nivel1.5", "Nivel2", "Splash" }) {
            Engine.Run(2);
            Put(Level.player, -14, 0);
            Hold(("Horizontal", 1));
            Engine.Run(1);
            float x = Level.player.transform.position.x;
            Engine.Run(50);
            // Exact equality: with the exit's fade running, holding Horizontal must leave x
            // unchanged for 50 steps.
            Assert.Equal(x, Level.player.transform.position.x);
            Engine.Run(60);
            Assert.Equal(next, SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void PetFollowsIsSteeredAndFollowsAgainAfterItsDelay() {
        Load("Nivel1");
        Engine.Run(2);
        Put(Level.player, 14, 0);
        Engine.Run(150);
        float close = Level.pet.closeDistance;
        Assert.True((Level.player.transform.position - Level.pet.transform.position).magnitude <= close);
        Hold(("MVertical", -1));
        Engine.Run(60);
        Vector3 steered = Level.pet.transform.position;
        Assert.True(steered.z < -5f);
        Hold();
        Engine.Run(90);
        // The pet must stay exactly where it was steered for 90 steps before it follows again.
        Assert.Equal(steered, Level.pet.transform.position);
        Engine.Run(150);
        Assert.True((Level.player.transform.position - Level.pet.transform.position).magnitude <= close);
    }

    [Fact]
    public void CamouflageHidesThePetAndDrainsWhileHeld() {
        Load("Nivel1");
        Engine.Run(2);
        Put(Level.player, 0, 6);
        Put(Level.pet, 0, 8);
        Hold(("Camouflage", 1));
        Engine.Run(20);
        float drained = Level.pet.invisibleDuration;
        Assert.True(Level.pet.currInvisible);
        // The pet's alpha is 0.2 while hidden and 1 when visible, and its invisibleDuration falls
        // while Camouflage is held and refills after release.
        Assert.Equal(0.2f, Level.pet.render.material.color.a);
        Assert.True(drained < 5f);
        Hold();
        Engine.Run(20);
        Assert.False(Level.pet.currInvisible);
        Assert.Equal(1f, Level.pet.render.material.color.a);
        Assert.True(Level.pet.invisibleDuration > drained);
    }

    [Fact]
    public void EnemyPatrolsInOrderAndLogsWhatItSees() {
        Load("Nivel1");
        StringWriter log = new StringWriter();
        TextWriter stderr = Console.Error;
        // Console.Error is redirected so the enemy's messages can be read; finally restores it
        // even when an assert fails.
        Console.SetError(log);
        try {
            Engine.Run(2);
            // Behind the enemy at (0, 0, -14), which looks toward +z, then one at a time in front.
            foreach ((float player, float pet, string seen) in new[] { (-17f, -16f, ""), (-8f, -16f, "KILLLLLL"), (-17f, -9f, "Follow") }) {
                log.GetStringBuilder().Clear();
                Put(Level.player, 0, player);
                Put(Level.pet, 1, pet);
                Engine.Run(8);
                // Whole-line matching: each message must appear as its own line.
                string[] lines = log.ToString().Split('\n');
                Assert.Equal(seen == "KILLLLLL", lines.Contains("KILLLLLL"));
                Assert.Equal(seen == "Follow", lines.Contains("Follow"));
            }
        } finally {
            Console.SetError(stderr);
        }

        List<int> visits = new List<int>();
        for (int i = 0; i < 800 && visits.Count < 4; i++) {
            Engine.Run(1);
            int at = Array.FindIndex(Level.enemy.waypoints, w => (w.position - Level.enemy.transform.position).magnitude < 0.01f);
            // A waypoint is recorded only when it differs from the last recorded one, so lingering
            // on a waypoint counts once; the loop stops at four visits or 800 steps.
            if (at >= 0 && (visits.Count == 0 || visits[visits.Count - 1] != at)) {
                visits.Add(at);
            }
        }
        // Returning to 0 after 2 shows the patrol wraps back to its first waypoint.
        Assert.Equal(new[] { 0, 1, 2, 0 }, visits);
    }

    [Fact]
    public void CameraKeepsItsOffsetAndHeightAndMarkerShowsThePetOffScreen() {
        Load("Nivel1");
        Engine.Run(2);
        Vector3 offset = Level.cameraFollow.transform.position - Level.player.transform.position;
        Assert.False(Level.marker.activeSelf);
        Hold(("Horizontal", 1), ("Vertical", 1), ("Jump", 1));
        Engine.Run(20);
        Vector3 now = Level.cameraFollow.transform.position - Level.player.transform.position;
        Assert.True(Level.player.transform.position.y > 0.5f);
        // The camera's horizontal offset from the player is unchanged while its height stays at 10
        // even mid-jump.
        Near(new Vector3(offset.x, 10, offset.z), new Vector3(now.x, Level.cameraFollow.transform.position.y, now.z), 0.001f);
        Put(Level.pet, 0, 30);
        Engine.Run(1);
        // The marker is hidden while the pet is near and shown once the pet is at z 30.
        Assert.True(Level.marker.activeSelf);
    }
}
