/*
 * Puts the support drone at rest and then at once runs the inherited UnitMoved handling, so on
 * entry it flies to the owner's drone position instead of idling where it was.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class IdleState : SupportDroneState
    {
        public IdleState(ISupportDroneControllable me) : base(me) { }

        public override void Activate()
        {
            _me.model.StartIdle();
            _me.soundModel.StartIdle();
            OnEvent(SupportDroneEvents.UnitMoved.Instance);
        }
        
        public override void Deactivate() { }
    }
}
