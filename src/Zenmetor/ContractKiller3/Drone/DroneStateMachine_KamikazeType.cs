/*
 * Wires the kamikaze drone's four states into a GenericStateMachine and passes start, stop and
 * events straight through to it. The drone begins asleep. An Alerted event wakes it into the
 * kamikaze attack, and a Killed event from sleep or from the attack leads to death. A
 * FinalSequenceState event during the attack moves it to the shut-up state.
 */
using Zenmetor.ContractKiller3.StateMachine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Drone
{
    public class DroneStateMachine_KamikazeType : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
        private GenericStateMachine _stateMachine;

        private IDroneAIControllable _droneControllable;

        private IStateHandle _sleepState;
        private IStateHandle _activeState;
        private IStateHandle _deathState;
        private IStateHandle _finalSequenceState;

        public DroneStateMachine_KamikazeType(IDroneAIControllable me)
        {
            _stateMachine = new GenericStateMachine();
            _sleepState = _stateMachine.CreateHandle(new SleepState(me));
            _activeState = _stateMachine.CreateHandle(new ActiveKamikazeState(me));
            _deathState = _stateMachine.CreateHandle(new DeathState(me));
            _finalSequenceState = _stateMachine.CreateHandle(new ShutupState(me));

            // The handles must exist before Init, because the transitions built here use them as
            // sources and targets.
            _stateMachine.Init(_sleepState, ConstructTransitions());
        }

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
            // No transition listed here starts from the death state or the shut-up state.
            yield return new Transition<DroneEvents.Alerted>(_sleepState, _activeState);
            yield return new Transition<DroneEvents.Killed>(_sleepState, _deathState);
            yield return new Transition<DroneEvents.Killed>(_activeState, _deathState);
            yield return new Transition<DroneEvents.FinalSequenceState>(_activeState, _finalSequenceState);
        }
        
        /// <summary>
        /// Constant text; this machine reports no state details.
        /// </summary>
        public string DebugInfo { get { return "none"; } }
    }
}
