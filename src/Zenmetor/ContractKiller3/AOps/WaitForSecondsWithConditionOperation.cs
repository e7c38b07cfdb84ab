using System;
using System.Collections;
using UnityEngine;
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Waits the given seconds of game time, or less: the wait ends at the first frame the
    /// condition holds. The wait runs on the owner's behaviour, so it stops with the owner.
    /// </summary>
    public class WaitForSecondsWithConditionOperation : OperationBase
    {
        private readonly float _seconds;
        private readonly Func<bool> _condition;
        private readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;

        public WaitForSecondsWithConditionOperation(float seconds, GameObject owner, Func<bool> condition)
        {
            _seconds = seconds;
            _condition = condition;
            _owner = owner.GetComponent<MonoBehaviour>();
            _routine = Wait();
            _owner.StartCoroutine(_routine);
        }

        private IEnumerator Wait()
        {
            float elapsed = 0f;
            while (elapsed < _seconds && (_condition == null || !_condition()))
            {
                yield return null;
                elapsed += Time.deltaTime;
            }
            FinishOperation(null);
        }

        protected override void CancelImplementation()
        {
            _owner.StopCoroutine(_routine);
            base.CancelImplementation();
        }
    }
}
