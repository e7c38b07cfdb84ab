// Stands in for NGUI (UIDrawCall): see README.md.
using UnityEngine;

/// <summary>
/// The batch that draws a panel's widgets. Nothing is drawn here, so no draw call is ever made;
/// the type carries the kinds of clipping and the material a draw call would use.
/// </summary>
public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None,
        TextureMask,
        SoftClip,
        ConstrainButDontClip,
    }

    public Material dynamicMaterial;
}
