// Stands in for NGUI (UIToggle): see README.md.
using System.Collections.Generic;

/// <summary>
/// A check box: a click flips its value, and each change of the value calls its onChange handlers
/// in turn.
/// </summary>
public class UIToggle : UIWidgetContainer
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [UnityEngine.SerializeField] bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value) return;
            mIsActive = value;
            EventDelegate.Execute(onChange);
        }
    }

    protected virtual void OnClick()
    {
        if (enabled) value = !value;
    }
}
