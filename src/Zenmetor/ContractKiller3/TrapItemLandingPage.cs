/*
 * Tappable plate for one trap store item that shows its icon and current level. A shadow dims the
 * plate when the player has neither a level nor a count of the trap. A badge appears while the
 * trap is evolving. RefreshContent re-reads these values from the game rules and can be called
 * again after Init. Tapping opens the store on the trap's category and selects the trap once the
 * store has updated.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TrapItemLandingPage : UIElement
	{
		public StoreItemIcon trapIcon;
		public LabelLocalization level;
		public GameObject evolutionBadge;
		public LabelLocalization evolutionBadgeLabel;
		public GameObject shadow;

		private TrapRef _trapRef;
		private StoreItemRef _trapStoreItemRef;

		public static TrapItemLandingPage Create ()
		{
			return Create<TrapItemLandingPage>("GUI/Menu/Prefabs/TrapsPlateLanding");
		}

		public void Init(StoreItemRef trapStoreItemRef)
		{
			_trapStoreItemRef = trapStoreItemRef;
			_trapRef = trapStoreItemRef.item as TrapRef;

			// The badge text is fixed; only its visibility changes in RefreshContent.
			evolutionBadgeLabel.nonLocalizedText = "!";

			RefreshContent ();
		}

		public void RefreshContent()
		{
			int trapLevel = Env.play.rules.GetTrapLevel(_trapRef);
			int trapCount = Env.play.rules.GetTrapCount(_trapRef);

			bool hasTrapEvolve = Env.play.HasTrapEvolving(_trapRef);

			UIUtil.InitItemIconWithStoreItem (trapIcon, _trapStoreItemRef);
			level.nonLocalizedText = Localization.Strings.GetStringFormat ("LID_LEVEL_FORMAT", UIUtil.ToShortString(trapLevel));
			// Shadowed only when both count and level are zero; owning a level-0 trap leaves it
			// lit.
			shadow.SetActive (trapCount == 0 && trapLevel == 0);
			evolutionBadge.SetActive (hasTrapEvolve);
		}

		public void OnTapPressed ()
		{
            ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsDefault(_trapStoreItemRef.category_id), s => s.SelectAfterUpdate(_trapRef.id));
		}
	}
}
