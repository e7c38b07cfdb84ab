/*
 * Gives a typed view over an untyped Fsm: every call forwards to the inner machine, state values
 * are boxed on the way in and cast back in GetState. Typed reactions are wrapped in untyped ones
 * through a small adapter that receives the untyped transition control each time the reaction
 * runs. In returns a wrapper around the inner chart entry, so chained configuration reaches the
 * same entry the machine uses.
 */
using System;
using Zenmetor.ObjectFsm;

namespace Zenmetor.ObjectFsm
{
	public class Fsm<TState> : IFsm<TState>
	{
	    private readonly IFsm _fsm;

		public Fsm()
		{
		    _fsm = new Fsm();
		}

        public Fsm(IActionQueue actionQueue)
        {
            _fsm = new Fsm(actionQueue);
        }

        /// <summary>
        /// Explicit implementation, so callers using IFsmControl get the same value as typed
        /// GetState, only boxed.
        /// </summary>
        object IFsmControl.GetState()
        {
            return _fsm.GetState();
        }

        public void DefaultEntryPoint(IEntryPoint defaultEntryPoint)
		{
		    _fsm.DefaultEntryPoint(defaultEntryPoint);
		}

		public IEntryPoint HasStateEntryPoint(TState state)
		{
		    return _fsm.HasStateEntryPoint(state);
		}

	    public IEntryPoint HasFsmEntryPoint(IFsmControl<TState> child, IEntryPoint childEntryPoint)
	    {
	        return _fsm.HasFsmEntryPoint(child, childEntryPoint);
	    }

        public IStateFluid<TState> In(TState state)
	    {
	        return new StateFluid<TState>(_fsm.In(state));
	    }

        public IStateFluid<TState> In(IFsmControl<TState> child)
	    {
	        return new StateFluid<TState>(_fsm.In(child));
	    }

		public IFsmFluid<TState> On<TEvt>(EvtReaction<TState, TEvt> onEvt)
		{
            // One adapter per registration, reused on every call; its inner control is set
            // immediately before the handler runs.
            var transitionControl = new TransitionControl<TState>();
            _fsm.On<TEvt>((tc, evt) =>
                {
                    transitionControl.SetTransitionControl(tc);
                    onEvt(transitionControl, evt);
                });
            return this;
        }

	    public IFsmFluid<TState> On<TEvt>(TransitionReaction<TState> transitionReaction)
	    {
            var transitionControl = new TransitionControl<TState>();
            _fsm.On<TEvt>((tc, evt) =>
            {
                transitionControl.SetTransitionControl(tc);
                transitionReaction(transitionControl);
            });
	        return this;
        }

	    public IFsmFluid<TState> On<TEvt>(Action reaction)
	    {
            // A parameterless reaction needs no adapter.
            _fsm.On<TEvt>(reaction);
            return this;
        }

		public void Enter(IEntryPoint entryPoint)
		{
			_fsm.Enter(entryPoint);
		}

		public void Exit()
		{
            _fsm.Exit();
		}

		public void Dispatch<TEvt>(TEvt evt)
		{
			_fsm.Dispatch(evt);
		}

		public TState GetState()
		{
			// The inner GetState follows child entries down to their current state, so the cast
			// applies to that innermost value.
			return (TState)_fsm.GetState();
		}

        /// <summary>
        /// Valid only after SetTransitionControl; the wrappers call it before invoking the typed
        /// reaction.
        /// </summary>
        private class TransitionControl<TS> : ITransitionControl<TS>
        {
            private ITransitionControl _transitionControl;

            public void SetTransitionControl(ITransitionControl transitionControl)
            {
                _transitionControl = transitionControl;
            }

            public void TransitToState(TS state)
            {
                _transitionControl.TransitToState(state);
            }

            public void TransitToFsm(IFsmControl<TS> child, IEntryPoint entryPoint)
            {
                _transitionControl.TransitToFsm(child, entryPoint);
            }
        }

        /// <summary>
        /// Wraps one inner chart entry; each call forwards to it and returns this wrapper for
        /// chaining.
        /// </summary>
        private class StateFluid<TS> : IStateFluid<TS>
        {
            private readonly IStateFluid _stateFluid;

            public StateFluid(IStateFluid stateFluid)
            {
                _stateFluid = stateFluid;
            }

            public IStateFluid<TS> OnEnter(Action onEnter)
            {
                _stateFluid.OnEnter(onEnter);
                return this;
            }

            public IStateFluid<TS> OnExit(Action onExit)
            {
                _stateFluid.OnExit(onExit);
                return this;
            }

            public IStateFluid<TS> On<TEvt>(EvtReaction<TS, TEvt> onEvt)
            {
                var transitionControl = new TransitionControl<TS>();
                _stateFluid.On<TEvt>((tc, evt) => {
                    transitionControl.SetTransitionControl(tc);
                    onEvt(transitionControl, evt);
                });
                return this;
            }

            public IStateFluid<TS> On<TEvt>(TransitionReaction<TS> transitionReaction)
            {
                var transitionControl = new TransitionControl<TS>();
                // Uses the inner single-argument overload, which itself wraps into the
                // two-argument form.
                _stateFluid.On<TEvt>(tc => {
                    transitionControl.SetTransitionControl(tc);
                    transitionReaction(transitionControl);
                });
                return this;
            }

            public IStateFluid<TS> On<TEvt>(Action reaction)
            {
                _stateFluid.On<TEvt>(reaction);
                return this;
            }
        }
    }
}
