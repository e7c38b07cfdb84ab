/*
 * Why an invasion cannot start, or CanStart when it can.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
	public enum CanStartInvasionStatus
	{
		NoActiveInvasionBot,
		NotEnoughEnergy,
		NotEnoughCurrency,
		NoFreeInvasions,
		CanStart
	}
}
