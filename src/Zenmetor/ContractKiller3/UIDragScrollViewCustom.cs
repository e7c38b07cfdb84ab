/*
 * Forwards press and drag to a scroll view only for the touch that started the press, so other
 * touches cannot move it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[AddComponentMenu("NGUI/Interaction/Drag Scroll View (CK3 Custom)")]
	public class UIDragScrollViewCustom : MonoBehaviour
	{
		public UIScrollView scrollView;

		private int _touchId;
		private bool _isPressed;

		public void Reset()
		{
			_isPressed = false;
		}

		private void OnPress(bool pressed)
		{
			// A repeated state is ignored, and so is a release from a different touch than the
			// pressing one.
			if (_isPressed == pressed)
			{
				return;
			}
			if (_isPressed && _touchId != UICamera.currentTouchID)
			{
				return;
			}
			_isPressed = pressed;
			_touchId = UICamera.currentTouchID;
			if (scrollView && enabled && NGUITools.GetActive(gameObject))
			{
				scrollView.Press(pressed);
			}
		}

		private void OnDrag(Vector2 delta)
		{
			if (_touchId != UICamera.currentTouchID)
			{
				return;
			}

			// If the scroll view was disabled mid-drag, the touch is dropped and the press
			// cleared, so further drags are ignored until a new press.
			if (!scrollView.enabled)
			{
				_touchId = -1;
				_isPressed = false;
				return;
			}

			if (scrollView && NGUITools.GetActive(this))
			{
				scrollView.Drag();
			}
		}
	}
}
