// Stands in for NGUI (UIScrollView): see README.md.
using UnityEngine;

/// <summary>
/// Scrolls the content of a clipped panel: moving the content moves the panel's transform and shifts
/// its clip offset the other way, so the clip region stays put on the screen. The content's bounds
/// are those of the widgets under it. Drags come from UIDragScrollView; with no touch input here they
/// only mark the drag, while presses release through onDragFinished and pull the content back
/// within the panel.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public OnDragNotification onDragFinished;
    public Vector3 currentMomentum = Vector3.zero;

    bool mPressed;
    bool mDragging;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public bool isDragging
    {
        get { return mPressed && mDragging; }
    }

    /// <summary>The bounds of the content's widgets, in the panel's space.</summary>
    public Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
    }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
    }

    /// <summary>Whether the content is wider than the view, so that there is something to scroll to.</summary>
    public bool shouldMoveHorizontally
    {
        get { return canMoveHorizontally && bounds.size.x > panel.finalClipRegion.z; }
    }

    public bool shouldMoveVertically
    {
        get { return canMoveVertically && bounds.size.y > panel.finalClipRegion.w; }
    }

    /// <summary>Moves the content by relative, in the panel's space.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
        UpdateScrollbars(false);
    }

    /// <summary>Moves the content by absolute, in world space.</summary>
    public void MoveAbsolute(Vector3 absolute)
    {
        Vector3 a = transform.InverseTransformPoint(absolute);
        Vector3 b = transform.InverseTransformPoint(Vector3.zero);
        MoveRelative(a - b);
    }

    /// <summary>
    /// Shows the part of the content at x across (0 left, 1 right) and y down (0 top, 1 bottom) the
    /// range that can be scrolled, on the axes the view moves along.
    /// </summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        float halfX = clip.z * 0.5f;
        float halfY = clip.w * 0.5f;
        float centreX = canMoveHorizontally ? Mathf.Lerp(b.min.x + halfX, b.max.x - halfX, x) : clip.x;
        float centreY = canMoveVertically ? Mathf.Lerp(b.max.y - halfY, b.min.y + halfY, y) : clip.y;
        MoveRelative(new Vector3(clip.x - centreX, clip.y - centreY, 0f));
        if (updateScrollbars) UpdateScrollbars(false);
    }

    /// <summary>Shows the content from the side its pivot names (top left by default).</summary>
    public void ResetPosition()
    {
        Vector2 pivot = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pivot.x, 1f - pivot.y, true);
    }

    /// <summary>Shows the part of the content that the scroll bars point at.</summary>
    public void UpdatePosition()
    {
        Vector2 pivot = NGUIMath.GetPivotOffset(contentPivot);
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : pivot.x;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 1f - pivot.y;
        SetDragAmount(x, y, false);
    }

    public void UpdateScrollbars()
    {
        UpdateScrollbars(true);
    }

    /// <summary>Sets the scroll bars to the part of the content shown (0 at the left or top).</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        if (horizontalScrollBar == null && verticalScrollBar == null) return;
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        if (horizontalScrollBar != null)
        {
            float range = b.size.x - clip.z;
            horizontalScrollBar.value = range > 0f ? Mathf.Clamp01((clip.x - clip.z * 0.5f - b.min.x) / range) : 0f;
        }
        if (verticalScrollBar != null)
        {
            float range = b.size.y - clip.w;
            verticalScrollBar.value = range > 0f ? Mathf.Clamp01((b.max.y - clip.y - clip.w * 0.5f) / range) : 0f;
        }
    }

    /// <summary>
    /// Brings the content back so that the view shows no space beyond it (or, when it is smaller than
    /// the view, so that all of it is in view); at once or by a spring. True when it had to move.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        float shiftX = canMoveHorizontally ? Constrain(clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, b.min.x, b.max.x) : 0f;
        float shiftY = canMoveVertically ? Constrain(clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, b.min.y, b.max.y) : 0f;
        if (shiftX == 0f && shiftY == 0f) return false;

        Vector3 relative = new Vector3(-shiftX, -shiftY, 0f);
        if (instant)
        {
            MoveRelative(relative);
            currentMomentum = Vector3.zero;
        }
        else
        {
            SpringPanel.Begin(gameObject, transform.localPosition + relative, 13f);
        }
        return true;
    }

    /// <summary>How far the view [viewMin, viewMax] moves to fit the content [min, max].</summary>
    static float Constrain(float viewMin, float viewMax, float min, float max)
    {
        bool larger = max - min >= viewMax - viewMin;
        if (larger ? viewMin < min : min < viewMin) return min - viewMin;
        if (larger ? viewMax > max : max > viewMax) return max - viewMax;
        return 0f;
    }

    public void DisableSpring()
    {
        SpringPanel spring = GetComponent<SpringPanel>();
        if (spring != null) spring.enabled = false;
    }

    public void Press(bool pressed)
    {
        if (pressed)
        {
            mPressed = true;
            mDragging = false;
            currentMomentum = Vector3.zero;
            DisableSpring();
            return;
        }
        if (!mPressed) return;
        mPressed = false;
        mDragging = false;
        if (restrictWithinPanel) RestrictWithinBounds(false);
        if (onDragFinished != null) onDragFinished();
    }

    public void Drag()
    {
        if (mPressed) mDragging = true;
    }
}
