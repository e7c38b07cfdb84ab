/*
 * Keeps a drone dormant until it is alerted, setting the model to sleep and starting the idle
 * sound loop; it reacts to no events itself.
 */
namespace Zenmetor.ContractKiller3.Drone
{
    public class SleepState : DroneAIState
    {
        public SleepState(IDroneAIControllable me) : base(me) { }
        
        public override void Activate() 
        {
            _me.model.StartSleep();
            _me.soundModel.StartIdle();
        }
        public override void Deactivate() { }
        
        public override void OnEvent(object triggeredEvent) { }
    }
}
