using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Keeps the materials of the renderers under this object, the ones the scene's real lights
	/// are set on. Reinit takes them again after the materials or their shaders change.
	/// </summary>
	public class RealLightSetup : MonoBehaviour
	{
		protected Material[] _materials = new Material[0];

		protected virtual void Awake()
		{
			Reinit();
		}

		public void Reinit()
		{
			_materials = GetComponentsInChildren<Renderer>(true).SelectMany(r => r.sharedMaterials).Where(m => m != null).ToArray();
		}
	}
}
