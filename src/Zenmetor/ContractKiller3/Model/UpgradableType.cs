/*
 * Upgradable categories as lowercase members numbered 0 to 3; the default value is ai.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum UpgradableType
{
	ai,
	drone,
	sentry_gun,
	explosives
}
}
