// Stands in for NGUI (UIPanel): see README.md.
using UnityEngine;

/// <summary>
/// The root of a group of widgets: it keeps their shared alpha and depth and the region they are
/// clipped to (the base region, moved by the clip offset when the content scrolls). Unclipped, its
/// region is the screen. Nothing is drawn, so refreshing is a no-op.
/// </summary>
public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public Vector2 clipSoftness = new Vector2(4f, 4f);
    public bool widgetsAreStatic;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    /// <summary>The alpha as shown: this panel's times that of the panels above it.</summary>
    public float finalAlpha
    {
        get
        {
            Transform parent = cachedTransform.parent;
            UIPanel above = parent != null ? Find(parent) : null;
            return above != null ? mAlpha * above.finalAlpha : mAlpha;
        }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    /// <summary>The clip region before the offset: x, y its centre, z, w its size.</summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    /// <summary>The region shown, in the panel's space: the clip region moved by the offset, or the screen when unclipped.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping == UIDrawCall.Clipping.None)
                return new Vector4(mClipOffset.x, mClipOffset.y, Screen.width, Screen.height);
            return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
        }
    }

    public float width
    {
        get { return GetViewSize().x; }
    }

    public float height
    {
        get { return GetViewSize().y; }
    }

    public Vector2 GetViewSize()
    {
        Vector4 region = finalClipRegion;
        return new Vector2(region.z, region.w);
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f;
            float y0 = r.y - r.w * 0.5f;
            float x1 = x0 + r.z;
            float y1 = y0 + r.w;
            return new Vector3[]
            {
                new Vector3(x0, y0, 0f),
                new Vector3(x0, y1, 0f),
                new Vector3(x1, y1, 0f),
                new Vector3(x1, y0, 0f),
            };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] corners = localCorners;
            Transform t = cachedTransform;
            for (int i = 0; i < 4; ++i) corners[i] = t.TransformPoint(corners[i]);
            return corners;
        }
    }

    /// <summary>The nearest panel on trans or above it.</summary>
    public static UIPanel Find(Transform trans)
    {
        return NGUITools.FindInParents<UIPanel>(trans);
    }

    /// <summary>Rebuilds the panel's draw calls: none are made, as nothing is drawn.</summary>
    public void Refresh() { }

    /// <summary>An anchored clipped panel fits its clip region between its anchors.</summary>
    protected override void OnAnchor()
    {
        if (mClipping == UIDrawCall.Clipping.None) return;
        Vector3 pos = cachedTransform.localPosition;
        Vector3[] c = localCorners;
        float left = pos.x + c[0].x, bottom = pos.y + c[0].y, right = pos.x + c[2].x, top = pos.y + c[2].y;

        if (leftAnchor.target != null) left = GetAnchorSide(leftAnchor, true);
        if (rightAnchor.target != null) right = GetAnchorSide(rightAnchor, true);
        if (bottomAnchor.target != null) bottom = GetAnchorSide(bottomAnchor, false);
        if (topAnchor.target != null) top = GetAnchorSide(topAnchor, false);

        mClipRange = new Vector4((left + right) * 0.5f - pos.x - mClipOffset.x, (bottom + top) * 0.5f - pos.y - mClipOffset.y, right - left, top - bottom);
    }
}
