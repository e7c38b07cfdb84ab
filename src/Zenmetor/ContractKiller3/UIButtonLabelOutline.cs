/*
 * On press, pulses the target label's alpha and its outline. Both tweens use curves that go 0 to 1
 * to 0, so the label ends where it began.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class UIButtonLabelOutline : MonoBehaviour
	{
		public UILabel target;
		public float outlineX = 50f;
		public float speedFactor = 1.5f;

		void OnPress(bool isPressed)
		{
			if (enabled)
			{
				// A press is ignored while an outline tween is still running on the label.
				if (isPressed && target != null && !TweenLabelOutline.IsRunning(target.gameObject))
				{
					// Durations are divided by speedFactor. With the default of 1.5, the alpha
					// tween lasts about 0.167 s and the outline tween about 0.233 s.
					TweenAlpha alpha = TweenAlpha.Begin(target.gameObject, 0.25f / speedFactor, 0.15f);
					alpha.from = target.color.a;
					alpha.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f, 1f, 1f),
						new Keyframe(1f, 0f));

					Color toSet = target.color;
					toSet.a = 0.2f;

					TweenLabelOutline outline = TweenLabelOutline.Begin(target.gameObject, 0.35f / speedFactor,
						new Vector2(outlineX, 0f), toSet);
					outline.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
					outline.style = UITweener.Style.Once;
					outline.method = UITweener.Method.EaseOut;
				}
			}
		}
	}
}
