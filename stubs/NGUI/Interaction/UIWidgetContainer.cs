// Stands in for NGUI (UIWidgetContainer): see README.md.
using UnityEngine;

/// <summary>
/// The base of the controls that hold widgets (buttons, toggles, grids, sliders...).
/// </summary>
public abstract class UIWidgetContainer : MonoBehaviour
{
}
