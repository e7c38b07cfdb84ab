/*
 * Adds a depth offset to every UIWidget under this object. Each nested WidgetDepthSetter adds its
 * own Depth to the offset for its subtree, and each call to Apply adds the offsets again.
 */
using UnityEngine;

/// <summary>
/// Applies depth to sibling widgets
/// </summary>
[ExecuteInEditMode]
public class WidgetDepthSetter : MonoBehaviour
{
	[SerializeField] public int Depth;

	public void Apply()
	{
		ApplyTo(transform, Depth);
	}

	private void ApplyTo(Transform parent, int depth)
	{
		UIWidget widget = parent.GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.depth += depth;
		}

		foreach (Transform child in parent)
		{
			// With root Depth 10 and a child setter of 5, that child's widgets get +15.
			int newDepth = depth;
			WidgetDepthSetter depthSetter = child.GetComponent<WidgetDepthSetter>();
			if (depthSetter != null)
			{
				newDepth += depthSetter.Depth;
			}

			ApplyTo(child, newDepth);
		}
	}
}
