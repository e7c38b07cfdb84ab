/*
 * On activation, plays the support drone's death: it starts the death animation, stops the idle
 * and movement sounds, and plays the death sound, keeping the inherited UnitMoved handling.
 */
namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class DeathState : SupportDroneState
    {
        public DeathState(ISupportDroneControllable me) : base(me) { }
        
        public override void Activate()
        {
            _me.model.StartDeath();
            
            _me.soundModel.StopIdle();
            _me.soundModel.StopMove();
            _me.soundModel.Die();
        }
        
        public override void Deactivate() { }
    }
}
