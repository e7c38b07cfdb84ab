/*
 * State machine with Start and Stop that also accepts TriggerEvent calls and exposes DebugInfo.
 */
namespace Zenmetor.ContractKiller3.StateMachine;

public interface IStateMachine : IStateMachineEventTriggerer, IDebugInfo
{
	void Start();

	void Stop();
}
