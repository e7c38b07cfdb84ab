using System;
using Object=UnityEngine.Object;

#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Highlight Shader")]
    public class UIAnimationShaderHighlight : UIAnimationShader
    {
        public float                                multiplier = 1.0f;
        public float                                timeFrom = 0.0f;
        public float                                timeTo = 1.0f;
        public Vector2                              timeDelay = Vector2.one;
        public Color                                color = Color.white;

        protected override string GetShaderName()
        {
            return "CK3/UI/UI-Colored-Highlight";
        }

        protected override void OnUpdate(float factor)
        {
            float timeShift = timeFrom*(1 - factor) + timeTo*factor;

            foreach (var m in this)
            {
				m.SetFloat("_Multiplier", multiplier);
				m.SetFloat("_TimeDelayX", timeDelay.x);
				m.SetFloat("_TimeDelayY", timeDelay.y);
				m.SetFloat("_TimeShift", timeShift);
                m.SetColor("_Color", color);
            }

			base.OnUpdate(factor);
        }
    }
}
