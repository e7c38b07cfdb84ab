/*
 * Puts a drone into its death presentation when the state activates: it starts the death
 * animation, silences the idle and movement loops, and plays the death sound, and it ignores all
 * events.
 */
namespace Zenmetor.ContractKiller3.Drone
{
    public class DeathState : DroneAIState
    {
        public DeathState(IDroneAIControllable me) : base(me) { }
        
        public override void Activate()
        {
            _me.model.StartDeath();
            
            _me.soundModel.StopIdle();
            _me.soundModel.StopMove();
            _me.soundModel.Die();
        }
        
        public override void Deactivate() { }
        
        public override void OnEvent(object triggeredEvent) { }
    }
}
