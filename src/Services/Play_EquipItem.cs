/*
 * Equips an item at an inventory index, which defaults to 0. Local rules are updated first, then
 * the server is notified and its reply is not handled.
 */
namespace Services
{
	using Zenmetor.ContractKiller3;
	
	
	public partial class Play
	{
		public void EquipItem(string item_id)
		{
			EquipItem(item_id, 0);
		}

		public void EquipItem(string item_id, int inventoryIndex)
		{
			rules.EquipItem(item_id, inventoryIndex);

			Env.cgs.SendCmd_equipItem(new Zenmetor.ContractKiller3.Game.Server.Cmd_equipItem.Request.Parameters
			{
				itemId = item_id,
				itemInventoryIndex = inventoryIndex
			}, delegate
			{
			});
		}
	}
}
