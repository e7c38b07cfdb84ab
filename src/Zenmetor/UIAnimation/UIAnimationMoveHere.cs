/*
 * Slides the object into the position it holds at play time, starting from an offset away.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Move (Here)")]
    public class UIAnimationMoveHere : UIAnimationMove
    {
        [CompactAttribute]
        public Vector2 delta;
        
        public UIAnimationMoveHere Setup(float dx, float dy, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(new Vector2(dx, dy), delay, duration, easingType);
        }
        
        public UIAnimationMoveHere Setup(Vector2 delta, float delay, float duration, Interpolators.EasingType easingType)
        {
            this.delta = delta;
            return Setup(delay, duration, easingType) as UIAnimationMoveHere;
        }
        
        protected override void OnPlay()
        {
            // The current position is the end point and the start is that plus delta. At (10,0)
            // with delta (0,-50) the object starts at (10,-50) and ends back at (10,0).
            positionTo = cachedTransform.localPosition;
            positionFrom = positionTo + delta;
        }
    }
}
