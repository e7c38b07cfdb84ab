/*
 * Guides the player through equipping the support drone in the store and then opening its upgrade
 * screen. OnStart hides the back button, disables tutorial colliders, points at the equip button
 * and installs OnEquip as the store's equip override. OnEquip equips the item, stops the equip
 * highlight, points at the upgrade button and subscribes to screen-open events. The step completes
 * when a SupportDroneWeaponScreen opens, and OnCleanup removes that subscription.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStep_WaitForDroneWeaponScreen : TutorialStep
	{
		private const string BUTTON_BACKGROUND_PATH = "Background";

		/// <summary>
		/// Opaque state returned by TutorialColliders.Disable. Each Disable here follows a Restore
		/// of the previous value, and OnFinish restores the last one.
		/// </summary>
		private object _storedCollidersState;
		private UIWidget _equipButtonBackground;
		private UIWidget _upgradeButtonBackground;

		private bool _supportDroneWeaponsScreenOpened;

		public SupportDroneTutorialStep_WaitForDroneWeaponScreen()
		{
		}

		protected override void OnStart()
		{
			ScreensManager.Instance.TopBoard.BackButton.SetActive(false);
			_storedCollidersState = TutorialColliders.Disable();

			_supportDroneWeaponsScreenOpened = false;

			PointToEquipButton();
		}

		protected override void OnFinish()
		{
			UIAnimationPresets.StopTutorialBlinking(_upgradeButtonBackground, true);
			TutorialColliders.Restore(_storedCollidersState);
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _supportDroneWeaponsScreenOpened;
		}

		private void OnEquip(StoreScreenContent content)
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_EQUIP);

			UIAnimationPresets.StopTutorialBlinking(_equipButtonBackground, true);
			hud.Arrow.Hide();
			Env.play.rules.EquipItem((string)content.ItemRef.item.id, content.ItemRef.inventoryIndex);

			content.Refresh();

			PointToUpgradeButton();

			hud.Message.ShowLocalized(
				"LID_SDT_LETS_UPGRADE"
			);

			StoreScreen storeScreen = (StoreScreen)UnityEngine.Object.FindObjectOfType(typeof(StoreScreen));
			if (storeScreen != null)
			{
				// After one tutorial equip the override is set to null, so later equip presses no
				// longer reach OnEquip.
				storeScreen.SetEquipOverride(null);
			}
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			// The upgrade blink stops on any screen opening, but completion is flagged only when
			// the opened screen is a SupportDroneWeaponScreen.
			UIAnimationPresets.StopTutorialBlinking(_upgradeButtonBackground, true);

			if (screen is SupportDroneWeaponScreen)
			{
				_supportDroneWeaponsScreenOpened = true;
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_UPGRADE);
			}
		}

		private void PointToEquipButton()
		{
			_equipButtonBackground = PointToTutorialButton(TutorialElements.ItemType.Equip);

			StoreScreen screen = (StoreScreen)UnityEngine.Object.FindObjectOfType(typeof(StoreScreen));
			screen.SetEquipOverride(OnEquip);
		}

		private void PointToUpgradeButton()
		{
			// Unlock upgrade button.

			TutorialElement element = hud.Elements.GetFirst(TutorialElements.ItemType.Upgrade);
			foreach (UIButton button in element.GetComponents<UIButton>())
			{
				button.SetState(UIButtonColor.State.Normal, true);
			}

			_upgradeButtonBackground = PointToTutorialButton(TutorialElements.ItemType.Upgrade);

			// Wait for upgrade screen openning by the user.

			_supportDroneWeaponsScreenOpened = false;
			// Subscribing only here, after the equip, means that screens opened earlier cannot
			// complete the step. OnCleanup removes this handler.
			BaseScreen.OnScreenOpened += OnScreenOpened;
		}

		private UIWidget PointToTutorialButton(TutorialElements.ItemType itemType)
		{
			// Restores and then disables again, so the stored state always comes from the latest
			// Disable and OnFinish restores exactly that one.
			TutorialColliders.Restore(_storedCollidersState);
			_storedCollidersState = TutorialColliders.Disable();

			// Model rotator isn't drawn so that we need to unlock it additionally.
			ShowAndUnlock(TutorialElements.ItemType.ModelRotator);

			ShowAndUnlock(itemType);
      		TutorialElement element = hud.Elements.GetFirst(itemType);
			// Expects the element to have a child named Background carrying a UIWidget. That
			// widget is blinked and pointed at, then returned so the caller can stop its blinking
			// later.
			UIWidget background = Utils.FindChildTransform(element.transform, BUTTON_BACKGROUND_PATH).GetComponent<UIWidget>();
			UIAnimationPresets.StartTutorialBlinking(background);
			hud.Arrow.PointAt(background, UIWidget.Pivot.TopLeft);

			return background;
		}
	}
}
