/*
 * Contract for a humanoid action that is advanced by Tick and stopped by Abort.
 */
namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public interface IHumanoidAction
	{
		void Abort();
		void Tick();
	}
}
