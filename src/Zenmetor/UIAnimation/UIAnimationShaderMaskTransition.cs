using System;
using Object=UnityEngine.Object;

#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Mask Transition Shader")]
    public class UIAnimationShaderMaskTransition : UIAnimationShader
    {
        public Texture                              maskTexture;
	
        public float                                factor1From = 0.0f;
        public float                                factor1To;	
        public float                                factor2;
		[CompactAttribute]
		public Vector2								textureProjection = Vector2.one;

        protected override string GetShaderName()
        {
            return "CK3/UI/UI-MaskTransition";
        }

        protected override void OnPlay()
        {
            base.OnPlay();
            foreach (var m in this)
            {
                m.SetTexture("_MaskTex", maskTexture);
            }
        }

        protected override void OnUpdate(float factor)
        {
			float factor1 = Mathf.Lerp(factor1From, factor1To, factor);

			foreach (var m in this)
            {
                m.SetFloat("_Factor1", factor1);
                m.SetFloat("_Factor2", factor2);
                m.SetVector("_TextureProjection", textureProjection);
            }

			base.OnUpdate(factor);
        }
    }
}
