/*
 * Gives the big-plates store screen a subclass under its own name.
 */
namespace Zenmetor.ContractKiller3
{
	public class EquipmentStoreScreen : BigPlatesStoreScreen
	{
		public EquipmentStoreScreen ()
		{
		}
	}
}
