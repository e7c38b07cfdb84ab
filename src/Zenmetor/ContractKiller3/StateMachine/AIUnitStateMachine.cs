/*
 * Wraps a GenericStateMachine whose five state handles are made in the constructor and passed with
 * the transition list to Init, so Start, Stop and TriggerEvent only forward to it. The unborn and
 * final-sequence handles carry no implementation; the three others each get a state object that
 * drives the same unit. Each transition is keyed by the event's type and the state it leaves.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.StateMachine.States;

namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// Machine of an enemy unit: it waits to be born, then patrols in peace (idling on a node,
    /// walking to the next) or fights at once when born into war. Seeing the player or a corpse,
    /// hearing a loud sound, being hit or alerted by others starts the war; the final sequence
    /// stops everything.
    /// </summary>
    public class AIUnitStateMachine : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
        private GenericStateMachine _stateMachine;
        private IStateHandle _unbornState;
        private IStateHandle _peaceProcessNodeState;
        private IStateHandle _peaceToNextNodeState;
        private IStateHandle _warState;
        private IStateHandle _finalSequenceState;

        public AIUnitStateMachine(IAIControllable me)
        {
            _stateMachine = new GenericStateMachine();
            // Has no implementation; only JustBorn and FinalSequenceStared have transitions out of
            // it.
            _unbornState = _stateMachine.CreateHandle(null);
            _peaceProcessNodeState = _stateMachine.CreateHandle(new Peace_ProcessNode(me));
            _peaceToNextNodeState = _stateMachine.CreateHandle(new Peace_ToNextNode(me));
            _warState = _stateMachine.CreateHandle(new WarState(me));
            _finalSequenceState = _stateMachine.CreateHandle(null);
            // Runs last because the transitions read the handle fields, which must already be set;
            // the machine starts in the unborn state.
            _stateMachine.Init(_unbornState, ConstructTransitions());
        }

        public string DebugInfo { get { return _stateMachine.DebugInfo; } }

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

        private IEnumerable<ITransition> ConstructTransitions()
        {
            // The target is picked from the event: warStateRequested true goes straight to war,
            // false to processing the first peace node.
            yield return new Transition<JustBorn>(_unbornState, born => born.warStateRequested ? _warState : _peaceProcessNodeState);
            yield return new Transition<PeaceNodeProcessed>(_peaceProcessNodeState, _peaceToNextNodeState);
            yield return new Transition<PeaceNodeArrival>(_peaceToNextNodeState, _peaceProcessNodeState);

            // The same six alarm events take either peace state to war; war has no transition back
            // to peace.
            foreach (var peaceState in new[] { _peaceProcessNodeState, _peaceToNextNodeState })
            {
                yield return new Transition<SpottedEnemy>(peaceState, _warState);
                yield return new Transition<SpottedCorpse>(peaceState, _warState);
                yield return new Transition<HeardLoudSound>(peaceState, _warState);
                yield return new Transition<DamageReceived>(peaceState, _warState);
                yield return new Transition<TookDamage>(peaceState, _warState);
                yield return new Transition<AlertedByOthers>(peaceState, _warState);
            }

            // The final sequence can be reached from every other state, unborn included, and no
            // transition leaves it.
            foreach (var state in new[] { _unbornState, _peaceProcessNodeState, _peaceToNextNodeState, _warState })
                yield return new Transition<FinalSequenceStared>(state, _finalSequenceState);
        }
    }
}
