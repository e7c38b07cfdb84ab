// Stands in for NGUI (UIButton): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button: when clicked (the OnClick message, as UICamera sends it) and enabled, it calls its
/// onClick handlers. Disabling it turns off its collider and shows the disabled state; in the
/// normal state its target sprite shows normalSprite.
/// </summary>
public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] string mNormalSprite;

    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            if (mState == State.Normal) ShowNormalSprite();
        }
    }

    /// <summary>Whether clicks reach the button: the component enabled and its collider, if any, on.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        UISprite sprite = tweenTarget.GetComponent<UISprite>();
        if (sprite != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = sprite.spriteName;
    }

    protected virtual void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }

    protected override void UpdateColor(bool instant)
    {
        base.UpdateColor(instant);
        if (mState == State.Normal) ShowNormalSprite();
    }

    void ShowNormalSprite()
    {
        if (string.IsNullOrEmpty(mNormalSprite) || tweenTarget == null) return;
        UISprite sprite = tweenTarget.GetComponent<UISprite>();
        if (sprite != null) sprite.spriteName = mNormalSprite;
    }
}
