// Stands in for NGUI (UIRect): see README.md.
using UnityEngine;

/// <summary>
/// What widgets and panels share: a rectangle with an alpha whose sides may follow other objects
/// (anchors). Anchors are applied on Start, on UpdateAnchors and each frame while any is set.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    /// <summary>
    /// One side's anchor: the target it follows, the point across the target's rectangle
    /// (relative: 0 its left or bottom, 1 its right or top) and a pixel offset from it (absolute).
    /// </summary>
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public abstract float alpha { get; set; }

    /// <summary>Corners in the rectangle's own space: bottom left, top left, top right, bottom right.</summary>
    public abstract Vector3[] localCorners { get; }

    /// <summary>The same corners in world space.</summary>
    public abstract Vector3[] worldCorners { get; }

    public bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    /// <summary>Forgets the cached alpha (of the children too, if asked): the alpha is read afresh each time here.</summary>
    public void Invalidate(bool includeChildren) { }

    /// <summary>Called when the object moved under other parents.</summary>
    public virtual void ParentHasChanged() { }

    /// <summary>Forgets the anchors' cached state: here there is none, they are read afresh each time.</summary>
    public void ResetAnchors() { }

    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    /// <summary>Moves and sizes the rectangle to its anchors.</summary>
    protected abstract void OnAnchor();

    protected virtual void Start()
    {
        UpdateAnchors();
    }

    public virtual void Update()
    {
        UpdateAnchors();
    }

    /// <summary>
    /// Where an anchored side goes, in the space of this rectangle's parent: the point across the
    /// target's rectangle (or the target's position when it has none) plus the offset.
    /// </summary>
    protected float GetAnchorSide(AnchorPoint anchor, bool horizontal)
    {
        Transform parent = cachedTransform.parent;
        UIRect rect = anchor.target.GetComponent<UIRect>();
        Vector3 min, max;
        if (rect != null)
        {
            Vector3[] corners = rect.worldCorners;
            min = corners[0];
            max = corners[2];
        }
        else
        {
            min = max = anchor.target.position;
        }
        if (parent != null)
        {
            min = parent.InverseTransformPoint(min);
            max = parent.InverseTransformPoint(max);
        }
        float side = horizontal ? Mathf.Lerp(min.x, max.x, anchor.relative) : Mathf.Lerp(min.y, max.y, anchor.relative);
        return side + anchor.absolute;
    }
}
