/*
 * Exposes a debug string; IStateMachine inherits it.
 */
namespace Zenmetor.ContractKiller3.StateMachine;

public interface IDebugInfo
{
	string DebugInfo { get; }
}
