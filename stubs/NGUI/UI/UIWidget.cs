// Stands in for NGUI (UIWidget): see README.md.
using UnityEngine;

/// <summary>
/// A rectangle of the UI: it keeps its colour, alpha, depth, size and pivot, works out its corners
/// from its transform, and finds the panel above it. Nothing is drawn, so it has no draw call.
/// </summary>
public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    /// <summary>The part of the rectangle that is shown: x, y from and z, w to, in fractions.</summary>
    public Vector4 drawRegion = new Vector4(0f, 0f, 1f, 1f);

    /// <summary>The panel this widget belongs to (the nearest one above it).</summary>
    public UIPanel panel;

    /// <summary>The draw call that renders this widget: none, as nothing is drawn.</summary>
    public UIDrawCall drawCall;

    Material mMaterial;
    Shader mShader;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    /// <summary>The alpha as shown: this widget's times its panel's.</summary>
    public float finalAlpha
    {
        get { return panel != null ? alpha * panel.finalAlpha : alpha; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public Vector2 pivotOffset
    {
        get { return NGUIMath.GetPivotOffset(pivot); }
    }

    /// <summary>The width in pixels, never less than minWidth.</summary>
    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(minWidth, value); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(minHeight, value); }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    public virtual int minWidth
    {
        get { return 2; }
    }

    public virtual int minHeight
    {
        get { return 2; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    /// <summary>The sides that do not stretch (left, bottom, right, top).</summary>
    public virtual Vector4 border
    {
        get { return Vector4.zero; }
        set { }
    }

    public virtual Material material
    {
        get { return mMaterial; }
        set { mMaterial = value; }
    }

    public virtual Texture mainTexture
    {
        get { return material != null ? material.mainTexture : null; }
        set { }
    }

    public virtual Shader shader
    {
        get { return material != null ? material.shader : mShader; }
        set { mShader = value; }
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector2 offset = pivotOffset;
            float x0 = -offset.x * mWidth;
            float y0 = -offset.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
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

    /// <summary>The middles of the left, top, right and bottom sides, in relativeTo's space (world when null).</summary>
    public Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        Vector3[] sides =
        {
            Vector3.Lerp(c[0], c[1], 0.5f),
            Vector3.Lerp(c[1], c[2], 0.5f),
            Vector3.Lerp(c[2], c[3], 0.5f),
            Vector3.Lerp(c[3], c[0], 0.5f),
        };
        if (relativeTo != null)
        {
            for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
        }
        return sides;
    }

    /// <summary>Asks for the widget to be drawn again: nothing is drawn, so nothing to do.</summary>
    public virtual void MarkAsChanged() { }

    public void SetDirty() { }

    public override void ParentHasChanged()
    {
        panel = null;
        CreatePanel();
    }

    /// <summary>Finds the panel above the widget, when it has none yet.</summary>
    public UIPanel CreatePanel()
    {
        if (panel == null) panel = UIPanel.Find(cachedTransform);
        return panel;
    }

    public void RemoveFromPanel()
    {
        panel = null;
        drawCall = null;
    }

    /// <summary>Fits the box collider on the widget's object to the widget's rectangle.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector3[] c = localCorners;
        box.center = Vector3.Lerp(c[0], c[2], 0.5f);
        box.size = new Vector3(mWidth, mHeight, box.size.z);
    }

    protected override void Start()
    {
        CreatePanel();
        base.Start();
    }

    protected override void OnAnchor()
    {
        Transform t = cachedTransform;
        Vector3 pos = t.localPosition;
        Vector2 offset = pivotOffset;
        float left = pos.x - offset.x * mWidth;
        float bottom = pos.y - offset.y * mHeight;
        float right = left + mWidth;
        float top = bottom + mHeight;

        if (leftAnchor.target != null) left = GetAnchorSide(leftAnchor, true);
        if (rightAnchor.target != null) right = GetAnchorSide(rightAnchor, true);
        if (bottomAnchor.target != null) bottom = GetAnchorSide(bottomAnchor, false);
        if (topAnchor.target != null) top = GetAnchorSide(topAnchor, false);

        mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(right - left));
        mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(top - bottom));
        pos.x = left + offset.x * mWidth;
        pos.y = bottom + offset.y * mHeight;
        t.localPosition = pos;
    }
}
