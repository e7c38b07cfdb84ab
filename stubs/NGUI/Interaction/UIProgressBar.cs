// Stands in for NGUI (UIProgressBar): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bar that shows a value from 0 to 1 as the shown part of its foreground widget (its draw region,
/// from the side its fill direction starts at). With numberOfSteps above one, the value snaps to as
/// many even steps. A change of value calls its onChange handlers.
/// </summary>
public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection
    {
        LeftToRight,
        RightToLeft,
        BottomToTop,
        TopToBottom,
    }

    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected UIWidget mBG;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;
    [SerializeField] protected float mValue = 1f;

    public UIWidget foregroundWidget
    {
        get { return mFG; }
        set { mFG = value; }
    }

    public UIWidget backgroundWidget
    {
        get { return mBG; }
        set { mBG = value; }
    }

    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            ForceUpdate();
            if (this.value != before) EventDelegate.Execute(onChange);
        }
    }

    protected bool isHorizontal
    {
        get { return mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft; }
    }

    protected virtual void Start()
    {
        OnStart();
        ForceUpdate();
    }

    protected virtual void OnStart() { }

    /// <summary>Shows the value on the foreground widget.</summary>
    public virtual void ForceUpdate()
    {
        if (mFG == null) return;
        float v = value;
        switch (mFill)
        {
            case FillDirection.LeftToRight: mFG.drawRegion = new Vector4(0f, 0f, v, 1f); break;
            case FillDirection.RightToLeft: mFG.drawRegion = new Vector4(1f - v, 0f, 1f, 1f); break;
            case FillDirection.BottomToTop: mFG.drawRegion = new Vector4(0f, 0f, 1f, v); break;
            case FillDirection.TopToBottom: mFG.drawRegion = new Vector4(0f, 1f - v, 1f, 1f); break;
        }
    }
}
