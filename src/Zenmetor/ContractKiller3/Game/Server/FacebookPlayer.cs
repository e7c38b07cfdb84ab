/*
 * Facebook identity of a player: its id and display name.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class FacebookPlayer
	{
		public string fbId;
		public string fbName;
	}
}
