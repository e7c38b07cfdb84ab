using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Fades the object's renderers while the main camera comes close to them, so the model does
	/// not hide the view; ClearEffect gives the renderers back their own colours.
	/// </summary>
	public class TransparencyController : MonoBehaviour
	{
		public float fadeStartDistance = 2f;
		public float fadeEndDistance = 0.5f;
		public float minAlpha = 0.2f;

		private readonly List<Material> _materials = new List<Material>();
		private readonly List<Color> _colors = new List<Color>();

		public void Init()
		{
			_materials.Clear();
			_colors.Clear();
			foreach (var renderer in GetComponentsInChildren<Renderer>())
			{
				foreach (var material in renderer.materials)
				{
					if (material == null || !material.HasProperty("_Color"))
						continue;
					_materials.Add(material);
					_colors.Add(material.GetColor("_Color"));
				}
			}
		}

		public void ClearEffect()
		{
			SetAlphaFactor(1f);
		}

		private void Start()
		{
			if (_materials.Count == 0)
				Init();
		}

		private void Update()
		{
			var camera = Camera.main;
			if (camera == null)
				return;
			// Full alpha beyond fadeStartDistance, minAlpha at fadeEndDistance and closer.
			float distance = Vector3.Distance(camera.transform.position, transform.position);
			float t = Mathf.InverseLerp(fadeEndDistance, fadeStartDistance, distance);
			SetAlphaFactor(Mathf.Lerp(minAlpha, 1f, t));
		}

		private void SetAlphaFactor(float factor)
		{
			for (int i = 0; i < _materials.Count; i++)
			{
				var color = _colors[i];
				color.a *= factor;
				_materials[i].SetColor("_Color", color);
			}
		}
	}
}
