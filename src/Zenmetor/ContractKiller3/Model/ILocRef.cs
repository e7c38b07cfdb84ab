/*
 * Reference data with a settable lid string.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface ILocRef
	{
		string lid { get; set; }
	}
}
