/*
 * Interpolates a named float on the UITexture's dynamic material from 'from' to 'to'. Updates that
 * come before the draw call or its material exist are skipped.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{

	[AddComponentMenu("NGUI/Animation/UITexture Float In Shader")]
	[RequireComponent(typeof(UITexture))]
	public class UIAnimationUITextureShaderFloat : UIAnimation
	{
		public	string		parameter;
		public	float		from;
		public	float		to;

		UITexture	_texture;

		protected override void OnPlay ()
		{
			_texture = GetComponent<UITexture>();
		}

		protected override void OnUpdate (float factor)
		{
			if(_texture.drawCall != null &&  _texture.drawCall.dynamicMaterial != null)
			{		
				float value = from * (1f - factor) + to * factor;
				_texture.drawCall.dynamicMaterial.SetFloat (parameter, value);
			}
		}
	}
}
