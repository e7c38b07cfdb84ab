/*
 * Base for scale animations. Subclasses set scaleFrom and scaleTo at play time, and the update
 * blends between them linearly.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// UI system scaling layer from 'from' to 'to' while animating. 
    /// </summary>
    public abstract class UIAnimationScale : UIAnimation
    {
        protected Vector3      scaleFrom = Vector3.one;
        protected Vector3      scaleTo = Vector3.one;
        

        private Transform               _transform;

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
        
        protected override void OnUpdate(float factor)
        {
            // With from (1,1,1), to (2,2,1) and factor 0.5 the scale is (1.5,1.5,1).
            cachedTransform.localScale = scaleFrom*(1 - factor) + scaleTo*factor;
        }
    }
}
