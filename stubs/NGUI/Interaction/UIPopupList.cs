// Stands in for NGUI (UIPopupList): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop-down list of strings: each change of the chosen one calls its onChange handlers with
/// the new value in place. The list is never shown here, as nothing is drawn.
/// </summary>
public class UIPopupList : UIWidgetContainer
{
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            EventDelegate.Execute(onChange);
        }
    }

    /// <summary>Closes the shown list: it is never shown.</summary>
    public void Close() { }
}
