using UnityEngine;

namespace Zenmetor.Actor
{
	/// <summary>
	/// Each team's bodies lie on the physics layer named after it, so a weapon aims at the other
	/// team by that layer's mask.
	/// </summary>
	public class TeamManager
	{
		static TeamManager _instance;

		public static TeamManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new TeamManager();
				return _instance;
			}
		}

		public static Team GetOppositeTeam(Team team)
		{
			switch (team)
			{
				case Team.Player:
					return Team.Enemy;
				case Team.Enemy:
					return Team.Player;
				default:
					return Team.Unknown;
			}
		}

		/// <summary>
		/// Unknown has no layer and gives an empty mask.
		/// </summary>
		public int GetTeamMask(Team team)
		{
			if (team == Team.Unknown)
				return 0;
			int layer = LayerMask.NameToLayer(team.ToString());
			return layer < 0 ? 0 : 1 << layer;
		}
	}
}
