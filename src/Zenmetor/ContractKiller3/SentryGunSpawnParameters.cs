/*
 * Inspector settings on a sentry gun's spawn node: how the gun is mounted and which behaviour it
 * follows.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(EnemySpawnNode))]
	public class SentryGunSpawnParameters : MonoBehaviour
	{
		public enum BehaviourType
		{
			TargetPlayer = 0,
			Timed = 1,
		}

		public enum MountType
		{
			Floor = 0,
			Wall = 1,
			Ceiling = 2,
		}

		public MountType mountType;
		public BehaviourType behaviourType;
	}
}
