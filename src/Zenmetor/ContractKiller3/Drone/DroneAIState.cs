/*
 * Base for the drone AI states: each keeps the controllable drone passed at construction and must
 * supply activation, deactivation and event handling.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
    public abstract class DroneAIState : IStateImplementation
    {
        protected IDroneAIControllable _me;

        public abstract void Activate();
        public abstract void Deactivate();
        public abstract void OnEvent(object triggeredEvent);

        public DroneAIState(IDroneAIControllable controllable)
        {
            _me = controllable;
        }
    }
}
