/*
 * Result codes for an upgrade lock check; Unlocked is 0 and the default, and the other five each
 * name a blocking condition.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum UpgradeLockStatus
{
	Unlocked,
	IncorrectUpgradeId,
	BadUpgradeTier,
	EvolutionOfPrevTierRequired,
	UpgradeRequirementsNotMet,
	CantBeBought
}
}
