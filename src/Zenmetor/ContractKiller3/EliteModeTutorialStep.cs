/*
 * Base classes for elite mode tutorial steps. Each step carries the tutorial state it belongs to
 * and reports it should be skipped once the saved state is past it. The constants object is
 * injected after construction through SetConsts. One generic variant opens a screen of type T
 * itself and completes when it is shown. The other only watches for T and is complete while T is
 * the latest screen.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EliteModeTutorialStep : TutorialStepBase
	{
		protected EliteModeTutorialConsts _consts;
		protected EliteModeTutorialState _requiredState;

		public EliteModeTutorialStep(EliteModeTutorialState requiredState)
		{
			_requiredState = requiredState;
		}

		public override bool CanShowDialogs()
		{
			return false;
		}

		public override bool ShouldBeSkipped()
		{
			// This compares enum values, so skipping follows the state enum's numeric order. A
			// step whose state equals the saved one still runs.
			return Env.play.rules.gameState.EliteModeTutorialState > _requiredState;
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void OnFinish()
		{
			base.OnFinish();
		}

		public void SetConsts(EliteModeTutorialConsts consts)
		{
			_consts = consts;
		}
	}

	public class EliteModeTutorialStep_BaseScreen<T> : EliteModeTutorialStep where T : BaseScreen
	{
		private bool _screenOpened;

		public EliteModeTutorialStep_BaseScreen(EliteModeTutorialState requiredState)
			: base(requiredState)
		{ }

		protected override void OnPrepare()
		{
			_screenOpened = false;
		}

		protected override void OnStart()
		{
			base.OnStart();
			// When the menu scene is loaded and T is already current, the step completes at once,
			// with no screen switch or subscription.
			if (ScreenAlreadyOpened())
			{
				_screenOpened = true;
				OnScreenStarted();
			}
			else
			{
				LoadScreen();
			}
		}

		protected override void OnFinish()
		{
			base.OnFinish();
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _screenOpened;
		}

		protected virtual Action<T> GetScreenInitializer()
		{
			return null;
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			if (!(screen is T))
			{
				return;
			}
			_screenOpened = true;
			OnScreenStarted();
		}

		protected virtual void OnScreenStarted()
		{
		}

		private bool ScreenAlreadyOpened()
		{
			return UnityEngine.Application.loadedLevelName.Equals(Env.props.SKU.Runtime.MENU_SceneName)
			&& ScreensManager.Instance.GetCurrentScreen() is T;
		}

		private void LoadScreen()
		{
			// Subscribing before either branch starts the switch means the opened event for T is
			// caught in both.
			BaseScreen.OnScreenOpened += OnScreenOpened;
			if (ScreensManager.Exists())
			{
				// The switch waits until screen switching is enabled, then switches to T with the
				// optional initializer.
				var sequence = new ActionSequence(
					new ActionTrigger(() => ScreensManager.Instance.IsSwitchEnabled),
					new ActionCall(() => ScreensManager.Instance.SwitchTo<T>(GetScreenInitializer())));
				sequence.Start();
			}
			else
			{
				// Without a screens manager, T is registered as the screen to start from and then
				// the menu level is loaded.
				ScreensManager.StartFrom<T>(GetScreenInitializer());
				LevelLoader.LoadMenu();
			}
		}
	}

	public class EliteModeTutorialStep_WaitForScreen<T> : EliteModeTutorialStep where T : BaseScreen
	{
		protected bool _opened;
		protected T _screen;

		public EliteModeTutorialStep_WaitForScreen(EliteModeTutorialState requiredState)
			: base(requiredState)
		{ }

		protected override void OnStart()
		{
			base.OnStart();
			BaseScreen.OnScreenOpened += UpdateScreen;
			if (ScreensManager.Exists())
			{
				UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
			}
		}

		protected override void OnCleanup()
		{
			base.OnCleanup();
			BaseScreen.OnScreenOpened -= UpdateScreen;
		}

		public void UpdateScreen(BaseScreen screen)
		{
			if (screen is T)
			{
				_screen = (T)screen;
				_opened = true;
				OnScreenOpened();
			}
			else
			{
				// Any other screen opening after T resets the flag, so completion follows
				// whichever screen opened last.
				_opened = false;
			}
		}

		protected virtual void OnScreenOpened()
		{
		}

		protected override bool IsComplete()
		{
			return _opened;
		}
	}
}
