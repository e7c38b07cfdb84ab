// Stands in for NGUI (UILabel): see README.md.
using UnityEngine;

/// <summary>
/// A widget that shows text. It keeps the text, font, effect and gradient set on it; laying its
/// text out makes its font the one NGUIText.dynamicFont names.
/// </summary>
public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] string mText = "";
    [SerializeField] Font mTrueTypeFont;
    [SerializeField] int mFontSize = 16;
    [SerializeField] FontStyle mFontStyle = FontStyle.Normal;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Vector2 mEffectDistance = Vector2.one;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

    public bool applyGradient = true;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            ProcessText();
        }
    }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set
        {
            mTrueTypeFont = value;
            ProcessText();
        }
    }

    /// <summary>The font whichever kind it is: here always the true-type one.</summary>
    public Object ambigiousFont
    {
        get { return mTrueTypeFont; }
        set { trueTypeFont = value as Font; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public FontStyle fontStyle
    {
        get { return mFontStyle; }
        set { mFontStyle = value; }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    public Vector2 effectDistance
    {
        get { return mEffectDistance; }
        set { mEffectDistance = value; }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; }
    }

    /// <summary>Lays the text out: only the font is handed on, as nothing is drawn.</summary>
    void ProcessText()
    {
        if (mTrueTypeFont != null) NGUIText.dynamicFont = mTrueTypeFont;
    }
}
