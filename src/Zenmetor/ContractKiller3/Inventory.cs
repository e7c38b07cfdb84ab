/*
 * Holds a private list of inventory items and nothing else.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class Inventory
	{
		private List<IInventoryItem> _items;
	}
}
