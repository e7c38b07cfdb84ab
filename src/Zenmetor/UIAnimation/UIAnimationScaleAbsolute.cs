/*
 * Scales the object between two fixed x/y scales while keeping its z scale. The Setup overloads
 * fill from and to, and the play hook turns them into the base's 3D scales.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Scale (Absolute)")]
    public class UIAnimationScaleAbsolute : UIAnimationScale
    {
        [CompactAttribute]
        public Vector2      from = Vector2.one;
        [CompactAttribute]
        public Vector2      to = Vector2.one;

        /// <summary>
        /// A single value means a uniform scale that starts at 1. For example, Setup(2, ...) scales
        /// from (1,1) to (2,2).
        /// </summary>
        public UIAnimationScaleAbsolute Setup(float to, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(1, to, delay, duration, easingType);
        }

        public UIAnimationScaleAbsolute Setup(float from, float to, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(new Vector2(from, from), new Vector2(to, to), delay, duration, easingType);
        }

        public UIAnimationScaleAbsolute Setup(Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(Vector2.one, to, delay, duration, easingType);
        }

        public UIAnimationScaleAbsolute Setup(Vector2 from, Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
        {
            this.from = from;
            this.to = to;
            return Setup(delay, duration, easingType) as UIAnimationScaleAbsolute;
        }
        
        protected override void OnPlay()
        {
            var localScale = cachedTransform.localScale;
            // z comes from the scale at play time, so the depth scale stays as it was throughout.
            scaleFrom = new Vector3(from.x, from.y, localScale.z);
            scaleTo = new Vector3(to.x, to.y, localScale.z);
        }
    }
}
