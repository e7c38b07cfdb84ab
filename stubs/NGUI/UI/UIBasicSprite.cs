// Stands in for NGUI (UIBasicSprite): see README.md.
using UnityEngine;

/// <summary>
/// What sprites and textures share: how much of the image is filled and whether it is mirrored.
/// </summary>
public abstract class UIBasicSprite : UIWidget
{
    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
        Both,
    }

    [SerializeField] protected Flip mFlip = Flip.Nothing;
    [SerializeField] protected float mFillAmount = 1f;

    public Flip flip
    {
        get { return mFlip; }
        set { mFlip = value; }
    }

    /// <summary>The filled part, from 0 to 1.</summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
