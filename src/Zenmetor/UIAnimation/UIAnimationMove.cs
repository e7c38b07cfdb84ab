using UnityEngine;

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// UI system moving layer from 'positionFrom' to 'positionTo'. 
    /// </summary>
    public abstract class UIAnimationMove : UIAnimation
    {
        protected Vector2 positionFrom;
        protected Vector2 positionTo;
        
        #region Local variables
        
        /// <summary>
        /// The transform is cached on first use, because the derived Setup methods may read it
        /// before OnPlay.
        /// </summary>
        private Transform               _transform;
        
        #endregion
        
        #region Properties
        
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
        
        /// <summary>
        /// Only x and y are interpolated; z keeps its current value. With positionFrom (0,0),
        /// positionTo (100,50) and factor 0.5, the layer goes to (50,25).
        /// </summary>
        protected override void OnUpdate(float currentFactor)
        {
            // Position is changed while used the relative coordinates, so use pixels instead.
            var position = positionFrom*(1 - currentFactor) + positionTo*currentFactor;
            cachedTransform.localPosition = new Vector3(position.x, position.y, cachedTransform.localPosition.z);
        }
        
        #endregion
    }
}
