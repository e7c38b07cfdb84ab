/*
 * Holds a drone idle once the final sequence begins: activation only switches the model to idle,
 * leaves sounds as they are, and events are ignored.
 */
namespace Zenmetor.ContractKiller3.Drone
{
    public class ShutupState : DroneAIState
    {
        public ShutupState(IDroneAIControllable me) : base(me) { }
        
        public override void Activate() { _me.model.StartIdle(); }
        public override void Deactivate() { }
        
        public override void OnEvent(object triggeredEvent) { }
    }
}
