/*
 * Component holding two flags, DoNothing and DoNotProcessAfterSpawn, with no logic.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3
{
	public class PeaceNodeProcessing : MonoBehaviour
	{
		public bool DoNothing;
		public bool DoNotProcessAfterSpawn;
	}
}
