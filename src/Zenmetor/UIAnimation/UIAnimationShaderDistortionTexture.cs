using System;
using Object=UnityEngine.Object;

#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Distortion Shader")]
    public class UIAnimationShaderDistortionTexture : UIAnimationShader
    {
        public Texture                              distortionTexture;
		public AnimationCurve						distortionFactorXCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		public AnimationCurve						distortionFactorYCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		public AnimationCurve						textureShiftCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		public float                                textureRotation = 0.0f;
		public float								textureShiftFactor = 0.0f;
		[CompactAttribute]
		public Vector2								textureMoveDirection = Vector2.zero;
		[CompactAttribute]
		public Vector2								textureProjection = Vector2.one;
		[CompactAttribute]
		public Vector2								distortionFactor = Vector2.one;

		private Vector4								_distortion = Vector4.zero;

        protected override string GetShaderName()
        {
            return "CK3/UI/UI-Colored-DistortionTexture";
        }

        protected override void OnPlay()
        {
            base.OnPlay();
            foreach (var m in this)
            {
                m.SetTexture("_DistortionTex", distortionTexture);
                m.EnableKeyword("DISTORTION_ON");
            }
        }

        protected override void OnUpdate(float factor)
        {
			_distortion.x = (factor > 0.0f) ? distortionFactorXCurve.Evaluate(factor) * distortionFactor.x : 0.0f;
			_distortion.y = (factor > 0.0f) ? distortionFactorYCurve.Evaluate(factor) * distortionFactor.y : 0.0f;
			
			Vector2 shift = textureMoveDirection.normalized*textureShiftCurve.Evaluate(factor)*textureShiftFactor;

			foreach (var m in this)
            {
		        m.SetVector("_DistortionFactor", _distortion);
		        m.SetVector("_TextureShift", shift);
		        m.SetVector("_TextureProjection", textureProjection);
		        m.SetFloat("_TextureRotation", textureRotation);
            }
            
			base.OnUpdate(factor);
        }

        protected override void OnStop()
        {
            foreach (var m in this)
            {
                m.EnableKeyword("DISTORTION_OFF");
            }

            base.OnStop();
        }
    }
}
