using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of the gameplay scene's test controllers (the sync PvP one derives from it); it adds
	/// nothing of its own.
	/// </summary>
	public class GameplayTestController : MonoBehaviour
	{
	}
}
