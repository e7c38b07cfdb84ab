using System.Collections.Generic;
using UnityEngine;

#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// That's abstract class is used in other animation 'shader' classes.
    /// </summary>
    
    public abstract class UIAnimationShader : UIAnimation
    {
        private Shader                                     _cachedShader;
        public bool				                           animateChildren;
        public bool				                           revertMaterialAtTheEnd = true;

        private List<IOverridableMaterial>                 _changedObjects;

        protected abstract string GetShaderName();

        protected Shader shader
        {
            get
            {
                if (_cachedShader == null)
                {
                    _cachedShader = Shader.Find(GetShaderName());
                }
                return _cachedShader;
            }
        }

        public IEnumerator<Material> GetEnumerator()
        {
            if (_changedObjects != null)
            {
                foreach (var o in _changedObjects)
                {
                    if (o != null)
                    {
                        if (o.overrideMaterial != null)
                        {
                            yield return o.overrideMaterial;
                        }
                        if (o.dynamicMaterial != null)
                        {
                            yield return o.dynamicMaterial;
                        }
                    }
                }
            }
        }

        protected override void OnPlay()
        {
            if (shader != null)
            {
                var objects = animateChildren ? GetComponentsInChildren(typeof(IOverridableMaterial), false) 
                    : GetComponents(typeof(IOverridableMaterial));

                _changedObjects = new List<IOverridableMaterial>(objects.Length);
                foreach (var o in objects)
                {
                    var oom = o as IOverridableMaterial;
                    oom.overrideMaterial = oom.material != null ? new Material(oom.material) : new Material(shader);
                    oom.overrideMaterial.shader = shader;
                    _changedObjects.Add(oom);
                }
            }
        }

        protected override void OnStop()
        {
            if (revertMaterialAtTheEnd && _changedObjects != null)
            {
                foreach (var o in _changedObjects)
                {
                    o.overrideMaterial = null;
                }
            }

            _changedObjects = null;
        }

        protected override void OnUpdate(float factor)
        {
            
        }
    }
}
