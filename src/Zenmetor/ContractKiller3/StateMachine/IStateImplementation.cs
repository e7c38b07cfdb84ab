/*
 * Behaviour for one state: Activate, Deactivate, and OnEvent for events passed as plain objects.
 */
namespace Zenmetor.ContractKiller3.StateMachine;

public interface IStateImplementation
{
	void Activate();

	void Deactivate();

	void OnEvent(object triggeredEvent);
}
