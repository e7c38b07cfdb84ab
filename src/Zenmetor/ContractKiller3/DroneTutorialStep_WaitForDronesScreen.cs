/*
 * Waits for the player to open the drones store. The drones button is shown, unlocked, made to
 * blink and pointed at. Every screen opened while the step runs is then checked: a base categories
 * screen shows the tap drones message, and any StoreScreen completes the step.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

using LocalizationStrings = Zenmetor.Localization.Strings;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class DroneTutorialStep_WaitForDronesScreen : TutorialStep
	{
		private bool _dronesScreenOpened;

		private object _storedCollidersState;

		private UIWidget _dronesButton;

		protected override void OnPrepare()
		{
			_storedCollidersState = TutorialColliders.Disable();
		}

		protected override void OnStart()
		{
			_dronesScreenOpened = false;

			BaseScreen.OnScreenOpened += OnScreenOpened;

			_dronesButton = hud.Elements.GetFirst(TutorialElements.ItemType.Drones).Sprite;
			ShowAndUnlock(TutorialElements.ItemType.Drones);
			UIAnimationPresets.StartTutorialBlinking(_dronesButton);
			hud.Arrow.PointAt(_dronesButton, UIWidget.Pivot.BottomLeft);

			// The screen already open is also checked, so the step can complete or show its
			// message without waiting for another screen to open.
			UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
		}

		protected override void OnFinish()
		{
			UIAnimationPresets.StopTutorialBlinking(_dronesButton, true);
			_dronesButton = null;

			TutorialColliders.Restore(_storedCollidersState);
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _dronesScreenOpened;
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			UpdateScreen(screen);
		}

		private void UpdateScreen(BaseScreen screen)
		{
			if (screen is BaseCategoriesScreen)
			{
				hud.Message.ShowLocalized("LID_TM_TAP_DRONES");
			}

			if (screen is StoreScreen)
			{
				_dronesScreenOpened = true;
			}
		}
	}
}
