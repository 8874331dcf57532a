/*
 * Shares reusable yield instructions: one end-of-frame object, one fixed-update object, and one
 * WaitForSeconds for each distinct duration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace matnesis.TeaTime {
    public static class ttYield {
        /// <summary>
        /// Keys match by exact float equality. 100 is only the initial capacity, and every new
        /// duration adds an entry.
        /// </summary>
        private static Dictionary<float, WaitForSeconds> _secondsCache = new Dictionary<float, WaitForSeconds>(100, new FloatComparer());
        private static WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();
        private static WaitForFixedUpdate _fixedUpdate = new WaitForFixedUpdate();

        public static WaitForEndOfFrame EndOfFrame {
            get { return _endOfFrame; }
        }

        public static WaitForFixedUpdate FixedUpdate {
            get { return _fixedUpdate; }
        }

        public static WaitForSeconds Seconds(float seconds) {
            WaitForSeconds cached = null;
            if (!_secondsCache.TryGetValue(seconds, out cached)) {
                // Calling Seconds(0.5f) twice returns one shared object, while 0.5f and 0.5001f
                // create two entries.
                _secondsCache.Add(seconds, cached = new WaitForSeconds(seconds));
            }
            return cached;
        }

        private class FloatComparer : IEqualityComparer<float> {
            bool IEqualityComparer<float>.Equals(float x, float y) {
                return x == y;
            }

            int IEqualityComparer<float>.GetHashCode(float obj) {
                return obj.GetHashCode();
            }
        }
    }
}
