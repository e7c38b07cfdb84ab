using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Keeps the materials of a model that the scene's real lights shade. Init takes the materials
	/// of the renderers under the object when none were handed in; Reinit takes them again after
	/// the renderers got new materials (a weapon's evolved shader).
	/// </summary>
	public class RealLightSetup : MonoBehaviour
	{
		public List<Material> RealLightsMaterials = new List<Material>();

		public virtual void Init()
		{
			if (RealLightsMaterials.Count == 0)
				CollectMaterials();
		}

		public void Reinit()
		{
			RealLightsMaterials.Clear();
			CollectMaterials();
		}

		private void CollectMaterials()
		{
			foreach (var objectRenderer in GetComponentsInChildren<Renderer>(true))
			{
				foreach (var material in objectRenderer.sharedMaterials)
				{
					if (material != null && !RealLightsMaterials.Contains(material))
						RealLightsMaterials.Add(material);
				}
			}
		}
	}
}
