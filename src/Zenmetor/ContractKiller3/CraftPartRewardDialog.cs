/*
 * Shows a modal popup for a received craft part, branching on its kind: body-skin parts go through
 * CreateSkinPart, all others through the long-amount Create. Each factory looks for a linked skin
 * or weapon store item; when one is found, the matching InitAs method sets the title, the
 * received-count text, either a craft progress plate or an "already crafted" note, and a go-to
 * delegate that opens StoreScreen. Otherwise InitAsCommonPart fills generic text and the go-to
 * button is forced off. Both factories then set the icon, store the close callback, hide the go-to
 * button during the tutorial and call Init last. Either tap destroys the dialog first, then runs
 * the callbacks.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CraftPartRewardDialog : ModalDialogContent {

		
		/// <summary>
		/// Loaded by both factories and cast with "as", so the prefab must carry this component or
		/// the next member access throws.
		/// </summary>
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/CraftPartRewardDialog";

		public LabelLocalization Title;
		public LabelLocalization Text;
		public LabelLocalization Text2;
		public StoreItemIcon     Icon;
		
		/// <summary>
		/// Parent that CraftProgressPlate.Create attaches the progress plate under, used only when
		/// the linked item can still be crafted.
		/// </summary>
		public Transform CraftProgressOffset;
		public GameObject GoToButton;
		public LabelLocalization GoToButtonLabel;
		
		/// <summary>
		/// Set by the factories from the caller and may be null; _onGoTo is set by whichever InitAs
		/// method ran.
		/// </summary>
		Action _onClose;
		Action _onGoTo;
		
		
		/// <summary>
		/// Dispatcher: casts item.item to CraftPartRef, which throws if the item is not a craft
		/// part. It widens item.amount to long for both overloads.
		/// </summary>
		public static CraftPartRewardDialog Create(
			Zenmetor.ContractKiller3.Model.StoreItemRef item,
			bool goToCraftButton,
			Action onClose = null)
		{
			//skin parts have a different logic comparing to a normal ones
			var part = (Zenmetor.ContractKiller3.Model.CraftPartRef) item.item;
			if (part.IsBodySkinPart())
				return CreateSkinPart(item, (long)item.amount, goToCraftButton, onClose);
				
			return Create(item, (long)item.amount, goToCraftButton, onClose);
		}

        public static CraftPartRewardDialog CreateSkinPart(Model.StoreItemRef item, long amount, bool goToCraftButton, Action onClose)
        {
            var result = ModalDialog.CreateFrom(RESOURCE_PATH) as CraftPartRewardDialog;
            var part = (Zenmetor.ContractKiller3.Model.CraftPartRef)item.item;
            //actually, body skin part should have exactly one linked skin item
            var skinItem = part.linkedStoreItems.Find(i => i.item is Zenmetor.ContractKiller3.Model.PlayerBodySkinRef);
            if (skinItem != null)
            {
                result.InitAsSkinPart(skinItem, part, amount);
            }
            else
            {
                //fallback, just as weapons
                skinItem = part.linkedStoreItems.FirstOrDefault();
                result.InitAsCommonPart(part, item);
                // With no skin to navigate to, the go-to button is hidden whatever the caller
                // asked for.
                goToCraftButton = false;
            }

            bool tutorial = Env.play.rules.gameState.TutorialData.InProgress();

            UIUtil.InitItemIconWithStoreItem(result.Icon, item);

            result._onClose = onClose;
            // Shown only when both conditions allow it: goToCraftButton true while the tutorial is
            // running still hides the button.
            result.GoToButton.SetActive(goToCraftButton && !tutorial);

            result.Init();
            return result;
        }

		public static CraftPartRewardDialog Create(
			Zenmetor.ContractKiller3.Model.StoreItemRef item,
			long amount,
			bool goToCraftButton,
			Action onClose)
		{
			var result = ModalDialog.CreateFrom(RESOURCE_PATH) as CraftPartRewardDialog;
			
			
			var part = (Zenmetor.ContractKiller3.Model.CraftPartRef) item.item;//for parts it returns CraftPartRef
			//current single port of DroneWeapon allows only one linked item
			var weap = part.linkedStoreItems.Find(i => i.item is Zenmetor.ContractKiller3.Model.PlayerWeaponRef);
			if (weap!=null)
			{
				result.InitAsWeaponPart(weap, part, amount);
			}
			else
			{
				weap = part.linkedStoreItems.FirstOrDefault();		//we need StoreItem, not just weap;
				result.InitAsCommonPart(part, item);
				goToCraftButton = false;
			}
			
			bool tutorial = Env.play.rules.gameState.TutorialData.InProgress();

			UIUtil.InitItemIconWithStoreItem(result.Icon, item);

			result._onClose = onClose;
			result.GoToButton.SetActive( goToCraftButton && !tutorial );
			
			result.Init();
			return result;
		}

        public void InitAsSkinPart(Zenmetor.ContractKiller3.Model.StoreItemRef skinStoreItem, Zenmetor.ContractKiller3.Model.CraftPartRef part, long amount)
        {
            //skin part
            this.Title.nonLocalizedText = Localization.Strings.GetString(skinStoreItem.Get_lid());
            this.Text.nonLocalizedText = Localization.Strings.GetStringFormat("LID_SKIN_PART_RECEIVED", amount);

            // When the skin can still be crafted, a progress plate is built and Text2 is left as
            // the prefab has it; otherwise Text2 carries the already-crafted note and no plate
            // exists.
            bool canBeCrafted = Env.store.CanBeCrafted(skinStoreItem);
            if (canBeCrafted)
            {
                var plate = CraftProgressPlate.Create(this.CraftProgressOffset);
                plate.Init(skinStoreItem, amount);
            }
            else
            {
                this.Text2.nonLocalizedText = Localization.Strings.GetString("LID_ALREADY_CRAFTED");
            }

            GoToButtonLabel.nonLocalizedText = Localization.Strings.GetString("LID_GO_TO_BODY_SKIN_CRAFT");
            // Runs only from OnGoToTapped. It switches screens if a ScreensManager exists,
            // otherwise starts from StoreScreen; either way the store opens in default mode on the
            // skin's category.
            this._onGoTo = delegate
            {
                if (ScreensManager.Exists())
                    ScreensManager.Instance.SwitchTo<StoreScreen>(s => { StoreScreen.SetupAsDefault(skinStoreItem.category_id); });
                else
                    ScreensManager.StartFrom<StoreScreen>(s => { StoreScreen.SetupAsDefault(skinStoreItem.category_id); });
            };
        }

		public void InitAsWeaponPart(Zenmetor.ContractKiller3.Model.StoreItemRef weaponStoreItem, Zenmetor.ContractKiller3.Model.CraftPartRef part, long amount)
		{
			//weapon
			this.Title.nonLocalizedText = Localization.Strings.GetString(((Zenmetor.ContractKiller3.Model.PlayerWeaponRef)weaponStoreItem.item).lid);
			this.Text.nonLocalizedText  = Localization.Strings.GetStringFormat("LID_WEAPON_PART_RECEIVED", amount);
			
			bool canBeCrafted = Env.store.CanBeCrafted(weaponStoreItem);
			if (canBeCrafted)
			{
				var plate = CraftProgressPlate.Create(this.CraftProgressOffset);
				
				plate.Init(weaponStoreItem, amount);
			}
			else
			{
				this.Text2.nonLocalizedText = Localization.Strings.GetString("LID_ALREADY_CRAFTED");
			}
			
			GoToButtonLabel.nonLocalizedText = Localization.Strings.GetString("LID_GO_TO_WEAPON_CRAFT");
			// Same navigation as the skin case, but opens the store in craft mode on the weapon's
			// category.
			this._onGoTo = delegate{
				if (ScreensManager.Exists() )
					ScreensManager.Instance.SwitchTo<StoreScreen>( s => {StoreScreen.SetupAsCraft(weaponStoreItem.category_id);} );
				else
					ScreensManager.StartFrom<StoreScreen>( s => {StoreScreen.SetupAsCraft(weaponStoreItem.category_id);} );
			};
			
		}

		public void InitAsCommonPart(Zenmetor.ContractKiller3.Model.CraftPartRef part,
			Zenmetor.ContractKiller3.Model.StoreItemRef storeItem)
		{
			// Uses the store item's own amount and name, not the amount argument the other InitAs
			// methods format. Title is not touched here.
			this.Text.nonLocalizedText  = Localization.Strings.GetStringFormat("LID_PART_RECEIVED", storeItem.Get_amount());
			this.Text2.nonLocalizedText = Localization.Strings.GetString(  storeItem.Get_lid() );
			
			GoToButtonLabel.nonLocalizedText = Localization.Strings.GetString("LID_GO_TO_CRAFT");
			this._onGoTo = delegate{
				if (ScreensManager.Exists() )
				{
				}
			};
		}

		public void OnClaimTapped()
		{
			// Destroys before invoking, so the close callback runs after the dialog is gone.
			Destroy();
			LangUtils.InvokeEvent(this._onClose);
		}

		public void OnGoToTapped()
		{
			// Order is fixed: destroy, then navigation, then the close callback.
			Destroy();
			LangUtils.InvokeEvent(this._onGoTo);
			LangUtils.InvokeEvent(this._onClose);
		}
	}
}
