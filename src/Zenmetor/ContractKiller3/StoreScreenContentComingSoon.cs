/*
 * Shows a placeholder card for player weapons flagged coming soon. Activation clears the icon
 * container, instantiates the weapon's store prefab only when bundle content is available, and
 * sets the localized name; deactivation clears the icon again.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentComingSoon : StoreScreenContent
	{
		public Transform IconContainer;
		public LabelLocalization Name;

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem.item is PlayerWeaponRef && storeItem.Get_coming_soon();
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			IconContainer.DestroyChildren();
			
			if(IsBundleContentAvailable())
			{
				var iconGo = Utils.LoadAndInstantiate((cwl.item as PlayerWeaponRef).prefab_store);
				iconGo.PlaceUnder(IconContainer);
			}
			
			Name.nonLocalizedText = Env.play.GetLocalizedName(cwl);
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			IconContainer.DestroyChildren();	 
		}
		
		protected override void Awake()
		{
			base.Awake();

		}
	}
}
