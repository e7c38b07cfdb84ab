/*
 * Adds its own selflum animation to the target in Awake. On press it animates from 1 to
 * multiplier, and on release from multiplier back to 1, over transition seconds. Another selflum
 * component already on the target is paused while this one plays and resumed when it stops.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class UIButtonSelflum : MonoBehaviour
	{
		public GameObject target;
		public float multiplier;
		public float transition;

		private UIAnimationShaderSelflum _animation;
		private UIAnimationShaderSelflum _conflictedAnimation;

		void OnPress(bool isPressed)
		{
			if (enabled && _animation != null)
			{
				_animation.Setup(isPressed ? 1 : multiplier, isPressed ? multiplier : 1, 0, transition, Interpolators.EasingType.ExponentialOut);
				_animation.Play();

				if (_conflictedAnimation != null)
				{
					if (_animation.isPlaying) _conflictedAnimation.Pause();
					else _conflictedAnimation.Resume();
				}
			}
		}

		void Awake()
		{
			if (target != null)
			{
				_animation = target.gameObject.AddComponent<UIAnimationShaderSelflum>();
				_animation.revertMaterialAtTheEnd = false;

				// GetComponent returns the first component of this type. If that is the one just
				// added, no other exists, so there is no conflict to manage.
				_conflictedAnimation = target.gameObject.GetComponent<UIAnimationShaderSelflum>();
				if (_conflictedAnimation == _animation) _conflictedAnimation = null;
			}
		}
	}
}
