using System;
using Object=UnityEngine.Object;

#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Distortion Shader (Label)")]
    public class UIAnimationShaderDistortionTextureLabel : UIAnimationShaderDistortionTexture
    {
        protected override string GetShaderName()
        {
            return "CK3/UI/UI-Colored-Text-DistortionTexture";
        }
    }
}
