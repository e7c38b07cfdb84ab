/*
 * Item given up for fusing, identified by id, count and inventory slot.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class FuseItemData
	{
		public string id;
		public long count;
		public int inventoryIndex;
	}
}
