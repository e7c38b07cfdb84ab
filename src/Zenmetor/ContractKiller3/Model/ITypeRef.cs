/*
 * Reference data carrying a type name as a string.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface ITypeRef
	{
		string type { get; set; }
	}
}
