/*
 * Shows the clan chat content, and allows refreshing, only while the player is in a clan;
 * otherwise a placeholder is shown.
 */
namespace Zenmetor.ContractKiller3
{
	using Zenmetor.ContractKiller3.Model;
	using UnityEngine;

	public class ClanChatChannelView : ChatChannelView
	{
		public GameObject Content;
		
		public GameObject Placeholder;

		private bool _playerInClan;

		//	Actions

		
		[ContextMenu("Force reposition")]
		void ForceReposition()
		{
			RepositionPlates(null);
		}

		//	Methods

		protected override bool CanBeRefreshed()
		{
			return _playerInClan;
		}

		public void UpdatePlayerInClanStatus(bool playerInClan)
		{
			// The field starts false, so a first call with false leaves Content and Placeholder as
			// they were set in the scene.
			if (playerInClan == _playerInClan)
				return;
			
			_playerInClan = playerInClan;
			
			Content.SetActive(_playerInClan);
			Placeholder.SetActive(!_playerInClan);
			
			if (_playerInClan && gameObject.activeSelf)
				Show();
		}
	}
}
