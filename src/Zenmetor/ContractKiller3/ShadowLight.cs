using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks a room's shadow-casting light; PlayerController removes it when the room is left.
	/// </summary>
	public class ShadowLight : MonoBehaviour
	{
	}
}
