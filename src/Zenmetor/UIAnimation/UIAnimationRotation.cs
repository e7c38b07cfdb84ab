/*
 * Rotates the object by blending its local Euler angles from from to to on each update.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// UI system rotating layer from 'from' to 'to'.
    /// </summary>
    [AddComponentMenu("NGUI/Animation/Rotation")]
    public class UIAnimationRotation : UIAnimation
    {
        [CompactAttribute]
        public Vector3         from = Vector3.zero;
        [CompactAttribute]
        public Vector3         to = Vector3.zero;

        private Transform               _transform;

        /// <summary>
        /// Looks up the transform on first access and reuses it afterwards.
        /// </summary>
        public Transform        cachedTransform
        {
            get
            {
                if (_transform == null)
                {
                    _transform = transform;
                }
                return _transform;
            }
        }

        #region Setting animation

        /// <summary>
        /// Sets both end angles, then hands timing to the base Setup and casts its result back for
        /// chaining.
        /// </summary>
        public UIAnimationRotation Setup(Vector3 from, Vector3 to, float delay, float duration, Interpolators.EasingType easingType)
        {
            this.from = from;
            this.to = to;
            return Setup(delay, duration, easingType) as UIAnimationRotation;
        }
        
        #endregion

        protected override void OnUpdate(float factor)
        {
            // Angles are blended per component, not as quaternions. From (0,0,0) to (0,0,270) at
            // factor 0.5 gives (0,0,135), turning the long way round rather than through the
            // shorter 90 degrees.
            cachedTransform.localEulerAngles = from*(1 - factor) + to*factor;
        }
    }
}
