/*
 * Result of a Telbeto login: the login type used, its error, and success.
 */
using Telbeto = zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.AOps
{
	public interface ITelbetoAuthOperationResult
	{
		Telbeto.LoginType loginType { get; }

		Telbeto.ErrorType loginError { get; }

		bool success { get; }
	}
}
