using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	/// <summary>
	/// The rank layers a hex cell can show, one prefab a rank; at most one is shown at a time.
	/// </summary>
	[Serializable]
	public class RankLayers
	{
		public string memberLayerPrefab;
		public string officerLayerPrefab;
		public string leaderLayerPrefab;

		public RankLayerView currentLayer { get; private set; }

		private ClanMemberState.Rank _currentRank;

		/// <summary>
		/// The layer of the rank is created under the parent, in place of another rank's layer;
		/// the same rank keeps its layer. A rank with no prefab shows none.
		/// </summary>
		public void Show(ClanMemberState.Rank rank, Transform parent)
		{
			if (currentLayer != null && _currentRank == rank)
				return;
			Hide();
			string prefab = GetPrefab(rank);
			if (string.IsNullOrEmpty(prefab))
				return;
			currentLayer = UIElement.CreateNGUI<RankLayerView>(prefab, parent);
			_currentRank = rank;
		}

		public void Hide()
		{
			if (currentLayer == null)
				return;
			currentLayer.Remove();
			currentLayer = null;
		}

		private string GetPrefab(ClanMemberState.Rank rank)
		{
			switch (rank)
			{
				case ClanMemberState.Rank.Officer:
					return officerLayerPrefab;
				case ClanMemberState.Rank.ClanLeader:
					return leaderLayerPrefab;
				default:
					return memberLayerPrefab;
			}
		}
	}
}
