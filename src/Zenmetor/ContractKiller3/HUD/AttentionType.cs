/*
 * Kinds of HUD attention marker: none, alert, boss, and ability roles.
 */
using System;

namespace Zenmetor.ContractKiller3.HUD
{
	[Serializable]
	public enum AttentionType
	{
		None,
		Alert,
		Boss,
		Healer,
		Shielder,
		Angrier,
		Angry,
		Shield
	}
}
