/*
 * Typed counterpart of the state-set builder: In collects typed wrappers from the typed machine,
 * and each reaction call is copied to all members collected so far. States added after a reaction
 * call miss it. Each member's typed On makes its own transition adapter, so the handler delegate
 * is shared while the adapters are not.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ObjectFsm
{
    public class StateSetFluid<TState> : IStateSetFluid<TState>
    {
        private readonly IFsmFluid<TState> _fsmFluid;
        private readonly List<IStateFluid<TState>> _set = new List<IStateFluid<TState>>();

        public StateSetFluid(IFsmFluid<TState> fsmFluid)
        {
            _fsmFluid = fsmFluid;
        }

        public IStateFluid<TState> OnEnter(Action onEnter)
        {
            foreach (var stateFluid in _set)
                stateFluid.OnEnter(onEnter);
            return this;
        }

        public IStateFluid<TState> OnExit(Action onExit)
        {
            foreach (var stateFluid in _set)
                stateFluid.OnExit(onExit);
            return this;
        }

        public IStateFluid<TState> On<TEvt>(EvtReaction<TState, TEvt> onEvt)
        {
            // Each member wraps onEvt with its own adapter, which is set just before each run.
            foreach (var stateFluid in _set)
                stateFluid.On<TEvt>(onEvt);
            return this;
        }

        public IStateFluid<TState> On<TEvt>(TransitionReaction<TState> transitionReaction)
        {
            foreach (var stateFluid in _set)
                stateFluid.On<TEvt>(transitionReaction);
            return this;
        }

        public IStateFluid<TState> On<TEvt>(Action reaction)
        {
            foreach (var stateFluid in _set)
                stateFluid.On<TEvt>(reaction);
            return this;
        }

        public IStateSetFluid<TState> In(TState state)
        {
            // The typed machine's In creates a new wrapper on each call, but it points at the same
            // chart entry as before.
            _set.Add(_fsmFluid.In(state));
            return this;
        }

        public IStateSetFluid<TState> In(IFsmControl<TState> child)
        {
            _set.Add(_fsmFluid.In(child));
            return this;
        }
    }
}
