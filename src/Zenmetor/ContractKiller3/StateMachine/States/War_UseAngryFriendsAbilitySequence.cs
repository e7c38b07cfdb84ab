/*
 * Fires the AngryFriends ability from the unit's position and raises ShootingSequenceFinished half
 * a second later. The ticket is returned once on deactivation.
 */
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    public class War_UseAngryFriendsAbilitySequence : BaseSubstate, IStateImplementation
    {
        private ITicket _ticket;

        public War_UseAngryFriendsAbilitySequence(IAIControllable me, ITicket ticket) : base(me)
        {
            _ticket = ticket;
        }

        public void Activate()
        {
            // Assumes the unit is a BaseAIUnit. The second point is one unit along the unit's
            // local up axis from its position.
            GameplayController.GameplayAbilityController.ApplyAbility(Zenmetor.ContractKiller3.Model.AbilityType.AngryFriends, me as BaseAIUnit, (me as BaseAIUnit).transform.position, (me as BaseAIUnit).transform.position + (me as BaseAIUnit).transform.up);
            me.runner.StartCoroutine(CoroutineUtils.WaitFor(0.5f, WeAreDoneHere));
        }

        private void WeAreDoneHere()
        {
            me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
        }

        public void Deactivate()
        {
            me.runner.StopAllCoroutines();

            if (_ticket != null)
            {
                _ticket.Return();
                // Cleared so that a second Deactivate does not return the same ticket again.
                _ticket = null;
            }
        }
    }
}
