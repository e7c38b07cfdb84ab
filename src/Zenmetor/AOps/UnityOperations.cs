using System;
using System.Collections;
using Zenmetor.AOps.Coroutines;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Operations that run as coroutines on the engine's frames.
    /// </summary>
    public static class UnityOperations
    {
        /// <summary>
        /// Starts the routine on the starter; the operation ends when the routine does, with the
        /// exception it threw if any, logged as the engine logs a coroutine's. Cancelling stops the routine.
        /// </summary>
        public static IOperation FromRoutine(IEnumerator routine, ICoroutineStarter coroutineStarter)
        {
            return new RoutineOperation(routine, coroutineStarter);
        }

        /// <summary>
        /// A routine that waits, frame by frame, until the operation is finished.
        /// </summary>
        public static IEnumerator ToRoutine(this IOperation operation)
        {
            while (!operation.isFinished)
            {
                yield return null;
            }
        }

        private class RoutineOperation : OperationBase
        {
            private readonly ICoroutineStarter _coroutineStarter;
            private readonly IEnumerator _runner;

            public RoutineOperation(IEnumerator routine, ICoroutineStarter coroutineStarter)
            {
                _coroutineStarter = coroutineStarter;
                _runner = Run(routine);
                _coroutineStarter.StartCoroutine(_runner);
            }

            private IEnumerator Run(IEnumerator routine)
            {
                while (true)
                {
                    try
                    {
                        if (!routine.MoveNext())
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                        FinishOperation(e);
                        yield break;
                    }
                    yield return routine.Current;
                }
                FinishOperation(null);
            }

            protected override void CancelImplementation()
            {
                _coroutineStarter.StopCoroutine(_runner);
                base.CancelImplementation();
            }
        }
    }
}
