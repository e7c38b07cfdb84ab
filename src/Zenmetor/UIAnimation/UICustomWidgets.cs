/*
 * Label, sprite and texture widget subclasses that accept an optional override material. While one
 * is set, the material getter returns it instead of the base material, and the texture version
 * also reports its shader. Changing the override removes the widget from its panel, stores the
 * material and creates the panel again, so the widget is rebuilt against the new material; the
 * sprite and texture versions also mark themselves changed in between. dynamicMaterial returns the
 * draw call's material when one exists, otherwise the effective material.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    public class UILabelCustom : UILabel, IOverridableMaterial
    {
        Material _overrideMaterial;

        public override Material material
        {
            get
            {
                return _overrideMaterial != null ? _overrideMaterial : base.material;
            }
        }

        public Material overrideMaterial
        {
            get
            {
                return _overrideMaterial;
            }

            set
            {
                // Assigning the current material again does nothing; assigning null brings back
                // the base material.
                if (_overrideMaterial != value)
                {
                    RemoveFromPanel();
                    _overrideMaterial = value;
                    CreatePanel();
                }
            }
        }

        public Material dynamicMaterial
        {
            get
            {
                // Before a draw call exists, the effective material (override or base) is returned
                // instead.
                return drawCall ? drawCall.dynamicMaterial : material;
            }
        }
    }

    public class UISpriteCustom : UISprite, IOverridableMaterial
    {
        Material _overrideMaterial;

        public override Material material
        {
            get
            {
                return _overrideMaterial != null ? _overrideMaterial : base.material;
            }
        }

        public Material overrideMaterial
        {
            get
            {
                return _overrideMaterial;
            }

            set
            {
                if (_overrideMaterial != value)
                {
                    RemoveFromPanel();
                    _overrideMaterial = value;
                    MarkAsChanged();
                    CreatePanel();
                }
            }
        }

        public Material dynamicMaterial
        {
            get
            {
                return drawCall ? drawCall.dynamicMaterial : material;
            }
        }
    }

    public class UITextureCustom : UITexture, IOverridableMaterial
    {
        Material _overrideMaterial;

        public override Material material
        {
            get
            {
                return _overrideMaterial != null ? _overrideMaterial : base.material;
            }
        }

        /// <summary>
        /// Reporting the override's shader keeps the widget consistent with the material it is
        /// drawn with.
        /// </summary>
        public override Shader shader
        {
            get
            {
                return _overrideMaterial != null ? _overrideMaterial.shader : base.shader;
            }
        }

        public Material overrideMaterial
        {
            get
            {
                return _overrideMaterial;
            }

            set
            {
                if (_overrideMaterial != value)
                {
                    RemoveFromPanel();
                    _overrideMaterial = value;
                    MarkAsChanged();
                    CreatePanel();
                }
            }
        }

        public Material dynamicMaterial
        {
            get
            {
                return drawCall ? drawCall.dynamicMaterial : material;
            }
        }
    }
}
