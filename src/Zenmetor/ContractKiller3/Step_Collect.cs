/*
 * Tutorial for collecting: a landing-screen step, then a step that waits for the collect button
 * while steering the player back to the landing screen from other menus. Each opened screen is
 * looked up by its exact type in a table of actions that point the arrow at Home, Back or the
 * collect button. The press itself is caught through the landing screen's one-time collect action.
 */
using System;
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_Collect_Map : TutorialStep_LandingScreen
	{
		public TutorialStep_Collect_Map() : base(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step.Collect)
		{
		}
	}
	
	public class TutorialStep_Collect_WaitForButton : TutorialStep
	{
		private bool _collectButtonPressed;
		private UIWidget _collect;
		
		/// <summary>
		/// Keys are matched against GetType, so a subclass of a listed screen, or any unlisted
		/// screen, triggers no action.
		/// </summary>
		private Dictionary<Type, Action> _screenActions = new Dictionary<Type, Action>();

		public TutorialStep_Collect_WaitForButton()
		{
			_screenActions[typeof(LandingScreen)] = FocusOnCollectButton;
		    _screenActions[typeof(StoreCategoriesScreen)] = FocusOnHomeButton;
		    _screenActions[typeof(StoreScreen)] = FocusOnBackButton;
			_screenActions[typeof(CraftCategoriesScreen)] = FocusOnHomeButton;
			_screenActions[typeof(UpgradesScreen)] = FocusOnBackButton;
			_screenActions[typeof(EquipmentStoreScreen)] = FocusOnBackButton;
			_screenActions[typeof(VIPEventScreen)] = FocusOnHomeButton;
		}

		protected override void OnStart()
		{
			hud.Message.ShowLocalized("LID_TM_TAP_TO_COLLECT");
			StoryDialog.Create("LID_STORY_COLLECT_TITLE", "LID_STORY_COLLECT_TEXT");
			
			BaseScreen.OnScreenOpened += OnScreenOpened;
			
			// The table is run for the current screen too, as the event only fires for screens
			// opened later.
			OnScreenOpened(ScreensManager.Instance.GetCurrentScreen());
			
			_collectButtonPressed = false;

			// The flag is reset before the handler is registered, so only a press after this point
			// completes the step.
			RegisterCollectHandler();
		}

		protected override void OnFinish()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_TC_COLLECT);
			
			hud.Message.Hide();
			UIAnimationPresets.StopTutorialBlinking(_collect, true);
		}
		
		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _collectButtonPressed;
		}
		
		private void OnScreenOpened(BaseScreen screen)
		{
			Type currentScreenType = screen.GetType();
		    Action screenAction;
            if (_screenActions.TryGetValue(currentScreenType, out screenAction))
            {
                screenAction();
            }
		}

		private void OnCollectButtonPressed()
		{
			hud.Arrow.Hide();
			_collectButtonPressed = true;
		}

		private void RegisterCollectHandler()
		{
			// Needs a LandingScreen object in the loaded scene; the collect action is one-time and
			// is set again on each start.
			LandingScreen landingScreen = UnityEngine.Object.FindObjectOfType(typeof (LandingScreen)) as LandingScreen;
			landingScreen.SetOneTimeCollectAction(OnCollectButtonPressed);
		}

		private void FocusOnCollectButton()
		{
			_collect = hud.Elements.GetFirst(TutorialElements.ItemType.Collect).Sprite;
			ShowAndUnlock(TutorialElements.ItemType.Collect);
			UIAnimationPresets.StartTutorialBlinking(_collect);
			hud.Arrow.PointAt(_collect, UIWidget.Pivot.BottomLeft);
		}

		private void FocusOnHomeButton()
		{
		    hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Home));
		}

		private void FocusOnBackButton()
		{
			hud.Arrow.PointAt(ScreensManager.Instance.TopBoard.BackButton.GetComponent<UIWidget>(), UIWidget.Pivot.BottomRight);		    
		}
	}
}
