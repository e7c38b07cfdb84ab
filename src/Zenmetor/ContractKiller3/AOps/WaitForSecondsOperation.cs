/*
 * Waits by running a coroutine that adds each frame's deltaTime to an elapsed counter until it
 * reaches the requested seconds, then finishes the operation. The coroutine starts in the
 * constructor, so the wait begins at creation. progress reads the same counter, and cancelling
 * stops that exact enumerator through the same starter.
 */
using System.Collections;
using UnityEngine;
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Waits the given seconds of game time, reporting the part waited as progress (0 to 1). With
    /// an owner the wait runs on the owner's behaviour, so it stops with the owner.
    /// </summary>
    public class WaitForSecondsOperation : OperationBase, IAction<float>
    {
        private readonly float _seconds;
        private readonly ICoroutineStarter _coroutineStarter;
        private readonly IEnumerator _routine;
        private float _elapsed;

        public WaitForSecondsOperation(float seconds, GameObject owner = null)
        {
            _seconds = seconds;
            // Uses the owner's first MonoBehaviour; with no owner, or none on it, the general
            // starter runs the wait.
            MonoBehaviour ownerBehaviour = owner != null ? owner.GetComponent<MonoBehaviour>() : null;
            _coroutineStarter = ownerBehaviour != null ? (ICoroutineStarter)new BehaviourCoroutineStarter(ownerBehaviour) : new CoroutineStarter();
            // Keeps the enumerator so CancelImplementation can stop exactly this routine.
            _routine = Wait();
            _coroutineStarter.StartCoroutine(_routine);
        }

        public float progress
        {
            // Example: 2 seconds with 0.5 elapsed gives 0.25. Zero or negative seconds report 1
            // rather than dividing by zero.
            get { return _seconds > 0 ? Mathf.Clamp01(_elapsed / _seconds) : 1f; }
        }

        private IEnumerator Wait()
        {
            // With zero or negative seconds the loop is skipped, and the operation finishes on the
            // coroutine's first step.
            while (_elapsed < _seconds)
            {
                yield return null;
                _elapsed += Time.deltaTime;
            }
            FinishOperation(null);
        }

        protected override void CancelImplementation()
        {
            // Stopped before the base cancel so the routine can't reach FinishOperation
            // afterwards.
            _coroutineStarter.StopCoroutine(_routine);
            base.CancelImplementation();
        }

        /// <summary>
        /// Runs the wait on the owner's behaviour, so Unity ends it when that object is deactivated
        /// or destroyed.
        /// </summary>
        private class BehaviourCoroutineStarter : ICoroutineStarter
        {
            private readonly MonoBehaviour _behaviour;

            public BehaviourCoroutineStarter(MonoBehaviour behaviour)
            {
                _behaviour = behaviour;
            }

            public object StartCoroutine(IEnumerator enumerator)
            {
                return _behaviour.StartCoroutine(enumerator);
            }

            public void StopCoroutine(IEnumerator enumerator)
            {
                _behaviour.StopCoroutine(enumerator);
            }
        }
    }
}
