/*
 * Wraps a GenericStateMachine that holds only SyncingState and has no transitions, so the unit
 * stays in that state from Start to Stop. Start, Stop, TriggerEvent and DebugInfo forward straight
 * to the inner machine.
 */
using Zenmetor.ContractKiller3.StateMachine.States;

namespace Zenmetor.ContractKiller3.StateMachine
{
    public class SyncingUnitStateMachine : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
        private GenericStateMachine _stateMachine;
        private IStateHandle _defaultState;

        public SyncingUnitStateMachine(IAIControllable me)
        {
            _stateMachine = new GenericStateMachine();
            _defaultState = _stateMachine.CreateHandle(new SyncingState(me));
            // The handle is created first because Init takes it as the initial state.
            _stateMachine.Init(_defaultState, ConstructTransitions());
        }

        private System.Collections.Generic.IEnumerable<ITransition> ConstructTransitions()
        {
            yield break;
        }

        #region IDebugInfo

        public string DebugInfo { get { return _stateMachine.DebugInfo; } }

        #endregion

        public void Start()
        {
            _stateMachine.Start();
        }

        public void Stop()
        {
            _stateMachine.Stop();
        }

        public void TriggerEvent(object triggeredEvent)
        {
            _stateMachine.TriggerEvent(triggeredEvent);
        }
    }
}
