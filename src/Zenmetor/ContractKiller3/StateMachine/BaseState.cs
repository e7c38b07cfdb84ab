using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// A state made of substates: its own machine, built on the first activation from the
    /// substates and transitions it constructs, runs while it is active. An event reaches OnEvent
    /// first and then the inner machine.
    /// </summary>
    public abstract class BaseState : IStateImplementation, IDebugInfo
    {
        protected readonly IAIControllable me;

        private GenericStateMachine _stateMachine;

        protected BaseState(IAIControllable me)
        {
            this.me = me;
        }

        public abstract IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator);

        public abstract IEnumerable<ITransition> ConstructTransitions();

        public virtual void OnEvent(object triggeredEvent)
        {
        }

        public void Activate()
        {
            if (_stateMachine == null)
            {
                _stateMachine = new GenericStateMachine();
                var initialState = ConstructStatesAndReturnInitial(_stateMachine.CreateHandle);
                _stateMachine.Init(initialState, ConstructTransitions());
            }
            _stateMachine.Start();
        }

        public void Deactivate()
        {
            if (_stateMachine != null)
                _stateMachine.Stop();
        }

        void IStateImplementation.OnEvent(object triggeredEvent)
        {
            OnEvent(triggeredEvent);
            if (_stateMachine != null)
                _stateMachine.TriggerEvent(triggeredEvent);
        }

        public string DebugInfo
        {
            get { return _stateMachine != null ? _stateMachine.DebugInfo : "none"; }
        }
    }
}
