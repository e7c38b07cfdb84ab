/*
 * Generic step that completes once screen T counts as open. In the menu scene with T current, or
 * with IgnoreIfOnAnotherScreen true, it completes at once; otherwise it switches to T or loads the
 * menu starting on T, and waits for BaseScreen.OnScreenOpened. OnScreenStarted runs once the
 * screen counts as open.
 */
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_BaseScreen<T> : TutorialStep where T : BaseScreen
	{
		private bool _screenOpened = false;

		public TutorialStep_BaseScreen()
		{
		}

		public TutorialStep_BaseScreen(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step tutorialStep) : base(tutorialStep)
		{
		}

		protected virtual bool IgnoreIfOnAnotherScreen
		{
			get { return false; }
		}

		protected override void OnPrepare()
		{
			_screenOpened = false;
		}

		protected override void OnStart()
		{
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
			
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _screenOpened;
		}

		void OnScreenOpened(BaseScreen screen)
		{
			// Any opened screen sets the flag; the type is not checked, and the subscription is
			// made only after T was requested.
			_screenOpened = true;
			OnScreenStarted();
		}
		
		protected virtual void OnScreenStarted()
		{

		}

		private bool ScreenAlreadyOpened()
		{
			if (Application.loadedLevelName.Equals(Env.props.SKU.Runtime.MENU_SceneName))
			{
				if (IgnoreIfOnAnotherScreen)
				{
					return true;
				}

				return ScreensManager.Instance.GetCurrentScreen() is T;
			}

			return false;
		}

		private void LoadScreen()
		{
			BaseScreen.OnScreenOpened += OnScreenOpened;
			
			// Unity's object test: with no ScreensManager alive, T is queued as the start screen
			// and the menu scene is loaded.
			if(ScreensManager.Instance)
			{
				ScreensManager.Instance.SwitchTo<T>();
			}
			else
			{
				ScreensManager.StartFrom<T>();
				LevelLoader.LoadMenu();
			}
		}
	}
}
