/*
 * Special abilities, such as healing or shielding friends, or disabling drones.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
	public enum AbilityType
	{
		FriendsHealer,
		AngryFriends,
		FriendsShielder,
		MassiveRocketeer,
		DroneDisabler,
		ImmortalWithFriends
	}
}
