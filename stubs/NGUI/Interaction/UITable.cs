// Stands in for NGUI (UITable): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places its active children in a table of as many columns as set (one row when 0), each column as
/// wide and each row as tall as its largest child (measured by the widgets under it), with padding
/// around each cell; rows run down from the origin (or up). It places them on Start and on Reposition.
/// </summary>
public class UITable : UIWidgetContainer
{
    public enum Direction
    {
        Down,
        Up,
    }

    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    protected virtual void Start()
    {
        Reposition();
    }

    public virtual void Reposition()
    {
        List<Transform> children = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) children.Add(child);
        }
        if (children.Count == 0) return;

        int cols = columns > 0 ? columns : children.Count;
        int rows = (children.Count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[children.Count];
        float[] widths = new float[cols];
        float[] heights = new float[rows];
        for (int i = 0; i < children.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
            widths[i % cols] = Mathf.Max(widths[i % cols], bounds[i].size.x);
            heights[i / cols] = Mathf.Max(heights[i / cols], bounds[i].size.y);
        }

        for (int i = 0; i < children.Count; ++i)
        {
            float x = padding.x;
            for (int c = 0; c < i % cols; ++c) x += widths[c] + padding.x * 2f;
            float y = padding.y;
            for (int r = 0; r < i / cols; ++r) y += heights[r] + padding.y * 2f;

            Vector3 pos = children[i].localPosition;
            pos.x = x - bounds[i].min.x;
            pos.y = direction == Direction.Down ? -y - bounds[i].max.y : y - bounds[i].min.y;
            children[i].localPosition = pos;
        }
    }
}
