using System;
using Object=UnityEngine.Object;

#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Selflum Shader")]
    public class UIAnimationShaderSelflum : UIAnimationShader
    {
        public float                                multiplierFrom;
        public float                                multiplierTo;

        protected override string GetShaderName()
        {
            return "CK3/UI/UI-Colored-Selflum";
        }
        
        public UIAnimationShaderSelflum Setup(float from, float to, float delay, float duration, Interpolators.EasingType easingType)
        {
            multiplierFrom = from;
            multiplierTo = to;

            return Setup(delay, duration, easingType) as UIAnimationShaderSelflum;
        }

        protected override void OnUpdate(float factor)
        {
            float multiplier = multiplierFrom*(1 - factor) + multiplierTo*factor;

            foreach (var m in this)
            {
                m.SetFloat("_Multiplier", multiplier);
            }

			base.OnUpdate(factor);
        }
    }
}
