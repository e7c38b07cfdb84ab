using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tweens the outline of the label on its object: its distance and its colour.
	/// </summary>
	public class TweenLabelOutline : UITweener
	{
		public Vector2 from;
		public Vector2 to;
		public Color fromColor;
		public Color toColor;

		private UILabel _label;

		private UILabel label
		{
			get { return _label != null ? _label : (_label = GetComponent<UILabel>()); }
		}

		protected override void OnUpdate(float factor, bool isFinished)
		{
			label.effectDistance = from + (to - from) * factor;
			label.effectColor = Color.Lerp(fromColor, toColor, factor);
		}

		/// <summary>
		/// Tweens go's label outline from what it is now to distance and color.
		/// </summary>
		public static TweenLabelOutline Begin(GameObject go, float duration, Vector2 distance, Color color)
		{
			TweenLabelOutline comp = Begin<TweenLabelOutline>(go, duration);
			comp.label.effectStyle = UILabel.Effect.Outline;
			comp.from = comp.label.effectDistance;
			comp.to = distance;
			comp.fromColor = comp.label.effectColor;
			comp.toColor = color;
			return comp;
		}

		public static bool IsRunning(GameObject go)
		{
			TweenLabelOutline comp = go.GetComponent<TweenLabelOutline>();
			return comp != null && comp.enabled;
		}
	}
}
