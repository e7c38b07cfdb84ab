/*
 * Steps that wait for the top board's back button: TutorialStep_Back disables colliders,
 * optionally shows a localized message, routes the back action to its own handler and points the
 * arrow at the button, and OnFinish clears the back action and restores the colliders. The two
 * subclasses pass no message and open a story dialog instead.
 */
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_Back : TutorialStep
	{
		private readonly string _message;
		private bool _backButtonPressed;
		private object _storedCollidersState;

		public TutorialStep_Back(string message)
		{
			_message = message;
		}
		
		protected override void OnStart()
		{
			_storedCollidersState = TutorialColliders.Disable();
			
			// A null key, as both subclasses pass, shows no message.
			if(_message != null)
				hud.Message.ShowLocalized(_message);
			_backButtonPressed = false;
			SetupBackButton();
		}

		protected override void OnFinish()
		{
			// Passing null removes this step's handler from the back button.
			ScreensManager.Instance.TopBoard.SetBackAction(null);
			TutorialColliders.Restore(_storedCollidersState);
		}
		
		protected override void OnCleanup()
		{

		}

		protected override bool IsComplete()
		{
			return _backButtonPressed;
		}

		private void OnBackButtonPressed()
		{
			hud.Arrow.Hide();
			hud.Message.Hide();
			_backButtonPressed = true;
		}

		private void SetupBackButton()
		{
			// The back button's collider and enabled state are switched on after the colliders
			// were disabled in OnStart, so it can still be tapped.
			ScreensManager.Instance.TopBoard.BackButton.collider.enabled = true;
			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(true);
			ScreensManager.Instance.TopBoard.SetBackAction(OnBackButtonPressed);
			hud.Arrow.PointAt(ScreensManager.Instance.TopBoard.BackButton.GetComponent<UIWidget>(), UIWidget.Pivot.BottomRight);
		}
	}
	
	public class TutorialStep_BackFromWeaponUpgrade : TutorialStep_Back
	{
		public TutorialStep_BackFromWeaponUpgrade() : base(null)
		{
		}
		
		protected override void OnStart()
		{
			base.OnStart();
			StoryDialog.Create("LID_STORY_BACK_FROM_UPGRADE_TITLE", "LID_STORY_BACK_FROM_UPGRADE_TEXT");
		}
	}
	
	public class TutorialStep_BackFromStore : TutorialStep_Back
	{
		public TutorialStep_BackFromStore() : base(null)
		{
		}
		
		protected override void OnStart()
		{
			base.OnStart();
			StoryDialog.Create("LID_STORY_BACK_FROM_STORE_TITLE", "LID_STORY_BACK_FROM_STORE_TEXT");
		}
	}
}
