/*
 * Handles the free-items offer in a modal dialog. When an offer exists, Init shows the video group
 * and places the icon of an available mystery box from the offer's free-spin reference. Otherwise
 * it shows a countdown to the next offer, which Update refreshes every frame while no offer
 * exists. Init also sums the reward items already held in the inventory to decide whether the
 * claim button shows. Claiming opens the store with the offer's box preselected when one is found.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class FreeItemsDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/FreeItemsDialog";

		public GameObject WatchVideoButton;
        public GameObject GetRewardButton;
		public GameObject IconContainer;
		public GameObject NoVideosAvailableGroup;
		public GameObject VideosAvailableGroup;
		public LabelLocalization NewVideoAvailableTimer;
		
		public static FreeItemsDialog Create()
		{
			var instance = ModalDialog.CreateFrom(RESOURCE_PATH) as FreeItemsDialog;
			instance.Init();
			return instance;
		}
		
		public void OnWatchCVAVideoTapped()
		{
			// The offer is read before Open, so the completion callback uses the offer that was
			// current when the button was tapped.
			var offer = Env.play.rules.GetFreeItemsCVAOffer();
			// When the free-items flow finishes, a waiting CVA offer dialog opens with mail
			// polling as its callback, partner currency is rechecked, and this dialog closes.
			Env.freeItems.Open(() =>
			{
				CVAOfferDialog.Create(offer, CVAOfferDialog.DialogType.WAIT, Env.mail.Poll);
				Env.play.CheckPartnerCurrency();
				Destroy();
			});
		}

        public void OnGetFreeItemsClicked()
        {
            var offer = Env.play.rules.GetFreeItemsCVAOffer();
            // With no current offer, both lookups are skipped, box_to_show stays null, and the
            // store opens with no preselection.
            List<string> mysteryBoxIds = offer != null ? Env.play.reference.Get<MysteryBoxFreeSpinRef>(offer.rewardItemId).mystery_box_id : null;
            MysteryBoxRef box_to_show = offer != null ? Env.play.rules.GetAvailableMysteryBox(mysteryBoxIds) : null; //try to select default box
            var mgr = Utils.FindObjectOfType<ScreensManager>();
            // The first callback makes the box's category the store's default. The second asks the
            // screen to select the box itself after it updates.
            mgr.SwitchTo<StoreScreen>(s =>
            {
                if (box_to_show != null)
                {
                    StoreScreen.SetupAsDefault(box_to_show.category_id);
                }
            },
            s =>
            {
                if (box_to_show != null)
                {
                    s.SelectAfterUpdate(box_to_show.id);
                }
            });
            // The dialog closes right after the switch is requested.
            Destroy();
        }
		
		void Start()
		{
		}
		
		void OnDestroy()
		{
		}

        public void OnClose()
        {
            Destroy();
        }

		public override void Init()
		{
			base.Init();

            //check if there are items to give to the player
            long availableItems = 0;
            // Adds up held counts across every CVAFreeItemsRef reward item. For example, counts of
            // 0 and 2 give 2, so the claim button shows.
            foreach (var info in Env.play.reference.GetAll<CVAFreeItemsRef>())
            {
                availableItems += Env.play.rules.gameState.Inventory.GetCountableItemCount(info.rewardItemId);
            }

            if (availableItems > 0)
            {
                GetRewardButton.SetActive(true);
            }
            else
            {
                GetRewardButton.SetActive(false);
            }

            if (Env.play.rules.GetFreeItemsCVAOffer() != null)
			{
				VideosAvailableGroup.gameObject.SetActive(true);
				NoVideosAvailableGroup.gameObject.SetActive(false);
				
				Env.gameAnalytics.AD__AD_WINDOW(Env.play.rules.GetFreeItemsCVAOffer());
				Env.crittercism.LeaveBreadcrumb("ad_window");

                // Same lookup as in OnGetFreeItemsClicked. The icon is added only if an available
                // box is found, and the watch button is enabled either way.
                List<string> mysteryBoxIds = Env.play.reference.Get<MysteryBoxFreeSpinRef>(Env.play.rules.GetFreeItemsCVAOffer().rewardItemId).mystery_box_id;
                MysteryBoxRef box_to_show = Env.play.rules.GetAvailableMysteryBox(mysteryBoxIds); //try to select default box
				if(box_to_show != null)
				{
					GameObject icon = Utils.LoadAndInstantiate(box_to_show.Get_icon_small_path());
					Utils.PlaceUnder(icon, IconContainer.transform);
				}
				
				WatchVideoButton.SetActive(true);
			}
			else
			{
				VideosAvailableGroup.gameObject.SetActive(false);
				NoVideosAvailableGroup.gameObject.SetActive(true);
				
				DateTime nextOfferAvailableTime = Env.play.rules.GetFreeItemsCVAOfferAvailableTime(Env.serverTime.UtcNow);
				// The remaining TimeSpan supplies the hours, minutes and seconds arguments. For
				// example, 1:30:05 left passes 1, 30 and 5.
				var timer = nextOfferAvailableTime - Env.serverTime.UtcNow;
				NewVideoAvailableTimer.nonLocalizedText = Strings.GetStringFormat("LID_FREE_ITEMS_WILL_BE_AVAILABLE", timer.Hours, timer.Minutes, timer.Seconds);

                // GameObject.Find searches active scene objects by hierarchy path, so these labels
                // must be active and keep these names for the Android alignment to reach them.
                GameObject textObj = GameObject.Find(@"NoVideosGroup/Title");
                CustomAndroidUtils.Instance.AllignFreeItemsDialogText(textObj);
                textObj = GameObject.Find(@"NoVideosGroup/Text1");
                CustomAndroidUtils.Instance.AllignFreeItemsDialogText(textObj);

            }
		}

		void Update()
		{
			// Only the countdown text is refreshed here. The groups chosen in Init are not
			// switched when an offer appears.
			if (Env.play.rules.GetFreeItemsCVAOffer() == null)
			{
				DateTime nextOfferAvailableTime = Env.play.rules.GetFreeItemsCVAOfferAvailableTime(Env.serverTime.UtcNow);
				var timer = nextOfferAvailableTime - Env.serverTime.UtcNow;
				NewVideoAvailableTimer.nonLocalizedText = Strings.GetStringFormat("LID_FREE_ITEMS_WILL_BE_AVAILABLE", timer.Hours, timer.Minutes, timer.Seconds);
			}
		}
	}
}
