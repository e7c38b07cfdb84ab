using UnityEngine;

public class WidgetsCenterer : MonoBehaviour
{
	public bool Horizontal;

	public bool Vertical;

	public bool WithInactive;

	/// <summary>
	/// Shifts every direct child so the combined bounds of the widgets are centred on this
	/// transform's origin.
	/// </summary>
	public void Center()
	{
		if (Horizontal || Vertical)
		{
			UIWidget[] componentsInChildren = GetComponentsInChildren<UIWidget>(true);
			Vector4 vector = Vector4.zero;
			UIWidget[] array = componentsInChildren;
			foreach (UIWidget widget in array)
			{
				if (WithInactive || widget.gameObject.activeInHierarchy)
				{
					Vector4 widgetBorder = GetWidgetBorder(widget);
					// An all-zero vector counts as "nothing collected yet", so a first widget
					// whose sides are all exactly zero is treated the same way.
					if (vector == Vector4.zero)
					{
						vector = widgetBorder;
					}
					else
					{
						// x is the left edge and z the right edge; y is the top and w the bottom,
						// so the union takes min, max, max and min.
						vector.x = Mathf.Min(vector.x, widgetBorder.x);
						vector.y = Mathf.Max(vector.y, widgetBorder.y);
						vector.z = Mathf.Max(vector.z, widgetBorder.z);
						vector.w = Mathf.Min(vector.w, widgetBorder.w);
					}
				}
			}
			Vector3 zero = Vector3.zero;
			if (Horizontal)
			{
				// Example: left -100 and right 300 give a midpoint of 100, so children move by
				// -100 on x.
				zero.x = 0f - (vector.x + vector.z) / 2f;
			}
			if (Vertical)
			{
				zero.y = 0f - (vector.y + vector.w) / 2f;
			}
			// Only direct children move, although bounds were gathered from all descendants.
			foreach (Transform item in base.transform)
			{
				Vector3 localPosition = item.localPosition;
				localPosition += zero;
				item.localPosition = localPosition;
			}
		}
	}

	/// <summary>
	/// Centres once, on the first LateUpdate after layout, then disables itself; re-enable it to
	/// centre again.
	/// </summary>
	private void LateUpdate()
	{
		Center();
		base.enabled = false;
	}

	private Vector4 GetWidgetBorder(UIWidget widget)
	{
		return new Vector4(widget.GetSides(base.transform)[0].x, widget.GetSides(base.transform)[1].y, widget.GetSides(base.transform)[2].x, widget.GetSides(base.transform)[3].y);
	}
}
