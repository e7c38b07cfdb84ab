// Stands in for NGUI (UIGrid): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places its children in cells of a fixed size, in their order under it: along a row (or a column)
/// of at most maxPerLine cells, then the next one below (or to the right). The pivot says which
/// point of the whole block sits at the grid's origin. It places them on Start, on Reposition and
/// on the frame after repositionNow is set.
/// </summary>
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public bool repositionNow;

    protected virtual void Start()
    {
        Reposition();
    }

    protected virtual void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    /// <summary>The children to place: all of them, or the active ones when hideInactive is set.</summary>
    protected List<Transform> GetChildList()
    {
        List<Transform> children = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) children.Add(child);
        }
        return children;
    }

    public virtual void Reposition()
    {
        List<Transform> children = GetChildList();
        int lastAlong = 0;
        int lastAcross = 0;
        for (int i = 0; i < children.Count; ++i)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int across = maxPerLine > 0 ? i / maxPerLine : 0;
            lastAlong = Mathf.Max(lastAlong, along);
            lastAcross = Mathf.Max(lastAcross, across);
            Vector3 pos = children[i].localPosition;
            bool rows = arrangement == Arrangement.Horizontal;
            pos.x = cellWidth * (rows ? along : across);
            pos.y = -cellHeight * (rows ? across : along);
            children[i].localPosition = pos;
        }

        if (pivot == UIWidget.Pivot.TopLeft) return;
        // The block runs from the first cell's centre to the last one's: the pivot picks the point of
        // that span put at the origin.
        int columns = arrangement == Arrangement.Horizontal ? lastAlong : lastAcross;
        int rowsDown = arrangement == Arrangement.Horizontal ? lastAcross : lastAlong;
        Vector2 offset = NGUIMath.GetPivotOffset(pivot);
        float shiftX = Mathf.Lerp(0f, columns * cellWidth, offset.x);
        float shiftY = Mathf.Lerp(-rowsDown * cellHeight, 0f, offset.y);
        foreach (Transform child in children)
        {
            Vector3 pos = child.localPosition;
            pos.x -= shiftX;
            pos.y -= shiftY;
            child.localPosition = pos;
        }
    }
}
