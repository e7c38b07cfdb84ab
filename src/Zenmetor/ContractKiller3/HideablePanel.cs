/*
 * Moves a UI panel between two local positions. Init places it at once, while Show and Hide slide
 * it using a move animation added to the object on first use. isShown records the side being moved
 * towards, which can differ from where the panel is mid-slide.
 */
using System;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A panel that slides between its shown and hidden local positions. animationEnded is raised
	/// when a slide finishes.
	/// </summary>
	public class HideablePanel : MonoBehaviour
	{
		public Vector2 shownPosition;
		public Vector2 hiddenPosition;
		public float duration = 0.3f;

		public event Action animationEnded;

		private UIAnimationMoveAbsolute _animation;

		public bool isShown { get; private set; }

		public bool isAnimating
		{
			get
			{
				return _animation != null && _animation.isPlaying;
			}
		}

		public void Init(bool shown)
		{
			isShown = shown;
			// Stops any running slide, so it cannot carry the panel away from the position set on
			// the next line.
			if (_animation != null)
			{
				_animation.Stop();
			}
			transform.localPosition = shown ? shownPosition : hiddenPosition;
		}

		public void Show(bool shown)
		{
			if (shown)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		public void Show()
		{
			Slide(true);
		}

		public void Hide()
		{
			Slide(false);
		}

		private void Slide(bool shown)
		{
			// Returns early only when the panel is already on that side and idle. A running slide
			// is restarted towards the requested side even if that side is unchanged.
			if (isShown == shown && !isAnimating)
			{
				return;
			}
			isShown = shown;
			// Adds the animation component only when it is missing, and reuses it on every later
			// slide.
			_animation = NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(gameObject);
			_animation.Setup(shown ? shownPosition : hiddenPosition, 0f, duration, Interpolators.EasingType.CircularOut);
			_animation.ForcePlay(OnAnimationEnded);
		}

		private void OnAnimationEnded()
		{
			if (animationEnded != null)
			{
				animationEnded();
			}
		}
	}
}
