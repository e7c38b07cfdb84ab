/*
 * Animates bloom settings from curves, working on the effect configuration that the base class
 * finds. Each of the four parameters has its own flag, so an update overwrites only flagged
 * values. The rest keep whatever the configuration holds.
 */
using System;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Zenmetor.UIAnimation
{
    public class UIAnimationPostEffectBloom : UIAnimationPostEffect
    {
        /// <summary>
        /// A curve whose flag is off is never evaluated, so it may be left empty.
        /// </summary>
        public bool         animateBlackThreshold;
        public AnimationCurve blackThreshold;
        public bool         animateBlurSpread;
        public AnimationCurve blurSpread;
        public bool         animateIntensity;
        public AnimationCurve intensity;
        public bool         animateSaturationW;
        public AnimationCurve saturationW;

        protected override Type GetEffectType()
        {
            return typeof(BloomPostEffect);
        }
        
        private BloomPostEffectSettings setting
        {
            get
            {
                return GetSetting<BloomPostEffectSettings>();
            }
        }

        protected override void OnUpdate(float factor)
        {
            BloomPostEffectSettings s = setting;
            if (s == null)
            {
                return;
            }
            if (animateBlackThreshold)
            {
                s.blackThreshold = blackThreshold.Evaluate(factor);
            }
            if (animateBlurSpread)
            {
                s.blurSpread = blurSpread.Evaluate(factor);
            }
            if (animateIntensity)
            {
                s.intensity = intensity.Evaluate(factor);
            }
            if (animateSaturationW)
            {
                // Only the w component of saturation is driven; x, y and z stay unchanged.
                s.saturation.w = saturationW.Evaluate(factor);
            }
        }
    }
}
