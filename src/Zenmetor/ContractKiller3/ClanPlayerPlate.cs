/*
 * Fills one clan member row in a scrollable list. SetData stores the player, toggles the online
 * and rank markers, links dragging to the given scroll view and tints the row. The stored player
 * is then used for name taps and id lookups.
 */
namespace Zenmetor.ContractKiller3
{
	using System.Linq;
	using Zenmetor.ContractKiller3.Model;
	using zenmetor.Telbeto;
	using UnityEngine;
	
	public class ClanPlayerPlate : MonoBehaviour
	{
		public LabelLocalization Name;
		public GameObject Member;
		public GameObject Officer;
		public GameObject ClanLeader;
		public GameObject Online;
		public GameObject Offline;

		public Color OnlineColor = Color.white;
		public Color OfflineColor = Color.gray;
		public Color OnlineLeaderColor = Color.yellow;
		public Color OfflineLeaderColor = Color.red;

		private bool _online;
		private ClanMemberState.Rank _rank;
		private PlayerInfo _playerInfo;
		
		//	Properties

		public bool online
		{
			get { return _online; }
		}

		public ClanMemberState.Rank rank
		{
			get { return _rank; }
		}

		//	Methods

		public void SetData(PlayerInfo playerInfo, bool online, ClanMemberState.Rank rank, UIScrollView scrollView)
		{
			_playerInfo = playerInfo;
			
			_online = online;
			Online.SetActive(_online);
			Offline.SetActive(!_online);
			Name.nonLocalizedText = _playerInfo.nickName;

			_rank = rank;
			Member.SetActive(_rank == ClanMemberState.Rank.Member);
			Officer.SetActive(_rank == ClanMemberState.Rank.Officer);
			ClanLeader.SetActive(_rank == ClanMemberState.Rank.ClanLeader);
			
			GetComponent<UIDragScrollView>().scrollView = scrollView;

			// Leaders get their own pair of colors; for example, an offline ClanLeader uses
			// OfflineLeaderColor, red by default, rather than OfflineColor.
			Color color = _online ? OnlineColor : OfflineColor;
			if (_rank == ClanMemberState.Rank.ClanLeader)
				color = _online ? OnlineLeaderColor : OfflineLeaderColor;
			
			// Only widgets on active objects are returned, so markers switched off above keep
			// their previous color.
			GetComponentsInChildren<UIWidget>().ToList().ForEach(wid => wid.color = color);
		}

		public void OnNameTap()
		{
			if (_playerInfo != null)
				PlayerProfileDialog.Create(_playerInfo);
		}

		public string GetPlayerId()
		{
			// Returns the nickname as the id, or an empty string before SetData has run.
			return _playerInfo == null ? string.Empty : _playerInfo.nickName;
		}
		
	}
}
