using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Static batching combines the meshes of a loaded room; a mesh renderer whose filter holds no
	/// mesh is left out of it, and is named in the log.
	/// </summary>
	public static class StaticBatchChecker
	{
		public static void Check(GameObject root)
		{
			foreach (MeshFilter filter in root.GetComponentsInChildren<MeshFilter>(true))
			{
				if (filter.sharedMesh == null && filter.GetComponent<MeshRenderer>() != null)
				{
					Debug.LogWarning("Static batching: " + root.name + "/" + filter.gameObject.name + " has no mesh");
				}
			}
		}
	}
}
