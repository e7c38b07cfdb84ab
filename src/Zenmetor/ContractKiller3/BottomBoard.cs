/*
 * Runs the bottom tab bar of the menu: turns tab selections into ScreensManager screen switches,
 * spreads the visible buttons across the screen width, and shows or hides the lock states, badges,
 * VIP button and clan-war objects from game state. Reinit is the full refresh entry point. Awake
 * hooks the tab control, Start subscribes to pause and game messages, and each message handler
 * re-runs only the refresh it affects. OnDestroy removes the pause handler and every message
 * subscription.
 */
using System;
using NGUIControlsLibrary;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(TabControl))]
	public class BottomBoard : MonoBehaviour,
		CurrencyAmountChangedMessage.ISubscriber,
		Message.ISubscriber,
		MessageClanWarEnded.ISubscriber,
		MessageClanWarStarted.ISubscriber,
		MessageOverrideChanged.ISubscriber,
		MessageSupplyChanged.ISubscriber,
		MessageWatchdogItemAdded.ISubscriber,
		MessageWatchdogItemExpired.ISubscriber
	{
		/// <summary>
		/// Names each tab for Select; None clears the selection instead of picking a button.
		/// </summary>
		public enum Category
		{
			None,
			Home,
			Store,
			Craft,
			Base,
			PVP,
			VIP,
			Campaign,
			Clans,
		}

		private const string _path = "GUI/Menu/Prefabs/BottomBoard";

		/// <summary>
		/// Shown only while a clan war is in progress; warNotStartedObjects get the opposite state.
		/// Both lists are set in UpdateClanWarStatus.
		/// </summary>
		public List<GameObject> warStartedObjects = new List<GameObject>();
		public List<GameObject> warNotStartedObjects = new List<GameObject>();

		public TabControl TabControl;

		public NGUIControlsLibrary.TabButton HomeButton;
		public NGUIControlsLibrary.TabButton StoreButton;
		public NGUIControlsLibrary.TabButton CraftButton;
		public NGUIControlsLibrary.TabButton BaseButton;
		public NGUIControlsLibrary.TabButton ClansButton;
		public NGUIControlsLibrary.TabButton PVPButton;
		public NGUIControlsLibrary.TabButton VIPButton;
		public NGUIControlsLibrary.TabButton CampaignButton;

		public GameObject PlayButton;
		public GameObject PlayButtonShadow;
		public UILabel PlayButtonLabel;		

		public GameObject MapBadge;
		public LabelLocalization MapBadgeLabel;

		public GameObject SupplyBadge;
		public LabelLocalization SupplyBadgeLabel;

		public GameObject TrapBadge;
		public LabelLocalization TrapBadgeLabel;

		public WatchdogTimerPlate VIPButtonTimerPlate;

		public GameObject VIPToReward;
		public LabelLocalization VIPAmountToReward;

		public HideablePanel hideablePanel;

		public BadgeVisual StoreBadge;
		public BadgeVisual CraftBadge;
		public BadgeVisual BaseBadge;

		/// <summary>
		/// Set by Reinit. OnPlayTapped calls it without a null check, so the Play button must stay
		/// active only while this is non-null.
		/// </summary>
		System.Action _onPlayEvent;


		public void Reinit(bool shouldBeActive, System.Action onPlay)
		{ 
			hideablePanel.Show(shouldBeActive);

            _onPlayEvent = onPlay;
            PlayButton.SetActive(_onPlayEvent != null);

            // The Campaign tab and the Play button are never shown together.
            CampaignButton.gameObject.SetActive(!PlayButton.activeSelf);

            // Locks are applied before the badges because several badge checks read
            // LockableButton.IsLocked.
            UpdateLocks();
			RefreshBadges();
			RefreshVIPButton();
			RefreshLayout();
			UpdateClanWarStatus();
		}

		public void UpdateLocks()
		{
			SetButtonLocked(HomeButton, 		TutorialProps.HomeLocked);
			SetButtonLocked(StoreButton, 		TutorialProps.StoreLocked);
			SetButtonLocked(CraftButton, 		TutorialProps.CraftLocked);
			SetButtonLocked(BaseButton, 		TutorialProps.BaseUpgradeLocked);
			SetButtonLocked(ClansButton, 		TutorialProps.ClansLocked);
			SetButtonLocked(PVPButton, 			TutorialProps.PvPLocked);
			SetButtonLocked(CampaignButton, 	TutorialProps.CampaignLocked);
		}

		public void SetPlayButtonLock(bool locked)
		{
            PlayButtonShadow.SetActive(locked);
            PlayButtonLabel.alpha = locked ? 0.2f : 1f;
        }

		void Awake()
		{
			TabControl.OnSelected += OnSelected;
		}

		void Start()
		{
			Env.applicationPause += OnAppPause;
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			GameMessenger.Get<MessageSupplyChanged>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemAdded>().Subscribe(this);
			GameMessenger.Get<CurrencyAmountChangedMessage>().Subscribe(this);
			GameMessenger.Get<MessageClanWarStarted>().Subscribe(this);
			GameMessenger.Get<MessageClanWarEnded>().Subscribe(this);
		}

		void OnDestroy()
		{
			Env.applicationPause -= OnAppPause;
			GameMessenger.UnsubscribeFromAll(this);
		}

		/// <summary>
		/// Yields the tab buttons in TabControl order and leaves out the VIP button while it is
		/// inactive, so the layout ignores a hidden VIP tab. The enumeration is lazy and runs again
		/// each time it is iterated.
		/// </summary>
		IEnumerable<GameObject> GetItems()
		{
			for (int i = 0; i < TabControl.Items.Count; i++)
			{
				GameObject button = TabControl.Items[i].gameObject;
				if(button == VIPButton.gameObject && !button.activeSelf)
					continue;

				yield return button;
			}
		}

		void RefreshLayout()
		{
			// Splits the width into 2*count-1 units: each non-Home button takes two units and Home
			// takes whatever is left, so rounding lands on Home. For width 1000 and 5 buttons, the
			// unit is 111 and the others get 222. Home gets 1000-888=112.
			int width = Utils.GetWidth();
			int count = GetItems().Count();
			
			int mainButtonWidth = width / (2 * count - 1);
			int otherButtonWidth = mainButtonWidth * 2;
			int homeButtonWidth = width - otherButtonWidth * (count - 1);
			// Buttons are placed left to right from the left edge, at -width/2. Each button's
			// collider, widget and position are set to its slot.
			int currentPos = -width / 2;
			foreach (GameObject button in GetItems())
			{
				int currentButtonWidth = button == HomeButton.gameObject ? homeButtonWidth : otherButtonWidth;
				int currentButtonPos = currentPos + currentButtonWidth / 2;
				Vector3 localPos = button.transform.localPosition;
				localPos.x = currentButtonPos;
				button.transform.localPosition = localPos;

				Vector3 col = button.GetComponent<BoxCollider>().size;
				col.x = currentButtonWidth;
				button.GetComponent<BoxCollider>().size = col;

				button.GetComponent<UIWidget>().width = currentButtonWidth;

				currentPos += currentButtonWidth;
			}

			//update lock hint position
			var hintTransform = HomeButton.transform.Find("Locked/Hint");
			// Moves the Home lock hint by half the width gap between a normal button and Home;
			// with the numbers above that is 0.5*(222-112)=55.
			hintTransform.localPosition = new Vector3(0.5f * (otherButtonWidth - homeButtonWidth), hintTransform.localPosition.y, hintTransform.localPosition.z);
		}

		private void UpdateClanWarStatus()
		{
			bool isWarInProgress = Env.clan.IsClanWarInProgress();

			for(int i=0; i<warStartedObjects.Count; i++)
			{
				warStartedObjects[i].SetActive(isWarInProgress);
			}

			for(int i=0; i<warNotStartedObjects.Count; i++)
			{
				warNotStartedObjects[i].SetActive(!isWarInProgress);
			}
		}
		
		/// <summary>
		/// Nothing happens while ScreensManager blocks switching. Otherwise each button is compared
		/// by reference and opens its screen. A button that matches none of these fields does
		/// nothing.
		/// </summary>
		void OnSelected(NGUIControlsLibrary.TabButton button)
		{
			if (!ScreensManager.Instance.IsSwitchEnabled)
			{
				return;
			}
			
			if (button == HomeButton)
			{
				ScreensManager.Instance.SwitchTo<LandingScreen>();
			}
			else if (button == StoreButton)
			{
				ScreensManager.Instance.SwitchTo<StoreCategoriesScreen>();
			}
			else if (button == CraftButton)
			{
				ScreensManager.Instance.SwitchTo<CraftCategoriesScreen>();
			}
			else if (button == BaseButton)
			{
				ScreensManager.Instance.SwitchTo<BaseCategoriesScreen>(); 
			}
			else if (button == ClansButton)
			{
				ScreensManager.Instance.SwitchTo<ClansScreen>();
			} 
			else if(button == PVPButton)
			{
				ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
			} 
			else if(button == VIPButton)
			{
				ScreensManager.Instance.SwitchTo<VIPEventScreen>();
			} 
			else if(button == CampaignButton)
			{
				GoToCampaign();
			} 
		}
	
		private void ResetSelection()
		{
			TabControl.ResetSelection(false);
		}

		private void GoToCampaign()
		{
			ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true);
		}

		public void OnPlayTapped()
		{
            _onPlayEvent();
		}

		/// <summary>
		/// Selects a tab from code through TabControl.SelectItem with false as the second argument.
		/// Category.None clears the selection, and any other unlisted value is ignored.
		/// </summary>
		public void Select(Category category)
		{
			switch (category)
			{
				case Category.Home:
					TabControl.SelectItem(HomeButton, false);
					break;
				case Category.Store:
					TabControl.SelectItem(StoreButton, false);
					break;
				case Category.Craft:
					TabControl.SelectItem(CraftButton, false);
					break;
				case Category.Base:
					TabControl.SelectItem(BaseButton, false);
					break;
				case Category.Clans:
					TabControl.SelectItem(ClansButton, false);
					break;
				case Category.PVP:
					TabControl.SelectItem(PVPButton, false);
					break;
				case Category.VIP:
					TabControl.SelectItem(VIPButton, false);
					break;
				case Category.Campaign:
					TabControl.SelectItem(CampaignButton, false);
					break;
				case Category.None:
					ResetSelection();
					break;
			}
		}

		private void RefreshBadges()
		{
			RefreshStoreBadge();
			RefreshCraftBadge();
			RefreshBaseBadge();
			RefreshChapterBadge();
			RefreshSupplyBadge();
			RefreshTrapBadge();
		}

		private void RefreshStoreBadge()
		{
			var storeItem = Env.play.GetStoreItemWithBadgeInStore();
			// The store badge shows only when a store item has a badge and the Store tab is
			// unlocked. It takes its text and colours from that item.
			bool shouldShow = storeItem != null && !StoreButton.gameObject.GetComponent<LockableButton>().IsLocked();
			if (shouldShow)
			{
				var text = Strings.GetString(storeItem.Get_lid_store_badge_text());
				StoreBadge.Refresh(text, storeItem.Get_category_badge_color(), storeItem.Get_category_badge_text_color());
			}
			else
			{
				StoreBadge.Refresh(null);
			}
		}
		
		private void RefreshCraftBadge()
		{
			var storeItem = Env.play.GetStoreItemWithBadgeInCraft();
			var countStoreItems = Env.play.GetStoreItemsInStoreCraftCategory().Count(s => Env.store.CanBeCraftedNow(s));
			// A badged craft item takes priority: its localized text and colours are shown.
			// Without one, the count of items that can be crafted now is shown with default
			// colours, so 3 craftable items give the text "3".
			bool shouldShow = (storeItem != null || countStoreItems > 0) && !CraftButton.gameObject.GetComponent<LockableButton>().IsLocked();
			if (shouldShow)
			{
				var text = storeItem == null
					? countStoreItems.ToString()
					: Strings.GetString(storeItem.Get_lid_craft_badge_text());
				CraftBadge.Refresh(text, storeItem == null? null: storeItem.Get_category_badge_color(), storeItem == null? null : storeItem.Get_category_badge_text_color());
			}
			else
			{
				CraftBadge.Refresh(null);
			}
		}

		private void RefreshBaseBadge()
		{
			var count = 0;
			BaseBadge.Refresh(count <= 0 ? null : count.ToString());
		}

		void RefreshChapterBadge()
		{
			// The map badge sits on the Campaign tab. Its label is written only when it is shown.
			ChapterRef chapterRef = Env.play.GetChapterWithBadge();
			bool shouldShow = chapterRef != null && !CampaignButton.gameObject.GetComponent<LockableButton>().IsLocked();
			MapBadge.SetActive(shouldShow);
			if (shouldShow)
			{
				MapBadgeLabel.nonLocalizedText = Strings.GetString(chapterRef.Get_lid_badge_text());
			}
		}

		void RefreshSupplyBadge()
		{
			// Besides a full supply collector, an unlocked Home tab and the tutorial flag, the
			// badge is hidden while the current screen is LandingScreen, the screen the Home tab
			// opens. It expects GetCurrentScreen to return a screen.
			SupplyBadge.SetActive(
				Env.supplyCollector.full && 
				!TutorialProps.CollectSupplyPromotionLocked &&
				!HomeButton.gameObject.GetComponent<LockableButton>().IsLocked() && 
				ScreensManager.Instance.GetCurrentScreen().GetType() != typeof(LandingScreen)
				);
			SupplyBadgeLabel.nonLocalizedText = "!";
		}

		void RefreshTrapBadge()
		{
			// The trap badge needs an unlocked Base tab and at least one trap evolving.
			var shouldShowTrap = !BaseButton.gameObject.GetComponent<LockableButton>().IsLocked() && Env.play.HasTrapsEvolving();
			TrapBadge.SetActive(shouldShowTrap);
			TrapBadgeLabel.nonLocalizedText = "!";
		}

		void SetButtonLocked(NGUIControlsLibrary.TabButton button, bool locked)
		{
			button.GetComponent<LockableButton>().SetLocked(locked);
		}

		/// <summary>
		/// The VIP tab is visible only while the current VIP event has a watchdog item. While it is
		/// visible, its timer, the reward amount and the new-event popup attempt are refreshed.
		/// </summary>
		void RefreshVIPButton()
		{
			bool prevActive = VIPButton.gameObject.activeSelf;

			VIPEventRef vipEvent = Env.play.rules.RefreshAndGetCurrentVIPEvent();

			WatchdogItem watchdogItem = vipEvent == null ? null : Env.watchdog.GetItem(vipEvent.id);

			VIPButton.gameObject.SetActive(watchdogItem != null);

			if (watchdogItem != null)
			{
                VIPButtonTimerPlate.Init(watchdogItem);

				long count = Env.play.GetHCToVIPReward();
				// The reward marker and amount show only for a positive count, written in short
				// form.
				VIPToReward.SetActive(count > 0);

				if (count > 0)
				{
					VIPAmountToReward.nonLocalizedText = UIUtil.ToShortString(count);
				}

				Env.events.TryShowNewVIPEventPopup();
			}

			// The layout is recomputed only when visibility flips, because that changes the button
			// count GetItems yields.
			if (prevActive != VIPButton.gameObject.activeSelf)
			{
				RefreshLayout();
			}
		}
		
		public void OnOverrideChanged()
		{
			RefreshVIPButton();
			RefreshBadges();
		}

		public void OnWatchdogItemExpired(string itemId)
		{
			RefreshVIPButton();
		}

		public void OnWatchdogItemAdded(string itemId)
		{
			RefreshVIPButton();
		}

		/// <summary>
		/// Refreshes the VIP tab only on resume; pausing does nothing.
		/// </summary>
		public void OnAppPause(bool pause)
		{
			if(!pause)
				RefreshVIPButton();
		}
		
		public void OnClanWarStarted()
		{
			UpdateClanWarStatus();
		}
		
		public void OnClanWarEnded()
		{
			UpdateClanWarStatus();
		}

		/// <summary>
		/// Runs every frame. Gifting is hidden while the Campaign tab is visible and shown while
		/// the Play button has taken its place.
		/// </summary>
		void Update()
		{
			if(CampaignButton.gameObject.activeSelf)
			{
				AAds_Wrapper.Instance.ShowOrHideGifting(false);
			}else
			{
				AAds_Wrapper.Instance.ShowOrHideGifting(true);
			}
		}

		public void OnSupplyChanged()
		{
			RefreshSupplyBadge();
		}

		public void OnCurrencyAmountChanged(string currency, long amount)
		{
			// Only changes to the VIP event currency refresh the VIP tab; other currencies are
			// ignored.
			if (currency == Env.play.rules.GetCurrencyRules().GetVIPEventCurrency())
			{
				RefreshVIPButton();
			}
		}
	}
}
