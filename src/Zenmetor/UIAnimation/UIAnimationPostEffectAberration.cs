/*
 * Drives the chromatic aberration amount from a curve. The base class finds the current settings
 * for this effect type, and each update evaluates aberration at the factor and writes the result
 * there. When no such settings exist, the update does nothing.
 */
using System;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Zenmetor.UIAnimation
{
    public class UIAnimationPostEffectAberration : UIAnimationPostEffect
    {
        public AnimationCurve aberration;

        protected override Type GetEffectType()
        {
            return typeof(ChromaticAberrationPostEffect);
        }

        private ChromaticAberrationPostEffectSettings setting
        {
            get
            {
                return GetSetting<ChromaticAberrationPostEffectSettings>();
            }
        }

        protected override void OnUpdate(float factor)
        {
            ChromaticAberrationPostEffectSettings s = setting;
            if (s == null)
            {
                return;
            }
            s.aberration = aberration.Evaluate(factor);
        } 
    }
}
