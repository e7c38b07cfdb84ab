/*
 * State handle that binds an implementation and returns an IStateHandle, so setup calls chain.
 */
namespace Zenmetor.ContractKiller3.StateMachine;

public interface IStateHandle
{
	IStateHandle SetImplementation(IStateImplementation state);
}
