using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace matnesis.TeaTime {
    /// <summary>
    /// A queue of steps that plays by itself, as a coroutine on its behaviour, once steps are appended.
    /// A completed or stopped queue takes the next chain as a new one.
    /// </summary>
    public class TeaTime {
        internal MonoBehaviour _instance;
        internal List<TeaTime> _waiting = new List<TeaTime>();
        private List<ttTask> _tasks = new List<ttTask>();
        private int _current;
        // Counts the plays; a coroutine whose play was stopped sees it changed and ends.
        private int _run;
        private bool _isPlaying, _repeat, _immutable;

        public TeaTime(MonoBehaviour instance) {
            _instance = instance;
        }

        public bool IsCompleted {
            get { return !_isPlaying; }
        }

        public TeaTime Add(float time, Action callback) {
            return Append(new ttTask { time = time, callback = callback });
        }

        public TeaTime Add(float time) {
            return Append(new ttTask { time = time });
        }

        public TeaTime Add(Action callback) {
            return Append(new ttTask { callback = callback });
        }

        /// <summary>
        /// What the callback asks to wait for through the handler holds the next step.
        /// </summary>
        public TeaTime Add(Action<ttHandler> callback) {
            return Append(new ttTask { callbackWithHandler = callback });
        }

        /// <summary>
        /// Calls back once a frame for duration seconds; t.t is 1 on the last call, and t.EndLoop()
        /// ends it early.
        /// </summary>
        public TeaTime Loop(float duration, Action<ttHandler> callback) {
            return Append(new ttTask { isLoop = true, time = duration, callbackWithHandler = callback });
        }

        /// <summary>
        /// Holds the queue until condition is true, checked every checkDelay seconds, or every frame
        /// at 0.
        /// </summary>
        public TeaTime Wait(Func<bool> condition, float checkDelay) {
            return Loop(float.PositiveInfinity, t =>
            {
                if (condition()) {
                    t.EndLoop();
                } else {
                    t.Wait(checkDelay);
                }
            });
        }

        /// <summary>
        /// After the last step the queue starts again from its first, until it is stopped.
        /// </summary>
        public TeaTime Repeat() {
            _repeat = true;
            return this;
        }

        /// <summary>
        /// Until the queue completes or is stopped, further appends are ignored.
        /// </summary>
        public TeaTime Immutable() {
            _immutable = true;
            return this;
        }

        public TeaTime Stop() {
            _isPlaying = _repeat = _immutable = false;
            _tasks.Clear();
            _waiting.Clear();
            _run++;
            return this;
        }

        public YieldInstruction WaitForCompletion() {
            return _instance.StartCoroutine(new ttWaitForCompletion(this));
        }

        private TeaTime Append(ttTask task) {
            if (!_isPlaying) {
                _isPlaying = true;
                _current = 0;
                _instance.StartCoroutine(Play(++_run));
            } else if (_immutable) {
                return this;
            }
            _tasks.Add(task);
            return this;
        }

        private IEnumerator Play(int run) {
            // The rest of the chain is appended after this first step, in the same statement.
            yield return ttYield.EndOfFrame;
            while (run == _run) {
                if (_current == _tasks.Count) {
                    if (!_repeat) {
                        Stop();
                        yield break;
                    }
                    _current = 0;
                }
                ttTask task = _tasks[_current++];
                if (!task.isLoop && task.time > 0f) {
                    yield return ttYield.Seconds(task.time);
                    if (run != _run) {
                        yield break;
                    }
                }
                if (task.callback != null) {
                    task.callback();
                }

                ttHandler t = new ttHandler { self = this, isLooping = task.isLoop };
                while (task.callbackWithHandler != null && run == _run) {
                    if (task.isLoop) {
                        t.deltaTime = Time.deltaTime;
                        t.timeSinceStart = Math.Min(t.timeSinceStart + t.deltaTime, task.time);
                        t.isLooping = t.timeSinceStart < task.time;
                        t.t = t.isLooping ? t.timeSinceStart / task.time : 1f;
                    }
                    task.callbackWithHandler(t);
                    if (run != _run) {
                        yield break;
                    }
                    if (t.yieldsToWait != null) {
                        foreach (YieldInstruction yi in t.yieldsToWait) {
                            yield return yi;
                        }
                        t.yieldsToWait = null;
                        _waiting.Clear();
                    } else if (t.isLooping) {
                        yield return null;
                    }
                    if (!t.isLooping) {
                        break;
                    }
                }
            }
        }
    }
}
