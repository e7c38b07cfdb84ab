/*
 * Leads the player to the craft button of the tutorial drone in the store. OnStart hides the back
 * button and disables tutorial colliders. One frame later it selects the tutorial store item, and
 * one frame after that it shows a story dialog. Closing the dialog sets up the store: selection is
 * locked, the model rotator and craft button are shown and unlocked, and the craft button's
 * background blinks with the arrow pointing at it. The craft handlers are replaced, so the step
 * completes once any store content calls OnCraft.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

using LocalizationStrings = Zenmetor.Localization.Strings;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class DroneTutorialStep_WaitForDroneCraft : TutorialStep
	{
		private const string BACKGROUND_NAME = "Background";

		private bool _craftButtonPressed;

		private object _storedCollidersState;

		private UIWidget _craftButtonBackground;

		protected override void OnStart()
		{
			ScreensManager.Instance.TopBoard.BackButton.SetActive(false);

			_storedCollidersState = TutorialColliders.Disable();
			_craftButtonPressed = false;

			DelayedCall.ExecuteOnNextFrame(SelectDrone);
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);

			UIAnimationPresets.StopTutorialBlinking(_craftButtonBackground, true);
			_craftButtonBackground = null;
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return _craftButtonPressed;
		}

		private void OnCraft(StoreScreenContent content)
		{
			_craftButtonPressed = true;
		}

		private void SelectDrone()
		{
			StoreScreen screen = UnityEngine.Object.FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
			screen.SelectAfterUpdate(Env.play.rules.GetDroneTutorialStoreItemRef().item_id);

			DelayedCall.ExecuteOnNextFrame(ShowStoryDialog);
		}

		private void ShowStoryDialog()
		{
			StoryDialog dialog = StoryDialog.Create("LID_STORY_TAP_CRAFT_TITLE", "LID_STORY_TAP_CRAFT_TEXT");
			dialog.SetOnCloseAction(SetupStoreScreen);
		}

		private void SetupStoreScreen()
		{
			// The collider state is taken again because the store screen has changed since
			// OnStart. Restoring first brings back the state saved then before it is replaced.
			TutorialColliders.Restore(_storedCollidersState);
			_storedCollidersState = TutorialColliders.Disable();

			(ScreensManager.Instance.GetCurrentScreen() as StoreScreen).SetSelectionAllowed(false);
			// Elements are collected again so that the store's craft button can be found.
			hud.Elements.OnTutorialElementsUpdate();

			ShowAndUnlock(TutorialElements.ItemType.ModelRotator);
			ShowAndUnlock(TutorialElements.ItemType.Craft);

			TutorialElement craftButtonElement = hud.Elements.GetFirst(TutorialElements.ItemType.Craft);

			_craftButtonBackground = Utils.FindChildTransform(craftButtonElement.transform, BACKGROUND_NAME).GetComponent<UIWidget>();
			UIAnimationPresets.StartTutorialBlinking(_craftButtonBackground);

			hud.Arrow.PointAt(_craftButtonBackground, UIWidget.Pivot.TopLeft);

			OverwriteCraftHandler();
		}

		/// <summary>
		/// The store's craft button reaches OnCraft instead of crafting; the weapon is the server's
		/// to give when the tutorial completes.
		/// </summary>
		private void OverwriteCraftHandler()
		{
			StoreScreen screen = ScreensManager.Instance.GetCurrentScreen() as StoreScreen;
			Array.ForEach(screen.Contents, c => c.SetCraftOverride(OnCraft));
		}
	}
}
