/*
 * Lets any thread hand callbacks to a coroutine that drains them in queue order. The queue is
 * shared state guarded by a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.AOps.Coroutines;

namespace Zenmetor.AOps.MainThreadCallbackPump
{
    /// <summary>
    /// Queues callbacks from any thread and runs them, in order, from a coroutine on the main
    /// thread, once a frame.
    /// </summary>
    public class CoroutineCallbackPump : IMainThreadCallbackPump
    {
        private readonly Queue<Action> _callbacks = new Queue<Action>();

        public CoroutineCallbackPump(ICoroutineStarter coroutineStarter)
        {
            // The draining loop starts here and runs for as long as the starter keeps the
            // coroutine alive.
            coroutineStarter.StartCoroutine(Pump());
        }

        public void CallOnMainThread(Action callback)
        {
            lock (_callbacks)
            {
                _callbacks.Enqueue(callback);
            }
        }

        private IEnumerator Pump()
        {
            while (true)
            {
                while (true)
                {
                    Action callback;
                    lock (_callbacks)
                    {
                        if (_callbacks.Count == 0)
                        {
                            break;
                        }
                        callback = _callbacks.Dequeue();
                    }
                    // Called outside the lock, so a callback may enqueue more. Those run in this
                    // same drain, since the loop stops only on an empty queue.
                    callback();
                }
                // Yields once after each drain before checking again.
                yield return null;
            }
        }
    }
}
