/*
 * Empty substate with the constructor and the Activate and Deactivate pair that the other
 * substates shown here implement.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
  public class _TemplateSubstate : BaseSubstate, IStateImplementation
  {
    public _TemplateSubstate( IAIControllable me )
      : base( me )
    {
    }

    // IStateImplementation

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }
  }
}
