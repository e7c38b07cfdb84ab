/*
 * Empty MonoBehaviour whose Start does nothing when attached.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

	public class GameplayRoomTestController : MonoBehaviour
	{
		void Start()
		{
		}
	}
}
