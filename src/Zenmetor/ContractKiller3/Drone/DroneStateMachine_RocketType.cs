/*
 * Rocket-drone version of the drone AI state machine, built the same way around a
 * GenericStateMachine. It differs only in using ActiveRocketState for its active state. Sleep is
 * the entry state, and Alerted moves the drone to active. Killed goes to death from sleep or
 * active, and FinalSequenceState goes from active to shut-up. Death and shut-up have no outgoing
 * transitions here. Start, Stop and TriggerEvent just forward to the wrapped machine.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
    public class DroneStateMachine_RocketType : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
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

        public DroneStateMachine_RocketType(IDroneAIControllable me)
        {
            // All four handles are created on this one machine before Init, and the transition
            // sequence captures them there.
            _stateMachine = new GenericStateMachine();
            _sleepState = _stateMachine.CreateHandle(new SleepState(me));
            _activeState = _stateMachine.CreateHandle(new ActiveRocketState(me));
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

        private System.Collections.Generic.IEnumerable<ITransition> ConstructTransitions()
        {
            // Yielded lazily, so the handle fields are read at enumeration time. A
            // FinalSequenceState event that arrives while the drone is asleep matches no
            // transition in this table.
            yield return new Transition<DroneEvents.Alerted>(_sleepState, _activeState);
            yield return new Transition<DroneEvents.Killed>(_sleepState, _deathState);
            yield return new Transition<DroneEvents.Killed>(_activeState, _deathState);
            yield return new Transition<DroneEvents.FinalSequenceState>(_activeState, _finalSequenceState);
        }

        /* methods_end */
        
    }
}
