/*
 * A store category plate that is locked unless the player belongs to a clan and shows the matching
 * normal or locked icon. When unlocked, a click opens the store screen on its category and selects
 * the clan's equipped base map once the list updates.
 */
using UnityEngine;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(CategoryPlateVisual))]
	public class ClanCategoryPlate : CategoryPlate
	{
		public override void OnActivate()
		{
			SetLocked(!Env.clan.rules.IsInClan());
			_visual.Init(SwitchToStore, SupportDrone ? "LID_SUPPORT_DRONE" : Category.lid);
			RefreshBadge();

			_visual.PlayAppearAnimation();
		}

		public override void SetLocked(bool locked)
		{
			base.SetLocked(locked);
			normalIconGO.SetActive(!_locked);
			lockedIconGO.SetActive(_locked);
		}

		protected override void SwitchToStore()
		{
			if (_locked)
				return;

			// The inventory object is captured here but queried only in the post-update callback,
			// so the equipped map is read when the store list has refreshed.
			var clanInventory = Env.clan.rules.state.clanInventory;
			ScreensManager.Instance.SwitchTo<StoreScreen>((s) =>
			{
				StoreScreen.SetupAsDefault(Category.id);
			}, false, false, true, s =>
			{
				s.SelectAfterUpdate(clanInventory.GetEquippedBaseMap());
			});
		}

		public GameObject normalIconGO;
		public GameObject lockedIconGO;
	}
}
