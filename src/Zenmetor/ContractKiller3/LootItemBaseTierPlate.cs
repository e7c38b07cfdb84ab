/*
 * Shows a plate for one base tier. Init swaps in that tier's upgrade icon under BaseIconOffset,
 * fills three tier labels and toggles between the equipped and not-equipped views. It also builds
 * the tier's PVP drop list, which GetDrop then returns. Init must run before GetDrop, because
 * _currentDrop stays null until then.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class LootItemBaseTierPlate : UIElement
	{
		public Transform BaseIconOffset;
		public LabelLocalization MyBaseTierLabel;
		public LabelLocalization NotMyBaseTierLabel;
		public LabelLocalization NotMyBaseToGetThisLabel;
		public GameObject MyBaseTier;
		public GameObject NotMyBaseTier;
		
		/// <summary>
		/// Holds a deferred LINQ query built in Init, so it is re-evaluated each time a caller
		/// enumerates the result of GetDrop.
		/// </summary>
		IEnumerable<StoreItemRef> _currentDrop;
		
		public override bool IsCached()
		{
			return false;
		}
		
		public static LootItemBaseTierPlate Create()
		{
			return UIElement.Create<LootItemBaseTierPlate>("GUI/Common/Prefabs/LootItemBaseTierPlate");
		}
		
		public void Init(float tier)
		{
			if (BaseIconOffset != null)
			{
				Transform oldBaseIcon = BaseIconOffset.childCount > 0 ? BaseIconOffset.GetChild(0) : null;
				// The icon child is named after its tier, for example "tier2" for tier 2, so a
				// matching name means the right icon is already in place and no reload is done.
				if (oldBaseIcon == null || oldBaseIcon.name != "tier" + tier)
				{
					if (oldBaseIcon != null)
						Destroy(oldBaseIcon.gameObject);
					
					// If no BaseInfoRef has this tier, the old icon has still been destroyed and
					// the offset is left empty.
					var baseInfo = Env.play.reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
					if (baseInfo != null)
					{
						Transform baseIcon = Utils.LoadAndInstantiate(baseInfo.upgradeIconPath).transform;
						// After reparenting, the local transform is reset so the icon sits exactly
						// on the offset, whatever transform the prefab carried.
						baseIcon.parent = BaseIconOffset;
						baseIcon.localPosition = Vector3.zero;
						baseIcon.localRotation = Quaternion.identity;
						baseIcon.localScale = Vector3.one;
						baseIcon.name = "tier" + tier;
					}
				}
			}
			
			// The equipped check is an exact float comparison against the tier passed in.
			bool isEquipped = Env.play.GetEquippedBaseDescriptor().Tier == tier;
			
			// update strings and labels
			MyBaseTierLabel.nonLocalizedText = Strings.GetStringFormat("LID_BASE_TIER", tier);
			NotMyBaseTierLabel.nonLocalizedText = Strings.GetStringFormat("LID_UPGRADE_TO_TIER", tier);
			NotMyBaseToGetThisLabel.nonLocalizedText = Strings.GetStringFormat("LID_TO GET_THESE", tier);
			
			// Update gameObject states
			MyBaseTier.SetActive(isEquipped);
			NotMyBaseTier.SetActive(!isEquipped);
			
			// GroupBy keeps the order in which keys first appear, so the result stays sorted by
			// priority, and each group's First is its highest-priority drop. For example, two
			// drops of the same item with priorities 5 and 2 give one entry, taken from the
			// priority 5 drop.
			var _itemsInDrop = Env.play.GetPossibleDrop(Env.play.rules.GetPVPDropGroup(tier));
	
			// drops may contain duplicated items, this order prevents the same items
			// in _currentDrop with different chances, and sorting by priority
			_currentDrop =
				from i in (from i in _itemsInDrop
					orderby GetItemPriority(i) descending
					select i.storeItem)
				group i by i.item into g
				select g.First();
		}
		
		public IEnumerable<StoreItemRef> GetDrop()
		{
			return _currentDrop;
		}
		
		// used to order drops
		private static float GetItemPriority(DropRef item)
		{
			return item.Get_priority();
		}
	}
}
