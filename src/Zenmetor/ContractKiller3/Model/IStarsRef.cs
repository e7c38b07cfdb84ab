/*
 * Reference data carrying a float star value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface IStarsRef
	{
		float stars { get; set; }
	}
}
