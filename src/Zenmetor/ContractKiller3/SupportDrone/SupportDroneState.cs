/*
 * Base for the support drone states: it keeps the controllable drone given at construction and
 * supplies a default event reaction. On a UnitMoved event the drone flies at speed 5 to the
 * position and rotation its owner reports, swapping the idle sound for the movement sound and back
 * again on arrival. No state in this set overrides OnEvent, so every one of them shares this
 * reaction.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public abstract class SupportDroneState : Zenmetor.ContractKiller3.StateMachine.IStateImplementation
    {
        protected ISupportDroneControllable _me;
        
        public abstract void Activate();
        public abstract void Deactivate();
        
        public SupportDroneState(ISupportDroneControllable controllable)
        {
            _me = controllable;
        }
        
        public virtual void OnEvent(object triggeredEvent)
        {
            if (triggeredEvent is SupportDroneEvents.UnitMoved)
            {
                _me.soundModel.StopIdle();
                _me.soundModel.StartMove();

                _me.model.StartMoveToPosition(
                    _me.owner.GetDroneTargetPosition(), 
                    _me.owner.GetDroneTargetRotation(), 5f, ()=>
                {
                    _me.soundModel.StopMove();
                    _me.soundModel.StartIdle();
                });
            }
        }
    }
}
