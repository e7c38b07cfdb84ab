/*
 * Reference data carrying a float tier.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface ITierRef
	{
		float tier { get; set; }
	}
}
