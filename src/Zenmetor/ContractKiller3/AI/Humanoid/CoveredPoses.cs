/*
 * Lists the three poses a humanoid can hold while in cover.
 */
using System;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	[Serializable]
	public enum CoveredPoses
	{
		Crouch,
		StandRight,
		StandLeft
	}
}
