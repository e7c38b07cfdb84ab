/*
 * Reference data carrying a long evolve power value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface IEvolvePowerRef
	{
		long evolvePower { get; set; }
	}
}
