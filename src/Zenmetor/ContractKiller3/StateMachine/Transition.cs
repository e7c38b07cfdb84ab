using System;

namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// Leaves FromState on an event of type TEvent: for the given state, or for the one the
    /// handler picks (a null pick keeps the machine where it is).
    /// </summary>
    public class Transition<TEvent> : ITransition
    {
        public IStateHandle FromState { get; private set; }

        public Type MessageType { get { return typeof(TEvent); } }

        public Func<object, IStateHandle> MessageHandler { get; private set; }

        public Transition(IStateHandle fromState, IStateHandle toState)
        {
            FromState = fromState;
            MessageHandler = message => toState;
        }

        public Transition(IStateHandle fromState, Func<TEvent, IStateHandle> handler)
        {
            FromState = fromState;
            MessageHandler = message => handler((TEvent)message);
        }
    }
}
