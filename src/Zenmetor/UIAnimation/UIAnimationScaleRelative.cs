/*
 * Scales the object by factors of the scale it has when playback starts, keeping z unchanged.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Scale (Relative)")]
    public class UIAnimationScaleRelative : UIAnimationScale
    {
        [CompactAttribute]
        public Vector2      from = Vector2.one;
        [CompactAttribute]
        public Vector2      to = Vector2.one;

        /// <summary>
        /// The uniform and single-target overloads start at factor 1, which is the current scale
        /// itself.
        /// </summary>
        public UIAnimationScaleRelative Setup(float to, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(1, to, delay, duration, easingType);
        }

        public UIAnimationScaleRelative Setup(float from, float to, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(new Vector2(from, from), new Vector2(to, to), delay, duration, easingType);
        }

        public UIAnimationScaleRelative Setup(Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
        {
            return Setup(Vector2.one, to, delay, duration, easingType);
        }

        public UIAnimationScaleRelative Setup(Vector2 from, Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
        {
            this.from = from;
            this.to = to;
            return Setup(delay, duration, easingType) as UIAnimationScaleRelative;
        }
        
        protected override void OnPlay()
        {
            var localScale = cachedTransform.localScale;
            // from and to multiply the current scale. With local scale (2,2,1), from (1,1) and to
            // (1.5,0.5) the object goes from (2,2,1) to (3,1,1). Because the base is read at each
            // play, playing again continues from the scale the last run left.
            scaleFrom = new Vector3(localScale.x*from.x, localScale.y*from.y, localScale.z);
            scaleTo = new Vector3(localScale.x*to.x, localScale.y*to.y, localScale.z);
        }
    }
}
