// Stand-in for the Rewired input plug-in, which can't be had here. The device is not rebuilt: the
// host's side sets each action by name, and the scripts read it back.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired {
    public static class ReInput {
        public static readonly PlayerHelper players = new PlayerHelper();

        public class PlayerHelper {
            private Dictionary<int, Player> list = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId) {
                if (!list.ContainsKey(playerId)) {
                    list[playerId] = new Player();
                }
                return list[playerId];
            }
        }
    }

    public class Player {
        private Dictionary<string, float> axes = new Dictionary<string, float>();
        // The buttons held, each with the frame that runs first after it went down.
        private Dictionary<string, int> buttons = new Dictionary<string, int>();

        /// <summary>
        /// Stand-in only: the host's side sets an axis.
        /// </summary>
        public void SetAxis(string actionName, float value) {
            axes[actionName] = value;
        }

        /// <summary>
        /// Stand-in only: the host's side holds or releases a button.
        /// </summary>
        public void SetButton(string actionName, bool held) {
            if (!held) {
                buttons.Remove(actionName);
            } else if (!buttons.ContainsKey(actionName)) {
                buttons[actionName] = Time.frameCount + 1;
            }
        }

        public float GetAxis(string actionName) {
            return axes.TryGetValue(actionName, out float value) ? value : 0f;
        }

        public bool GetButton(string actionName) {
            return buttons.ContainsKey(actionName);
        }

        public bool GetButtonDown(string actionName) {
            return buttons.TryGetValue(actionName, out int frame) && frame == Time.frameCount;
        }

        public bool GetAnyButtonDown() {
            return buttons.ContainsValue(Time.frameCount);
        }
    }
}
