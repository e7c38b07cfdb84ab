/*
 * Idle stances a humanoid can be put into through ToIdle.
 */
using System;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	[Serializable]
	public enum IdlePoses
	{
		Standing,
		StandingAlt1,
		StandingAlt2,
		AlertedForward,
		AlertedBackward
	}
}
