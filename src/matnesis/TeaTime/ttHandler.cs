/*
 * Handle given to TeaTime callbacks. It exposes timing values and lets a callback end its loop or
 * collect yield instructions in yieldsToWait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace matnesis.TeaTime {
    public class ttHandler {
        public TeaTime self;
        public float t;
        public float deltaTime;
        public float timeSinceStart;
        internal bool isLooping;
        internal bool isReversed;
        internal List<YieldInstruction> yieldsToWait;

        public void EndLoop() {
            isLooping = false;
        }

        public void Wait(YieldInstruction yi) {
            if (yieldsToWait == null) {
                yieldsToWait = new List<YieldInstruction>();
            }
            yieldsToWait.Add(yi);
        }

        public void Wait(float time) {
            // Zero or negative times add nothing.
            if (time <= 0f) {
                return;
            }
            Wait(new WaitForSeconds(time));
        }

        public void Wait(TeaTime tt) {
            // _waiting stops the same TeaTime from being waited on twice by this queue.
            if (!self._waiting.Contains(tt)) {
                self._waiting.Add(tt);
                Wait(tt.WaitForCompletion());
            }
        }

        public void Wait(Func<bool> condition, float checkDelay) {
            // Wraps the condition in a new unnamed queue on the same component and waits for that
            // queue to complete.
            Wait(self._instance.tt().Wait(condition, checkDelay));
        }
    }
}
