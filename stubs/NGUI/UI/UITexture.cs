// Stands in for NGUI (UITexture): see README.md.
using UnityEngine;

/// <summary>
/// A widget that shows a whole texture; it keeps the texture, material and shader set on it.
/// </summary>
public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;

    public override Texture mainTexture
    {
        get { return mTexture != null ? mTexture : base.mainTexture; }
        set { mTexture = value; }
    }
}
