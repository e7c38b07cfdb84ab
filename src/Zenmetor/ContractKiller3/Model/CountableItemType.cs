/*
 * Countable inventory items such as medkits, grenades, energy rechargers and boosts; medkit is 0
 * and the default.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
	public enum CountableItemType
	{
		medkit,
		knife,
		frag_grenade,
		emp_grenade,
		one_energy_recharger,
		full_energy_recharger,
		law_rocket,
		sticky_grenade,
		boost,
		EnergyMaxHc,
		EnergyFullHc
	}
}
