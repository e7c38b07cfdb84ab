/*
 * Wraps a GenericStateMachine that drives a minigun drone's AI. The constructor wraps four states
 * around the same drone as handles: sleep, active minigun, death and shut-up. It then hands them
 * to Init with sleep as the start state. Start, Stop and TriggerEvent pass straight through to the
 * inner machine. The transition table lets Alerted wake the drone and Killed reach death from
 * sleep or active. FinalSequenceState silences it only from active, and nothing leads out of death
 * or shut-up.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
    public class DroneStateMachine_MinigunType : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
        // Поля :

        /* fields_start */

        private GenericStateMachine _stateMachine;
        private IDroneAIControllable _droneControllable;
        private IStateHandle _sleepState;
        private IStateHandle _activeState;
        private IStateHandle _deathState;
        private IStateHandle _finalSequenceState;

        /* fields_end */

        /* prop_start */

        public string DebugInfo
        {
            get
            {
                return "none";
            }
        }
        
        /* prop_end */

        //--------------------------------------------------------------
        // Методы :

        /* methods_start */

        public DroneStateMachine_MinigunType(IDroneAIControllable me)
        {
            // Every handle has to be assigned before Init is called, because the transition
            // sequence reads these fields.
            _stateMachine = new GenericStateMachine();
            _sleepState = _stateMachine.CreateHandle(new SleepState(me));
            _activeState = _stateMachine.CreateHandle(new ActiveMinigunState(me));
            _deathState = _stateMachine.CreateHandle(new DeathState(me));
            _finalSequenceState = _stateMachine.CreateHandle(new ShutupState(me));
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

        /// <summary>
        /// This is a lazy iterator, so the handle fields are read only when the sequence is
        /// enumerated, not when the method is called. Each transition is keyed on an event type.
        /// The same Killed event appears twice so that it reaches death from either live state.
        /// </summary>
        private System.Collections.Generic.IEnumerable<ITransition> ConstructTransitions()
        {
            yield return new Transition<DroneEvents.Alerted>(_sleepState, _activeState);
            yield return new Transition<DroneEvents.Killed>(_sleepState, _deathState);
            yield return new Transition<DroneEvents.Killed>(_activeState, _deathState);
            yield return new Transition<DroneEvents.FinalSequenceState>(_activeState, _finalSequenceState);
        }

        /* methods_end */
        
    }
}
