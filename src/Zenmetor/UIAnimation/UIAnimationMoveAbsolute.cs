/*
 * Moves the object between two fixed local positions. The Setup overloads store from and to, and
 * the play hook copies them into the shared base positions that the base update blends.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Move (Absolute)")]
    public class UIAnimationMoveAbsolute : UIAnimationMove
    {
        [CompactAttribute]
        public Vector2 from;
        [CompactAttribute]
        public Vector2 to;
        
        private Vector3 _initialPosition;
        
        public UIAnimationMoveAbsolute Setup(Transform target, float delay, float duration, Interpolators.EasingType easingType)
        {
            // Converts the target's world position into the parent's space so it is comparable
            // with localPosition; this needs a parent transform. The current local position
            // becomes the start, and its z is dropped by the Vector2 conversion.
            return Setup(cachedTransform.localPosition, cachedTransform.parent.InverseTransformPoint(target.position),
                    delay, duration, easingType);
        }
        
        public UIAnimationMoveAbsolute Setup(Vector2 from, Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
        {
            this.from = from;
            this.to = to;
            return Setup(delay, duration, easingType) as UIAnimationMoveAbsolute;
        }
        
        public UIAnimationMoveAbsolute Setup(Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(cachedTransform.localPosition, to, delay, duration, easingType);
        }
        
        protected override void OnPlay()
        {
            positionFrom = from;
            positionTo = to;
        }
    }
}
