/*
 * Marks reference data that supports Refresh; what gets refreshed is up to the implementer.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface IOverridableRef
	{
		void Refresh();
	}
}
