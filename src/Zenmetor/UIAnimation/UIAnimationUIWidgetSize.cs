/*
 * Interpolates a UIWidget's width and height between two sizes on each update.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/UIWidget Size")]
	[RequireComponent(typeof(UIWidget))]
	public class UIAnimationUIWidgetSize: UIAnimation
	{		
		public 	Vector2		from;
		public 	Vector2		to;
		
		UIWidget		_widget;
		
		protected override void OnPlay ()
		{
			_widget = GetComponent<UIWidget>();
		}
		
		protected override void OnUpdate (float factor)
		{
			Vector2 v = from * (1f - factor) + to * factor;
			// The cast truncates toward zero, so a width of 10.9 becomes 10.
			_widget.width = (int)v.x;
			_widget.height = (int)v.y;
		}
	}
}
