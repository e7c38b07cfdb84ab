/*
 * Animates an outline on the label attached to the same object. On play it saves the label's
 * effect style, colour and distance, then switches the style to outline. Each update blends the
 * outline distance between from and to and applies effectColor. On stop the three saved values are
 * put back, and with no label present every hook does nothing.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Label Outline")]
    public class UIAnimationLabelOutline : UIAnimation
    {
        [CompactAttribute]
        public Vector2 from = Vector2.zero;
        [CompactAttribute]
        public Vector2 to = Vector2.zero;
        public Color effectColor = Color.white;
        
        private UILabel                 _label;
        private UILabel.Effect          _originalEffect;
        private Color                   _originalEffectColor;
        private Vector2                 _originalEffectDistance;

        /// <summary>
        /// Sets only the target distance and colour, so from keeps its current value. Timing goes
        /// to the base Setup, whose result is cast back to this type for chaining.
        /// </summary>
        public UIAnimationLabelOutline Setup(Vector2 to, Color effectColor, float delay, float duration, Interpolators.EasingType easingType)
        {
            this.to = to;
            this.effectColor = effectColor;
            return Setup(delay, duration, easingType) as UIAnimationLabelOutline;
        }
       
        protected override void OnPlay()
        {
            _label = GetComponent<UILabel>();
            if (_label != null)
            {
				_originalEffect = _label.effectStyle;
				_originalEffectColor = _label.effectColor;
				_originalEffectDistance = _label.effectDistance;
    		    _label.effectStyle = UILabel.Effect.Outline;
            }
        }

        protected override void OnUpdate(float factor)
        {
            if (_label != null)
            {
		        // The blend is linear: with from (0,0), to (2,2) and factor 0.25 the distance is
		        // (0.5,0.5).
		        _label.effectDistance = from * (1 - factor) + to * factor;
		        _label.effectColor = effectColor;
            }
        }

        protected override void OnStop()
        {
            if (_label != null)
            {
                _label.effectStyle = _originalEffect;
		        _label.effectColor = _originalEffectColor;
                _label.effectDistance = _originalEffectDistance;
            }
        }
    }
}
