// Stands in for NGUI (NGUIMath): see README.md.
using UnityEngine;

/// <summary>
/// The arithmetic of the UI: pivots, springs and the bounds of widgets.
/// </summary>
public static class NGUIMath
{
    /// <summary>The pivot as a fraction of the rectangle: (0, 0) bottom left, (1, 1) top right.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
    {
        Vector2 v = Vector2.zero;
        if (pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pivot == UIWidget.Pivot.TopRight || pivot == UIWidget.Pivot.Right || pivot == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pivot == UIWidget.Pivot.Left || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pivot == UIWidget.Pivot.TopLeft || pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    /// <summary>
    /// The fraction of the way left that a spring of this strength covers in deltaTime; the same for
    /// one long step as for many short ones.
    /// </summary>
    public static float SpringLerp(float strength, float deltaTime)
    {
        return 1f - (float)System.Math.Exp(-strength * deltaTime);
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
    }

    /// <summary>
    /// The bounds of the active widgets under content, in relativeTo's space; empty at the origin when
    /// there are none.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool found = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(false))
        {
            if (!w.enabled) continue;
            foreach (Vector3 corner in w.worldCorners)
            {
                Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(corner) : corner;
                if (!found) { min = max = p; found = true; continue; }
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
