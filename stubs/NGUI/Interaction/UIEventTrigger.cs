// Stands in for NGUI (UIEventTrigger): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls its handlers when the object is clicked (the OnClick message, as UICamera sends it).
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}
