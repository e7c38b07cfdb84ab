using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The bottom board's buttons as tutorial steps use them: the widget the arrow points at, and
	/// a focus that makes the button tappable and blinks it.
	/// </summary>
	public static class TutorialBottomBoard
	{
		public enum Button
		{
			Home,
			Store,
			Base,
			PVP,
			Campaign,
			Fight,
		}

		public static UIWidget GetButtonWidget(Button button)
		{
			return GetButton(button).GetComponent<UIWidget>();
		}

		/// <summary>
		/// Focus enables the button's colliders, so it stays usable after TutorialColliders.Disable;
		/// unfocusing only stops the blinking and leaves the colliders to the step's Restore.
		/// </summary>
		public static void SetButtonFocus(Button button, bool focus)
		{
			GameObject buttonObject = GetButton(button);
			UIWidget widget = buttonObject.GetComponent<UIWidget>();
			if (focus)
			{
				foreach (var collider in buttonObject.GetComponentsInChildren<Collider>())
				{
					collider.enabled = true;
				}
				UIAnimationPresets.StartTutorialBlinking(widget);
			}
			else
			{
				UIAnimationPresets.StopTutorialBlinking(widget, true);
			}
		}

		private static GameObject GetButton(Button button)
		{
			BottomBoard board = ScreensManager.Instance.BottomBoard;
			switch (button)
			{
				case Button.Home:
					return board.HomeButton.gameObject;
				case Button.Store:
					return board.StoreButton.gameObject;
				case Button.Base:
					return board.BaseButton.gameObject;
				case Button.PVP:
					return board.PVPButton.gameObject;
				case Button.Campaign:
					return board.CampaignButton.gameObject;
				default:
					return board.PlayButton;
			}
		}
	}
}
