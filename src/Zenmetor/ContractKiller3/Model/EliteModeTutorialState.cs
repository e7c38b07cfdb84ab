/*
 * Elite mode tutorial states with values rising in declaration order, from NotStarted at 0 to
 * Completed at 7.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
	public enum EliteModeTutorialState
	{
		NotStarted,
		Started,
		RequiredMissionsCompleted,
		IntroMissionCompleted,
		IntroductionShown,
		WeaponEvolutionComplete,
		FirstRealMissionCompleted,
		Completed
	}
}
