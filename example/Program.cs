/*
 * Drives the scene as a console loop. Level.OnSceneLoaded is hooked first, and one frame is played
 * so the pending splash load takes effect and the splash is built. Each input line then replaces
 * the whole input state of player 0, plays its frames and prints one status line. A line that
 * fails to parse prints "not read:" and changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the host's part: loads the splash, then reads lines `N [Action=value ...] [Button ...]`, holds
/// that input on Rewired player 0 for N frames, all else released, and prints the state.
/// </summary>
public static class Program {
    public static readonly string[] axes = { "Horizontal", "Vertical", "MHorizontal", "MVertical" };
    public static readonly string[] buttons = { "Run", "Jump", "Activate", "MActivate", "Camouflage" };

    public static void Main() {
        // This must come before Engine.Run: LoadScene only records the name, and the event fires
        // when the frame ends.
        SceneManager.sceneLoaded += Level.OnSceneLoaded;
        SceneManager.LoadScene("Splash");
        Engine.Run(1);
        Player input = ReInput.players.GetPlayer(0);
        string line;
        while ((line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, float> values = new Dictionary<string, float>();
            int frames = 0;
            // An empty line or a negative or non-numeric count fails; 0 frames sets the input and
            // prints without moving time.
            bool parsed = words.Length > 0 && int.TryParse(words[0], out frames) && frames >= 0;
            for (int i = 1; parsed && i < words.Length; i++) {
                string[] pair = words[i].Split('=');
                float value = 1;
                // A bare word must be a button, and Name=value must name an axis with an
                // invariant-culture number. "10 Horizontal=-1 Jump" holds Horizontal at -1 and
                // holds Jump; "Jump=1" or a bare "Horizontal" fails and ends the loop.
                parsed = pair.Length == 1 ? Array.IndexOf(buttons, pair[0]) >= 0 : pair.Length == 2
                    && Array.IndexOf(axes, pair[0]) >= 0 && float.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                values[pair[0]] = value;
            }
            if (!parsed) {
                Console.WriteLine("not read: " + line);
                continue;
            }
            foreach (string axis in axes) {
                // Axes that the line doesn't name go to 0.
                input.SetAxis(axis, values.GetValueOrDefault(axis));
            }
            foreach (string button in buttons) {
                // A button named on consecutive lines stays held, so the Rewired stub keeps its
                // first down frame and GetButtonDown is true only once.
                input.SetButton(button, values.ContainsKey(button));
            }
            Engine.Run(frames);
            Print();
        }
    }

    private static void Print() {
        string checkpoint = PlayerPrefs.GetString("LastCPName");
        Console.WriteLine(string.Join(" ", "t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture),
            SceneManager.GetActiveScene().name,
            "player=" + Position(Level.player), "pet=" + Position(Level.pet), "enemy=" + Position(Level.enemy),
            "camera=" + Position(Level.cameraFollow), "fade=" + Level.fade.alpha.ToString("F2", CultureInfo.InvariantCulture),
            "door=" + (Level.door ? Level.door.door.position + " totem=" + Level.door.totem.materials[1].color : "-"),
            "invisible=" + (Level.pet && Level.pet.currInvisible), "marker=" + (Level.marker && Level.marker.activeSelf),
            "checkpoint=" + (checkpoint == "" ? "-" : checkpoint)));
    }

    private static string Position(Component component) {
        // Null or destroyed components print as -.
        return component ? component.transform.position.ToString() : "-";
    }
}
