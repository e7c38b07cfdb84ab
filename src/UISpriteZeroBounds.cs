/*
 * Reports all four world corners of the sprite as the parent's origin, so anything built from
 * these corners sees a zero-size area.
 */
using UnityEngine;

public class UISpriteZeroBounds : UISprite
{
    public UIRect customBounds;

    public override Vector3[] worldCorners
    {
        get
        {
            Transform t = cachedTransform;
            Vector3 point = t.parent.TransformPoint(Vector3.zero);
            return new Vector3[] { point, point, point, point };
        }
    }
}
