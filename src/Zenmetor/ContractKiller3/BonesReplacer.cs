using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Moves skinned meshes from one model onto another model's skeleton, matching bones by name.
	/// </summary>
	public static class BonesReplacer
	{
		/// <summary>
		/// Every transform under the root, by name; where names repeat the first one found stays.
		/// </summary>
		public static Dictionary<string, Transform> GetBonesMap(GameObject root)
		{
			var map = new Dictionary<string, Transform>();
			foreach (var bone in root.GetComponentsInChildren<Transform>(true))
			{
				if (!map.ContainsKey(bone.name))
					map.Add(bone.name, bone);
			}
			return map;
		}

		/// <summary>
		/// Each skinned mesh of the source is bound to the bones of the same names in the map and
		/// put under the target; a bone the map lacks stays as it was.
		/// </summary>
		public static void ReplaceBones(GameObject source, GameObject target, Dictionary<string, Transform> bonesMap)
		{
			foreach (var renderer in source.GetComponentsInChildren<SkinnedMeshRenderer>(true))
			{
				var bones = renderer.bones;
				var newBones = new Transform[bones.Length];
				for (int i = 0; i < bones.Length; i++)
					newBones[i] = MapBone(bones[i], bonesMap);
				renderer.bones = newBones;
				renderer.rootBone = MapBone(renderer.rootBone, bonesMap);
				renderer.transform.parent = target.transform;
			}
		}

		private static Transform MapBone(Transform bone, Dictionary<string, Transform> bonesMap)
		{
			Transform mapped;
			if (bone != null && bonesMap.TryGetValue(bone.name, out mapped))
				return mapped;
			return bone;
		}
	}
}
