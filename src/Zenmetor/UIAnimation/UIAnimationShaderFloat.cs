using System;
using System.Collections.Generic;
using Object=UnityEngine.Object;

#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Float In Shader")]
    public class UIAnimationShaderFloat : UIAnimation
    {
		public string parameter;
		public float from;
		public float to;

		private List<Material> _materials = new List<Material>();

        protected override void OnPlay()
        {
            var renderers = GetComponents<Renderer>();
            _materials = new List<Material>(renderers.Length);
            foreach (var r in renderers)
            {
                _materials.AddRange(r.materials);
            }
        }

        protected override void OnUpdate(float factor)
        {
			float value = from*(1 - factor) + to*factor;

			foreach (var m in _materials)
			{
				m.SetFloat(parameter, value);
			}
        }
    }
}
