/*
 * One queued step: a fixed or computed time, a loop flag and a callback.
 */
using System;

namespace matnesis.TeaTime {
    internal class ttTask {
        public bool isLoop;
        public float time;
        public Func<float> timeByFunc;
        public Action callback;
        public Action<ttHandler> callbackWithHandler;
    }
}
