// Stands in for NGUI (UIEventTrigger): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls its handlers when the object is clicked (the OnClick message, as UICamera sends it).
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
    /// <summary>The trigger whose handlers are being called.</summary>
    public static UIEventTrigger current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        UIEventTrigger previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = previous;
        }
    }
}
