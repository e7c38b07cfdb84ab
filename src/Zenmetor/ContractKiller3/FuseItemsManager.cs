using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Fuses items into an item through the play service; while a fuse runs,
	/// ItemFuseOperationInProgress holds, so a screen can wait for it before it refreshes.
	/// </summary>
	public static class FuseItemsManager
	{
		public static bool ItemFuseOperationInProgress { get; private set; }

		public static int FuseToItem(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency, bool conversion)
		{
			ItemFuseOperationInProgress = true;
			try
			{
				return Env.play.FuseToItem(item, inventoryIndex, fuseItems, currency, conversion);
			}
			finally
			{
				ItemFuseOperationInProgress = false;
			}
		}
	}
}
