using UnityEngine;

/// <summary>
/// The game's shorthands on the engine's transforms: one coordinate of the local position or a
/// uniform local scale set at a time, a reset to the parent's origin, a reparenting with a new
/// local placement, and the removal of all children.
/// </summary>
public static class UnityExtensions
{
	public static void SetLocalX(this Transform t, float x)
	{
		Vector3 p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}

	public static void SetLocalY(this Transform t, float y)
	{
		Vector3 p = t.localPosition;
		p.y = y;
		t.localPosition = p;
	}

	public static void SetLocalPosition(this Transform t, float x, float y, float z = 0f)
	{
		t.localPosition = new Vector3(x, y, z);
	}

	public static void SetLocalScale(this Transform t, float scale)
	{
		t.localScale = new Vector3(scale, scale, scale);
	}

	public static void SetLocalScale(this Transform t, float x, float y, float z)
	{
		t.localScale = new Vector3(x, y, z);
	}

	/// <summary>Puts the transform at its parent's origin, unrotated and unscaled.</summary>
	public static void Reset(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	public static void SetParentEx(this Transform t, Transform parent, Vector3 localPosition, Vector3 localScale, Quaternion localRotation)
	{
		t.parent = parent;
		t.localPosition = localPosition;
		t.localScale = localScale;
		t.localRotation = localRotation;
	}

	/// <summary>
	/// Destroys every child. Each is taken off the transform at once, so the children left in a
	/// grid or a table are counted without it before the engine removes the object.
	/// </summary>
	public static void DestroyChildren(this Transform t)
	{
		while (t.childCount > 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}
}
