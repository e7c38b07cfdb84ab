/*
 * Reference data carrying a long power value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface IPowerRef
	{
		long power { get; set; }
	}
}
