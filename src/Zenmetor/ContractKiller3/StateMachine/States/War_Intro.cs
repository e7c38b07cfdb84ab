/*
 * Announces globally that a unit entered the war state, then at once raises WarStateIntroFinished
 * on the unit's own messaging, so the intro takes no time.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    public class War_Intro : BaseSubstate, IStateImplementation
    {
        public War_Intro(IAIControllable me) : base(me) { }

        public void Activate()
        {
            GameMessenger.Get<MessageUnitWarStateActivated>().Send();
            me.messaging.TriggerEvent(WarStateIntroFinished.Instance);
        }

        public void Deactivate()
        {
            me.runner.StopAllCoroutines();
        }
    }
}
