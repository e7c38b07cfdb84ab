/*
 * Runs a state machine whose states are handles created here, so a handle's implementation can be
 * swapped without rewiring the transitions. Init stores the initial handle and a copy of the
 * transitions, Start enters the initial state, TriggerEvent routes events, and Stop deactivates
 * whatever is active. Events that arrive while the machine is stopped are dropped.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// States are handles holding an implementation. An event triggered in the current state
    /// follows the first transition from that state for the event's type; with none, it goes to the
    /// current implementation's OnEvent. Changing state deactivates the implementation that was
    /// active and activates the new one (also when a handle got a new implementation).
    /// </summary>
    public class GenericStateMachine : IStateMachine
    {
        private class StateHandle : IStateHandle
        {
            public IStateImplementation implementation;

            public IStateHandle SetImplementation(IStateImplementation state)
            {
                implementation = state;
                return this;
            }
        }

        private IStateHandle _initialState;
        private readonly List<ITransition> _transitions = new List<ITransition>();
        private StateHandle _currentState;
        private IStateImplementation _activeImplementation;
        private bool _running;

        public IStateHandle CreateHandle(IStateImplementation state)
        {
            return new StateHandle { implementation = state };
        }

        public void Init(IStateHandle initialState, IEnumerable<ITransition> transitions)
        {
            // Init does not touch the current state. The new transitions take effect on the next
            // event, and the new initial state takes effect on the next Start.
            _initialState = initialState;
            _transitions.Clear();
            if (transitions != null)
                _transitions.AddRange(transitions);
        }

        public void Start()
        {
            if (_running)
                return;
            _running = true;
            ChangeState(_initialState);
        }

        public void Stop()
        {
            if (!_running)
                return;
            _running = false;
            // The fields are cleared before Deactivate runs, so an event triggered from within
            // Deactivate finds the machine stopped and is ignored.
            var active = _activeImplementation;
            _activeImplementation = null;
            _currentState = null;
            if (active != null)
                active.Deactivate();
        }

        public void TriggerEvent(object triggeredEvent)
        {
            if (!_running || _currentState == null || triggeredEvent == null)
                return;

            var eventType = triggeredEvent.GetType();
            // Transitions are tried in list order, and the first match ends the search even when
            // its handler returns null to stay put; OnEvent is then skipped too. A transition for
            // a base type also matches events of derived types.
            foreach (var transition in _transitions)
            {
                if (transition.FromState == _currentState && transition.MessageType.IsAssignableFrom(eventType))
                {
                    var nextState = transition.MessageHandler(triggeredEvent);
                    if (nextState != null)
                        ChangeState(nextState);
                    return;
                }
            }

            if (_activeImplementation != null)
                _activeImplementation.OnEvent(triggeredEvent);
        }

        public string DebugInfo
        {
            get
            {
                if (!_running)
                    return "stopped";
                if (_activeImplementation == null)
                    return "none";
                var debugInfo = _activeImplementation as IDebugInfo;
                return debugInfo != null
                    ? _activeImplementation.GetType().Name + " / " + debugInfo.DebugInfo
                    : _activeImplementation.GetType().Name;
            }
        }

        private void ChangeState(IStateHandle nextState)
        {
            var previous = _activeImplementation;
            // A handle not made by CreateHandle casts to null, which leaves no current state, so
            // every later event is ignored.
            _currentState = nextState as StateHandle;
            _activeImplementation = _currentState != null ? _currentState.implementation : null;
            // The old implementation is deactivated only after the fields point at the new state,
            // so an event it triggers while deactivating is matched against the new state.
            // Changing to the same handle deactivates and then reactivates its implementation.
            if (previous != null)
                previous.Deactivate();
            if (_activeImplementation != null && _running)
                _activeImplementation.Activate();
        }
    }
}
