using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	/// <summary>
	/// The icon of a clan member's rank: of its three icons, the one for the rank shows.
	/// </summary>
	public class RankIcon : MonoBehaviour
	{
		public GameObject memberIcon;
		public GameObject officerIcon;
		public GameObject leaderIcon;

		public void Init(ClanMemberState.Rank rank)
		{
			SetActive(memberIcon, rank == ClanMemberState.Rank.Member);
			SetActive(officerIcon, rank == ClanMemberState.Rank.Officer);
			SetActive(leaderIcon, rank == ClanMemberState.Rank.ClanLeader);
		}

		private static void SetActive(GameObject icon, bool active)
		{
			if (icon != null)
				icon.SetActive(active);
		}
	}
}
