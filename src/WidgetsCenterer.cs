/*
 * Recenters a container's direct children on the combined rectangle of its descendant widgets.
 * LateUpdate runs Center once after the first frame and then disables the component, so any later
 * recentring needs an explicit Center call.
 */
using UnityEngine;

public class WidgetsCenterer : MonoBehaviour
{
	public bool Horizontal;

	public bool Vertical;

	public bool WithInactive;

	public void Center()
	{
		// With neither axis selected there is nothing to shift, so the widget scan is skipped.
		if (Horizontal || Vertical)
		{
			// Passing true also returns inactive widgets, so the WithInactive flag below decides
			// which ones count.
			UIWidget[] componentsInChildren = GetComponentsInChildren<UIWidget>(true);
			// A zero vector means no widget has been measured yet, and the first widget counted
			// replaces it whole. If no widget counts, bounds stays zero, the offset stays zero and
			// nothing moves.
			Vector4 bounds = Vector4.zero;
			foreach (UIWidget widget in componentsInChildren)
			{
				if (WithInactive || widget.gameObject.activeInHierarchy)
				{
					Vector4 widgetBorder = GetWidgetBorder(widget);
					if (bounds == Vector4.zero)
					{
						bounds = widgetBorder;
					}
					else
					{
						// x keeps the smallest side-0 x and z the largest side-2 x. y keeps the
						// largest side-1 y and w the smallest side-3 y, so the box only grows.
						bounds.x = Mathf.Min(bounds.x, widgetBorder.x);
						bounds.y = Mathf.Max(bounds.y, widgetBorder.y);
						bounds.z = Mathf.Max(bounds.z, widgetBorder.z);
						bounds.w = Mathf.Min(bounds.w, widgetBorder.w);
					}
				}
			}
			Vector3 offset = Vector3.zero;
			if (Horizontal)
			{
				// This moves the box's midpoint to zero. For example, x = -100 and z = 300 give
				// offset.x = -100, which shifts the box to -200..200.
				offset.x = 0f - (bounds.x + bounds.z) / 2f;
			}
			if (Vertical)
			{
				offset.y = 0f - (bounds.y + bounds.w) / 2f;
			}
			// Enumerating a Transform yields only direct children, while the widgets were gathered
			// from every descendant.
			foreach (Transform child in base.transform)
			{
				Vector3 localPosition = child.localPosition;
				localPosition += offset;
				child.localPosition = localPosition;
			}
		}
	}

	private void LateUpdate()
	{
		Center();
		base.enabled = false;
	}

	private Vector4 GetWidgetBorder(UIWidget widget)
	{
		// The rectangle is measured in this object's space, so it matches the children's local
		// positions.
		return new Vector4(widget.GetSides(base.transform)[0].x, widget.GetSides(base.transform)[1].y, widget.GetSides(base.transform)[2].x, widget.GetSides(base.transform)[3].y);
	}
}
