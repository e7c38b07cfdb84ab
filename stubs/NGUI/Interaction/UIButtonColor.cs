// Stands in for NGUI (UIButtonColor): see README.md.
using UnityEngine;

/// <summary>
/// Colours the widget of its target by the button's state (normal, hover, pressed, disabled),
/// through a colour tween unless the change is to be instant. A state set again is left as it is.
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    /// <summary>The object whose widget is coloured: the button's own unless set.</summary>
    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;

    protected State mState = State.Normal;
    bool mInitDone;
    Color mStartingColor;
    Color mDefaultColor;

    public State state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    /// <summary>The colour of the normal state: at first the target widget's own colour.</summary>
    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
        set
        {
            Init();
            mDefaultColor = value;
            if (mState == State.Normal) UpdateColor(false);
        }
    }

    /// <summary>Goes back to the colour the target widget had at the start.</summary>
    public void ResetDefaultColor()
    {
        defaultColor = mStartingColor;
    }

    public void SetState(State state, bool instant)
    {
        Init();
        if (mState == state) return;
        mState = state;
        UpdateColor(instant);
    }

    protected virtual void Awake()
    {
        Init();
    }

    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget widget = tweenTarget.GetComponent<UIWidget>();
        mStartingColor = widget != null ? widget.color : Color.white;
        mDefaultColor = mStartingColor;
    }

    /// <summary>Shows the state: tweens the target widget to the state's colour, or sets it at once.</summary>
    protected virtual void UpdateColor(bool instant)
    {
        Color color = mDefaultColor;
        if (mState == State.Hover) color = hover;
        else if (mState == State.Pressed) color = pressed;
        else if (mState == State.Disabled) color = disabledColor;

        if (instant || duration <= 0f)
        {
            TweenColor running = tweenTarget.GetComponent<TweenColor>();
            if (running != null) running.enabled = false;
            UIWidget widget = tweenTarget.GetComponent<UIWidget>();
            if (widget != null) widget.color = color;
        }
        else
        {
            TweenColor.Begin(tweenTarget, duration, color);
        }
    }
}
