/*
 * Gaits used when a humanoid relocates: walking or running.
 */
using System;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	[Serializable]
	public enum MotionPoses
	{
		Walk,
		Run
	}
}
