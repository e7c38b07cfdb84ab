/*
 * Drives a dissolve effect on the materials of all renderers under this object, including inactive
 * ones. Each update sets the threshold, interpolated from dissolveFrom to dissolveTo, together
 * with a fixed border width and border color.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    public class UIAnimationWeaponModelDissolve : UIAnimation
    {
        public float dissolveFrom = 0;
        public float dissolveTo = 1;
        public Color dissolveBorderColor;
        public float dissolveBorder = 0.01f;

        private HashSet<Material> _materials = new HashSet<Material>();

        protected override void OnPlay()
        {
            // Clearing first means a replay collects the current renderers instead of keeping
            // materials from an earlier play.
            _materials.Clear();
            var renderers = GetComponentsInChildren<Renderer>(true);
            for (int i = 0, count = renderers.Length; i < count; ++i)
                _materials.UnionWith(renderers[i].materials);
        }

        protected override void OnUpdate(float factor)
        {
            var from = dissolveFrom;
            var to = dissolveTo;
            float value = from * (1f - factor) + to * factor;
        
            foreach (var material in _materials)
            {
                material.SetFloat("DissolveThreshold", value);
                material.SetFloat("DissolveBorder", dissolveBorder);
                material.SetColor("DissolveBorderColor", dissolveBorderColor);
            }
        }
    }
}
