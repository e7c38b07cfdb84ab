using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of the map's behaviours.
	/// </summary>
	public class MonoBehaviourExt : MonoBehaviour
	{
	}
}
