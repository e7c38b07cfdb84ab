/*
 * Plate variant whose Init fills only the icon, name and amount, ignoring the layout flags and the
 * color.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EventRewardEndlessModeItemPlate : EventRewardConsumableItemPlate 
	{
		public override void Init(StoreItemRef storeItem, bool single, bool grand, UnityEngine.Color? color)
		{
			InitConsumable(storeItem, storeItem.item);
		}
	}
}
