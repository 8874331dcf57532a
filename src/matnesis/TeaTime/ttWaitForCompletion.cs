/*
 * A yield instruction that keeps a coroutine suspended until the wrapped TeaTime reports
 * IsCompleted.
 */
using UnityEngine;

namespace matnesis.TeaTime {
    internal class ttWaitForCompletion : CustomYieldInstruction {
        private TeaTime tt;

        public ttWaitForCompletion(TeaTime tt) {
            this.tt = tt;
        }

        public override bool keepWaiting {
            get { return !tt.IsCompleted; }
        }
    }
}
