/*
 * Runs a hierarchical state machine whose states are arbitrary objects or child machines, all held
 * in one chart of entries keyed by that object. Configuration calls (In, On, entry points, default
 * entry point) must come before the first Enter, Exit, Dispatch or GetState, because those set a
 * guard that makes further configuration throw. Enter resolves an entry-point token to a chart
 * entry and transits into it. Reaction handlers get a transition control that calls back into the
 * private transit methods, which exit the current entry before entering the next. A child machine
 * is entered and exited together with its parent's entry, and receives events before that entry's
 * own reactions.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ObjectFsm
{
    public class Fsm : IFsm
    {
        /// <summary>
        /// Used by Enter when it is given null; can be set only once, and only before the machine
        /// runs.
        /// </summary>
        private IEntryPoint _defaultEntryPoint ;
        /// <summary>
        /// Current entry; null before the first Enter and after Exit.
        /// </summary>
        private IStateEntry _stateEntry;

        /// <summary>
        /// One entry per key, shared by In, entry points and transitions, so reactions registered
        /// through In are the ones that run. Keys compare with the key object's Equals and
        /// GetHashCode.
        /// </summary>
        private readonly Dictionary<object, IStateEntry> _chart = new Dictionary<object, IStateEntry>();
        /// <summary>
        /// Fallback reactions keyed by event type, used only when the current entry has no reaction
        /// for that exact type.
        /// </summary>
        private readonly Dictionary<Type, Delegate> _anyStateChart = new Dictionary<Type, Delegate>();
        /// <summary>
        /// Maps each opaque token to the entry to enter and, for a child machine, the child's own
        /// entry point (null means the child's default).
        /// </summary>
        private readonly Dictionary<IEntryPoint, EntryPointData> _entryPoints = new Dictionary<IEntryPoint, EntryPointData>();
        private readonly ITransitionControl _transitionControl;
        private readonly IActionQueue _actionQueue;
        /// <summary>
        /// Never reset once set, so configuration stays locked after any runtime call.
        /// </summary>
        private bool _runtimeGuard;

        /// <summary>
        /// Handed to reaction handlers so they can trigger transitions without access to the
        /// machine's private methods.
        /// </summary>
        private class TransitionControl : ITransitionControl
        {
            private readonly Fsm _fsm;

            public TransitionControl(Fsm fsm)
            {
                _fsm = fsm;
            }

            public void TransitToState(object state)
            {
                _fsm.TransitToState(state);
            }

            public void TransitToFsm(IFsmControl child, IEntryPoint entryPoint)
            {
                _fsm.TransitToChildEntry(child, entryPoint);
            }
        }

        /// <summary>
        /// Reactions are keyed by the static type argument TEvt, so a handler for a base type does
        /// not fire for an event dispatched under a derived static type.
        /// </summary>
        private abstract class StateEntryBase : IStateEntry
        {
            private readonly ITransitionControl _transitionControl;
            private readonly Dictionary<Type, Delegate> _stateChart = new Dictionary<Type,Delegate>();
            private Action _onEnter;
            private Action _onExit;

            protected StateEntryBase(ITransitionControl transitionControl)
            {
                _transitionControl = transitionControl;
            }

            public IStateFluid OnEnter(Action onEnter)
            {
                _onEnter = onEnter;
                return this;
            }

            public IStateFluid OnExit(Action onExit)
            {
                _onExit = onExit;
                return this;
            }

            public IStateFluid On<TEvt>(EvtReaction<TEvt> onEvt)
            {
                // A second registration for the same event type replaces the first.
                _stateChart[typeof(TEvt)] = onEvt;
                return this;
            }

            public IStateFluid On<TEvt>(TransitionReaction transitionReaction)
            {
                // Stored in the two-argument form so Dispatch only ever needs one cast.
                return On<TEvt>((tc, e) => transitionReaction(tc));
            }

            public IStateFluid On<TEvt>(Action reaction)
            {
                return On<TEvt>((tc, e) => reaction());
            }

            /// <summary>
            /// OnEnter runs before PostEnter, so a parent's enter action precedes entering its
            /// child machine; Exit mirrors this, exiting the child before the parent's OnExit.
            /// </summary>
            public void Enter(IEntryPoint entryPoint)
            {
                if (_onEnter != null)
                    _onEnter();
                PostEnter(entryPoint);
            }

            public void Exit()
            {
                PreExit();
                if (_onExit != null)
                    _onExit();
            }

            /// <summary>
            /// Returns false when this entry has no reaction, which lets the machine fall back to
            /// its any-state reactions.
            /// </summary>
            public virtual bool Dispatch<TEvt>(TEvt evt)
            {
                Delegate handler;
                if (_stateChart.TryGetValue(typeof(TEvt), out handler))
                {
                    ((EvtReaction<TEvt>)handler)(_transitionControl, evt);
                    return true;
                }
                return false;
            }

            protected virtual void PreExit()
            {
            }

            public abstract object GetState();
            protected abstract void PostEnter(IEntryPoint entryPoint);
        }

        private class StateEntry : StateEntryBase
        {
            private readonly object _state;

            public StateEntry(object state, ITransitionControl transitionControl) : base(transitionControl)
            {
                _state = state;
            }

            public override object GetState()
            {
                return _state;
            }

            protected override void PostEnter(IEntryPoint entryPoint)
            {
                // Transit has already made this entry current and OnEnter has already run by the
                // time this throws.
                if (entryPoint != null)
                    throw new StateCantHaveEntryPointsException();
            }
        }

        private class FsmEntry : StateEntryBase
        {
            private readonly IFsmControl _fsm;

            public FsmEntry(IFsmControl fsm, ITransitionControl transitionControl) : base(transitionControl)
            {
                _fsm = fsm;
            }

            public override bool Dispatch<TEvt>(TEvt evt)
            {
                // The child's handling does not affect the result: if this entry has no reaction
                // of its own, the parent's any-state reaction still runs.
                _fsm.Dispatch(evt);
                return base.Dispatch(evt);
            }

            public override object GetState()
            {
                // Reports the child's current state rather than the child object, so nested
                // machines yield the innermost state.
                return _fsm.GetState();
            }

            protected override void PostEnter(IEntryPoint entryPoint)
            {
                _fsm.Enter(entryPoint);
            }

            protected override void PreExit()
            {
                _fsm.Exit();
            }
        }

        private interface IStateEntry : IStateFluid
        {
            void Enter(IEntryPoint entryPoint);
            void Exit();
            bool Dispatch<TEvt>(TEvt evt);
            object GetState();
        }

        private class EntryPointData
        {
            public IStateEntry stateEntry;
            /// <summary>
            /// Stays null for plain states.
            /// </summary>
            public IEntryPoint entryPoint;
        }

        /// <summary>
        /// Empty token; only its identity serves as the dictionary key.
        /// </summary>
        private class EntryPoint : IEntryPoint
        {
        }

        public Fsm()
        {
            _transitionControl = new TransitionControl(this);
        }

        public Fsm(IActionQueue actionQueue) : this()
        {
            _actionQueue = actionQueue;
        }
        
        public void DefaultEntryPoint(IEntryPoint defaultEntryPoint)
        {
            if (_runtimeGuard)
                throw new FsmAlreadyRunningException();
            if (_defaultEntryPoint != null)
                throw new DefaultEntryPointAlreadySetException();
            _defaultEntryPoint = defaultEntryPoint;
        }

        /// <summary>
        /// Each call makes a new token, even for the same state; all of them share the one chart
        /// entry.
        /// </summary>
        public IEntryPoint HasStateEntryPoint(object state)
        {
            if (_runtimeGuard)
                throw new FsmAlreadyRunningException();
            var entryPoint = new EntryPoint();
            // GetStateEntry creates the entry when it is missing, so adding an entry point also
            // registers the state.
            _entryPoints[entryPoint] = new EntryPointData { stateEntry = GetStateEntry(state) };
            return entryPoint;
        }

        public IEntryPoint HasFsmEntryPoint(IFsmControl child, IEntryPoint childEntryPoint)
        {
            if (_runtimeGuard)
                throw new FsmAlreadyRunningException();
            var entryPoint = new EntryPoint();
            _entryPoints[entryPoint] = new EntryPointData
                { stateEntry = GetFsmEntry(child), entryPoint = childEntryPoint };
            return entryPoint;
        }

        public IStateFluid In(object state)
        {
            if (_runtimeGuard)
                throw new FsmAlreadyRunningException();
            return GetStateEntry(state);
        }

        public IStateFluid In(IFsmControl child)
        {
            if (_runtimeGuard)
                throw new FsmAlreadyRunningException();
            return GetFsmEntry(child);
        }

        public IFsmFluid On<TEvt>(EvtReaction<TEvt> onEvt)
        {
            if (_runtimeGuard)
                throw new FsmAlreadyRunningException();
            _anyStateChart[typeof(TEvt)] = onEvt;
            return this;
        }

        public IFsmFluid On<TEvt>(TransitionReaction transitionReaction)
        {
            return On<TEvt>((tc, e) => transitionReaction(tc));
        }

        public IFsmFluid On<TEvt>(Action reaction)
        {
            return On<TEvt>((tc, e) => reaction());
        }


        public void Enter(IEntryPoint entryPoint)
        {
            // Set before the checks, so even an Enter that throws locks configuration.
            _runtimeGuard = true;
            
            // A second Enter needs an Exit first.
            if (_stateEntry != null)
                throw new AlreadyEnteredException();

            var ep = entryPoint;
            if (ep == null)
            {
                if (_defaultEntryPoint == null)
                    throw new DefaultEntryPointNotSetException();
                ep = _defaultEntryPoint;
            }

            EntryPointData entryPointData;
            // A token created by another machine is not found here and causes
            // InvalidEntryPointException.
            if (_entryPoints.TryGetValue(ep, out entryPointData))
                Transit(entryPointData.stateEntry, entryPointData.entryPoint);
            else
                throw new InvalidEntryPointException();
        }

        public void Exit()
        {
            _runtimeGuard = true;
            if (_stateEntry == null)
                throw new FsmNotInStateException();
            // A null target exits the current entry and leaves the machine not in any state.
            Transit(null, null);
        }

        public void Dispatch<TEvt>(TEvt evt)
        {
            _runtimeGuard = true;
            if (_stateEntry == null)
                throw new FsmNotInStateException();

            // With a queue, dispatch is deferred to it; the not-in-state check happens now, but
            // the state may change before the queued action runs; a machine exited by then drops it.
            if (_actionQueue != null)
                _actionQueue.Execute(() => DispatchImpl(evt));
            else
                DispatchImpl(evt);
        }

        public object GetState()
        {
            _runtimeGuard = true;
            if (_stateEntry == null)
                throw new FsmNotInStateException();
            return _stateEntry.GetState();
        }

        /// <summary>
        /// If the key is already present, the existing entry is returned, whichever kind it is.
        /// </summary>
        private IStateEntry GetStateEntry(object state)
        {
            IStateEntry stateEntry;
            if (!_chart.TryGetValue(state, out stateEntry))
                _chart[state] = stateEntry = new StateEntry(state, _transitionControl);
            return stateEntry;
        }

        private IStateEntry GetFsmEntry(IFsmControl fsm)
        {
            IStateEntry stateEntry;
            if (!_chart.TryGetValue(fsm, out stateEntry))
                _chart[fsm] = stateEntry = new FsmEntry(fsm, _transitionControl);
            return stateEntry;
        }

        private void DispatchImpl<TEvt>(TEvt evt)
        {
            Delegate handler;
            // Needed for queued dispatch, which can run after Exit has cleared the current entry.
            if (_stateEntry == null)
                return;
            // Example: if the current state reacts to Tick, its handler runs and the fallback is
            // skipped; if it does not, the fallback registered for typeof(Tick), if any, runs.
            if (!_stateEntry.Dispatch(evt) && _anyStateChart.TryGetValue(typeof(TEvt), out handler))
                ((EvtReaction<TEvt>)handler)(_transitionControl, evt);
        }

        /// <summary>
        /// Creates the entry when missing, so a handler can transit to a state never configured
        /// with In; that state has no reactions.
        /// </summary>
        private void TransitToState(object state)
        {
            IStateEntry stateEntry;
            if (!_chart.TryGetValue(state, out stateEntry))
                _chart[state] = stateEntry = new StateEntry(state, _transitionControl);
            Transit(stateEntry, null);
        }

        private void TransitToChildEntry(IFsmControl child, IEntryPoint entryPoint)
        {
            IStateEntry childEntry;
            if (!_chart.TryGetValue(child, out childEntry))
                _chart[child] = childEntry = new FsmEntry(child, _transitionControl);
            Transit(childEntry, entryPoint);
        }

        /// <summary>
        /// Exit runs before the new entry is assigned, and the assignment happens before Enter;
        /// transiting from A to A runs A's OnExit and then its OnEnter.
        /// </summary>
        private void Transit(IStateEntry stateEntry, IEntryPoint entryPoint)
        {
            if (_stateEntry != null)
                _stateEntry.Exit();
            _stateEntry = stateEntry;
            if (_stateEntry != null)
                _stateEntry.Enter(entryPoint);
        }
    }
}
