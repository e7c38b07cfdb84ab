// Stands in for NGUI (UIButtonScale): see README.md.
using UnityEngine;

/// <summary>
/// Scales a button while it is pressed. No press reaches it here (there is no touch input), so it
/// is only switched on and off.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
}
