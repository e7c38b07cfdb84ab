// Stands in for NGUI (UIAnchor): see README.md.
using UnityEngine;

/// <summary>
/// The older anchor: keeps an object at a side of a container, moved by a pixel offset. Here it
/// keeps the settings; the widgets' own anchors do the placing.
/// </summary>
public class UIAnchor : MonoBehaviour
{
    public Vector2 pixelOffset = Vector2.zero;
}
