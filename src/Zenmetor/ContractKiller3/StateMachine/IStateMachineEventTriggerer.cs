/*
 * Narrow view that lets callers do nothing but push an event object into a machine.
 */
namespace Zenmetor.ContractKiller3.StateMachine;

public interface IStateMachineEventTriggerer
{
	void TriggerEvent(object triggeredEvent);
}
