using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A glow drawn by the object's renderer: its material takes innerColor (its alpha fades the
	/// glow) every frame.
	/// </summary>
	public class DynamicVolumetricGlow : MonoBehaviour
	{
		public Color innerColor = Color.white;

		private void Update()
		{
			var glowRenderer = GetComponent<Renderer>();
			if (glowRenderer != null && glowRenderer.material != null)
				glowRenderer.material.SetColor("_Color", innerColor);
		}
	}
}
