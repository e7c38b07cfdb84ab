// Stands in for NGUI (UISprite): see README.md.
using UnityEngine;

/// <summary>
/// A widget that shows one sprite of an atlas, by name. Its border and least size come from the
/// sprite's data in the atlas.
/// </summary>
public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    /// <summary>The data of the sprite in the atlas; null when there is no atlas or no such sprite.</summary>
    public UISpriteData GetAtlasSprite()
    {
        return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
    }

    public override Material material
    {
        get { return mAtlas != null ? mAtlas.spriteMaterial : base.material; }
        set { base.material = value; }
    }

    public override Vector4 border
    {
        get
        {
            UISpriteData sprite = GetAtlasSprite();
            return sprite != null ? new Vector4(sprite.borderLeft, sprite.borderBottom, sprite.borderRight, sprite.borderTop) : Vector4.zero;
        }
        set { }
    }

    public override int minWidth
    {
        get
        {
            Vector4 b = border;
            return Mathf.Max(base.minWidth, Mathf.RoundToInt(b.x + b.z));
        }
    }

    public override int minHeight
    {
        get
        {
            Vector4 b = border;
            return Mathf.Max(base.minHeight, Mathf.RoundToInt(b.y + b.w));
        }
    }
}
