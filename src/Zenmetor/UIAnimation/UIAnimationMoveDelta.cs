/*
 * Moves the object by a fixed offset from wherever it stands when playback starts.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Move (Delta)")]
    public class UIAnimationMoveDelta : UIAnimationMove
    {
        [CompactAttribute]
        public Vector2 delta;
        
        public UIAnimationMoveDelta Setup(float dx, float dy, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(new Vector2(dx, dy), delay, duration, easingType);
        }
        
        public UIAnimationMoveDelta Setup(Vector2 delta, float delay, float duration, Interpolators.EasingType easingType)
        {
            this.delta = delta;
            return Setup(delay, duration, easingType) as UIAnimationMoveDelta;
        }
        
        protected override void OnPlay()
        {
            // The start is read at play time, not at Setup, so each play moves by delta again from
            // the current spot. For example, from (10,0) with delta (5,5) the object ends at
            // (15,5).
            positionFrom = cachedTransform.localPosition;
            positionTo = positionFrom + delta;
        }
    }
}
