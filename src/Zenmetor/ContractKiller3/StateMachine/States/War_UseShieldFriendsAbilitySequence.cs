/*
 * Casts the FriendsShielder ability from the unit's position toward a point one unit along its up
 * vector. It then reports ShootingSequenceFinished after 0.5 s so WarState picks the next
 * behaviour. Deactivate cancels that delay and returns the ticket once.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
  public class War_UseShieldFriendsAbilitySequence : BaseSubstate, IStateImplementation
  {
    private ITicket _ticket;

    public War_UseShieldFriendsAbilitySequence( IAIControllable me, ITicket ticket )
      : base( me )
    {
      _ticket = ticket;
    }

    // IStateImplementation
   
    public void Activate()
    {
      // me must be a BaseAIUnit, since its transform is read through that cast.
      GameplayController.GameplayAbilityController.ApplyAbility( AbilityType.FriendsShielder, me as BaseAIUnit, (me as BaseAIUnit).transform.position, (me as BaseAIUnit).transform.position + (me as BaseAIUnit).transform.up );
      me.runner.StartCoroutine( CoroutineUtils.WaitFor( 0.5f, WeAreDoneHere ) );
    }

    private void WeAreDoneHere()
    {
      me.messaging.TriggerEvent( BaseEvent<ShootingSequenceFinished>.Instance );
    }

    public void Deactivate()
    {
      me.runner.StopAllCoroutines();
      if ( _ticket != null )
      {
        _ticket.Return();
        _ticket = null;
      }
    }
  }
}
