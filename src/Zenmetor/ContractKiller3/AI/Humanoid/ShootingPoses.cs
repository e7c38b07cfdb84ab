/*
 * Shooting stances passed to ToShooting, split into open-space poses and cover poses with step-out
 * sides.
 */
using System;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	[Serializable]
	public enum ShootingPoses
	{
		OpenSpaceStanding,
		OpenSpaceCrouch,
		CoverCrouchInPlace,
		CoverCrouchStepOutLeft,
		CoverCrouchStepOutRight,
		CoverStandingStepOutRight,
		CoverStandingStepOutLeft
	}
}
