// Stands in for NGUI (UIToggle): see README.md.
using System.Collections.Generic;

/// <summary>
/// A check box: a click flips its value, and each change of the value calls its onChange handlers
/// with UIToggle.current set to it.
/// </summary>
public class UIToggle : UIWidgetContainer
{
    /// <summary>The toggle whose handlers are being called.</summary>
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [UnityEngine.SerializeField] bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value) return;
            mIsActive = value;
            UIToggle previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }

    protected virtual void OnClick()
    {
        if (enabled) value = !value;
    }
}
