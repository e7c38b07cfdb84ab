/*
 * Support drone rarity tiers common, uncommon and rare, numbered 0 to 2.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum SupportDroneRarity
{
	common,
	uncommon,
	rare
}
}
