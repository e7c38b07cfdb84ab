/*
 * Applies the same reactions to a group of states. In adds the machine's chart entry for a state,
 * and each later OnEnter, OnExit or On call is copied to every entry collected so far. Order
 * matters: a state added after a reaction call does not get that reaction. Because entries keep
 * only one reaction per event type, a repeated registration replaces the earlier one on every
 * member.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ObjectFsm
{
    public class StateSetFluid : IStateSetFluid
    {
        private readonly IFsmFluid _fsmFluid;
        private readonly List<IStateFluid> _set = new List<IStateFluid>();

        public StateSetFluid(IFsmFluid fsmFluid)
        {
            _fsmFluid = fsmFluid;
        }

        public IStateFluid OnEnter(Action onEnter)
        {
            // Replaces any enter action the member already had.
            foreach (var stateFluid in _set)
                stateFluid.OnEnter(onEnter);
            return this;
        }

        public IStateFluid OnExit(Action onExit)
        {
            foreach (var stateFluid in _set)
                stateFluid.OnExit(onExit);
            return this;
        }

        public IStateFluid On<TEvt>(EvtReaction<TEvt> onEvt)
        {
            foreach (var stateFluid in _set)
                stateFluid.On<TEvt>(onEvt);
            return this;
        }

        public IStateFluid On<TEvt>(TransitionReaction transitionReaction)
        {
            foreach (var stateFluid in _set)
                stateFluid.On<TEvt>(transitionReaction);
            return this;
        }

        public IStateFluid On<TEvt>(Action reaction)
        {
            foreach (var stateFluid in _set)
                stateFluid.On<TEvt>(reaction);
            return this;
        }

        public IStateSetFluid In(object state)
        {
            // Duplicates are not checked; a state added twice is configured twice, which ends the
            // same because registrations replace.
            _set.Add(_fsmFluid.In(state));
            return this;
        }

        public IStateSetFluid In(IFsmControl child)
        {
            _set.Add(_fsmFluid.In(child));
            return this;
        }
    }
}
