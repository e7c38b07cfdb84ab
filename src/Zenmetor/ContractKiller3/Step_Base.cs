/*
 * Tutorial steps for the first base upgrade: open the landing screen (or skip the chapter when a
 * base upgrade is already owned), tap the base tab on the bottom board, open the upgrades screen
 * for the equipped base, tap the stat plate, then press buy. The waiting steps subscribe to
 * BaseScreen.OnScreenOpened in OnStart, also check the current screen at once in case it is
 * already open, and unsubscribe in OnCleanup. Several steps keep the state returned by
 * TutorialColliders.Disable and hand it to Restore in OnFinish, so only the pointed-at control
 * reacts while the step runs.
 */
using System;
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 
{
	public class TutorialStep_Base_Map : TutorialStep_LandingScreen
	{
		private bool _needToSkip;
		
		public TutorialStep_Base_Map() : base(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step.Base)
		{
			_needToSkip = false;
		}
		
		protected override void OnStart()
		{
			// Owning at least one base upgrade (for example one entry, so Count 1 > 0) skips
			// base.OnStart, so no landing screen is opened; the step reports a chapter skip
			// through IsNeedToSkipToTheNextChapter instead.
			if(BaseWasAlreadyUpgraded())
			{
				Skip();
			}
			else
			{
				base.OnStart();
			}
		}

		/// <summary>
		/// Read through TutorialStep.NeedToSkipToTheNextChapter, which returns false while _started
		/// is false, whatever this flag holds.
		/// </summary>
		protected override bool IsNeedToSkipToTheNextChapter()
		{
			return _needToSkip;
		}

		protected override void OnScreenStarted()
		{
			base.OnScreenStarted();
			
			// Bottom-board locks are refreshed once the landing screen counts as open, after the
			// inherited handling has run.
			ScreensManager.Instance.BottomBoard.UpdateLocks();
		}

		private bool BaseWasAlreadyUpgraded()
		{
			return InventoryUtils.GetBaseUpgrades(Env.play.rules.gameState.Inventory).Count > 0;
		}

		private void Skip()
		{
			_needToSkip = true;
		}
	}
	
	public class TutorialStep_Base_MapWithUpgrade : TutorialStep_LandingScreen
	{
		/// <summary>
		/// Holds the collider state returned by Disable in OnPrepare until OnFinish restores it.
		/// </summary>
		private object _storedCollidersState;
		
		public TutorialStep_Base_MapWithUpgrade() : base(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step.BaseWithUpgrade)
		{
		}
		
		public override bool invokeTutorialRules
		{
			get { return false; }
		}

		protected override void OnPrepare()
		{
			base.OnPrepare();
			_storedCollidersState = TutorialColliders.Disable();
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);
			base.OnFinish();
		}

		/// <summary>
		/// True makes the screen check treat whatever screen of the menu scene is current as
		/// already open, so the step completes without switching away from it.
		/// </summary>
		protected override bool IgnoreIfOnAnotherScreen
		{
			get { return true; }
		}
	}

	public class TutorialStep_Base_WaitForBaseCategoryScreen : TutorialStep
	{
		private bool _baseCategoryScreenOpened;

		public TutorialStep_Base_WaitForBaseCategoryScreen()
		{
		}

		protected override void OnStart()
		{
			_baseCategoryScreenOpened = false;

			BaseScreen.OnScreenOpened += OnScreenOpened;

			ScreensManager.Instance.BottomBoard.UpdateLocks();
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Base, true);
			// The arrow is placed a frame later, after this frame's UpdateLocks and SetButtonFocus
			// calls.
			DelayedCall.ExecuteOnNextFrame(() =>
				{
					hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Base));
				});

			// The current screen is checked directly as well, since the event only reports screens
			// opened after subscribing.
			UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
		}

		protected override void OnFinish()
		{
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Base, false);
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _baseCategoryScreenOpened;
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			UpdateScreen(screen);
		}

		/// <summary>
		/// Virtual so a subclass can show a different landing-screen prompt; the value is a
		/// localization key.
		/// </summary>
		protected virtual string LandingScreenMessage
		{
			get { return "LID_TM_TAP_BASE_DEFENCE"; }
		}

		private void UpdateScreen(BaseScreen screen)
		{
			if (screen is LandingScreen)
			{
				hud.Message.ShowLocalized(LandingScreenMessage);
			}
			// Assigned rather than OR-ed: if the categories screen opens and another screen
			// follows before completion is read, the flag drops back to false.
			_baseCategoryScreenOpened = screen is BaseCategoriesScreen;
		}
	}

	public class TutorialStep_Base_WaitForUpgradeScreen : TutorialStep
	{
		private bool _baseUpgradeScreenOpened;
		private object _storedCollidersState;
		private UIWidget _baseButton;

		public TutorialStep_Base_WaitForUpgradeScreen()
		{
		}
		
		protected override void OnPrepare()
		{
			_storedCollidersState = TutorialColliders.Disable();
		}

		protected override void OnStart()
		{
			_baseUpgradeScreenOpened = false;
			BaseScreen.OnScreenOpened += OnScreenOpened;

			// The Base element's sprite is kept so OnFinish stops blinking on the same widget it
			// started on.
			_baseButton = hud.Elements.GetFirst(TutorialElements.ItemType.Base).Sprite;

			ShowAndUnlock(TutorialElements.ItemType.Base);
		
			UIAnimationPresets.StartTutorialBlinking(_baseButton);
			hud.Arrow.PointAt(_baseButton, UIWidget.Pivot.BottomRight);

			UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_BASE_UPGRADE);
			UIAnimationPresets.StopTutorialBlinking(_baseButton, true);
			_baseButton = null;
			
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Base, false);
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _baseUpgradeScreenOpened;
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			UpdateScreen(screen);
		}

		private void UpdateScreen(BaseScreen screen)
		{
			if (screen is BaseCategoriesScreen)
			{
				hud.Message.ShowLocalized("LID_TM_TAP_BASE");
			}

			UpgradesScreen upgradesScreen = screen as UpgradesScreen;
			// Unity's object test, so a null or destroyed screen counts as false; only an
			// UpgradesScreen whose upgradeable item id equals the equipped base unit set completes
			// the step, other upgrade screens leave the flag as it is.
			if (upgradesScreen)
			{
				string upgradeableItemId = upgradesScreen.GetUpgradeableItemId();
				string baseId = Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
				if (upgradeableItemId == baseId)
				{
					// Only ever set to true, so leaving the screen afterwards keeps the step
					// complete.
					_baseUpgradeScreenOpened = true;
				}
			}
		}
	}

	public class TutorialStep_Base_TapStat : TapOnUpgradeTutorialStep
	{
		public TutorialStep_Base_TapStat()
		{
		}
		
		protected override void OnStart()
		{
			base.OnStart();
			StoryDialog.Create("LID_STORY_BASE_UPGRADE_TITLE", "LID_STORY_BASE_UPGRADE_TEXT");
		}
		
		protected override void OnFinish()
		{
			base.OnFinish();
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_BASE_UPGRADE_LVL);
		}
		
		/// <summary>
		/// _screen comes from TapOnUpgradeTutorialStep; the plate returned is the one for the
		/// tutorial's base upgrade taken from the reference data.
		/// </summary>
		protected override TreeNodePlate GetPlateToFocus()
		{
			return _screen.GetPlateForUpgradeId(Zenmetor.ContractKiller3.Game.Server.PlayRulesTutorial.GetBaseUpgrade(Env.play.reference));
		}
	}
	
	public class TutorialStep_Base_WaitForUpgradeBuy : TutorialStep
	{
		private bool _buyButtonPressed;
		private object _storedCollidersState;

		public TutorialStep_Base_WaitForUpgradeBuy()
		{
		}
		
		protected override void OnStart()
		{
			_storedCollidersState = TutorialColliders.Disable();
			_buyButtonPressed = false;

			// FocusOnBuyButton runs only after 0.5 seconds and then the end of a frame.
			DelayedCall.Execute(new YieldInstruction[]
			{
				new WaitForSeconds(0.5f), YieldWaiters.WaitForEndOfFrame
			}, FocusOnBuyButton);
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);
			hud.Focus.ClearFocus();
		}
		
		protected override void OnCleanup()
		{
			
		}

		protected override bool IsComplete()
		{
			return _buyButtonPressed;
		}

		private void OnTCBuy()
		{
			// Rather than a normal purchase, the server-side tutorial step is moved to
			// BaseWithUpgrade and MessageBaseUpgradeBought is sent with the tutorial's base
			// upgrade reference; the current screen must be an UpgradesScreen for the plate
			// refresh below.
			UpgradesScreen screen = ScreensManager.Instance.GetCurrentScreen() as UpgradesScreen;
			
			Zenmetor.ContractKiller3.Game.Server.PlayRulesTutorial.SetStep(Env.play.rules, Zenmetor.ContractKiller3.Game.Server.TutorialData.Step.BaseWithUpgrade);
			
			BaseUpgradeRef baseUpgradeRef = Zenmetor.ContractKiller3.Game.Server.PlayRulesTutorial.GetBaseUpgradeRef(Env.play.reference);
			GameMessenger.Get<MessageBaseUpgradeBought>().Send(baseUpgradeRef);
			
			screen.UpdateSelectedPlate();
			screen.ResetSelection();
			hud.Arrow.Hide();
			
			_buyButtonPressed = true;
		
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_BASE_PURCHASE_LVL);
		}

		private void FocusOnBuyButton()
		{
			// Elements are refreshed first so the TCBuy lookup finds the current buy button; its
			// UI buttons are enabled explicitly while the colliders disabled in OnStart stay off.
			hud.Elements.OnTutorialElementsUpdate();
			ShowAndUnlock(TutorialElements.ItemType.TCBuy);
			
			TutorialElement element = hud.Elements.GetFirstVisible(TutorialElements.ItemType.TCBuy);			
			if (element != null)
			{
				UIUtil.SetEnableUIButtons(true, element.gameObject);
			}
			
			OverwriteTCBuyHandler();
			
			// A failure while focusing or pointing is logged as a handled exception and to the
			// console, then swallowed; the buy override is already set, so the step can still
			// complete.
			try
			{
				hud.Focus.FocusOn(TutorialElements.ItemType.TCBuy);
				hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.TCBuy), UIWidget.Pivot.BottomLeft);
			}
			catch(Exception e)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(e);
				Debug.LogError("Exception thrown by Focus... Stack: " + e.StackTrace);	
			}
		}
		
		private void OverwriteTCBuyHandler()
		{
			// Requires an UpgradesScreen in the scene; its buy button then calls OnTCBuy through
			// BuyButtonOverrideHandler.
			UpgradesScreen screen = Utils.FindObjectOfType<UpgradesScreen>();
			screen.BuyButtonOverrideHandler = OnTCBuy;
		}
	}
}
