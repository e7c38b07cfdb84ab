/*
 * Asset holding the layer mask for lens occluders, loaded from a Resources path and cast to this
 * type.
 */
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class LensEffectConfig : ScriptableObject
	{
		public LayerMask LensOccluderLayerMask;
		public static LensEffectConfig Load(string filename)
		{
			return (LensEffectConfig)Resources.Load(filename);
		}
	}
}
