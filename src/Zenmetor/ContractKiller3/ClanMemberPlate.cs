/*
 * Fills one row of a clan list, for either an existing member or a join request, into level, name,
 * rank title, VP and contribution labels, and passes taps on the row to an action supplied by the
 * caller. Both Init overloads store the action, send their data to UpdateStats, and attach the
 * row's drag handler to the list's scroll view so that dragging a row scrolls the list. Join
 * requests always show the Member title and a contribution of zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class ClanMemberPlate : MonoBehaviour
	{
		public UIWidget Plate;
		public LabelLocalization LevelLabel;
		public LabelLocalization NameLabel;
		public LabelLocalization TitleLabel;
		public LabelLocalization VPLabel;
		public LabelLocalization ContributionLabel;
		public bool WithColorTitleDifferentiation = true;
		public GameObject BG;
		public bool WithBGRotation;

		private System.Action _onTapAction;

		/// <summary>
		/// Maps each rank to a localization id. When TitleLabel is set, the rank passed to
		/// UpdateStats must be a key both here and in _titlesColors.
		/// </summary>
		private Dictionary<ClanMemberState.Rank, string> _titlesLIDs = new Dictionary<ClanMemberState.Rank, string>
		{
			{ClanMemberState.Rank.Member, "LID_MEMBER"},
			{ClanMemberState.Rank.Officer, "LID_OFFICER"},
			{ClanMemberState.Rank.ClanLeader, "LID_CLAN_LEADER"},
		};

		/// <summary>
		/// NGUI color tag prefixes. UpdateStats closes each one with "[-]", which restores the
		/// previous color.
		/// </summary>
		private Dictionary<ClanMemberState.Rank, string> _titlesColors = new Dictionary<ClanMemberState.Rank, string>
		{
			{ClanMemberState.Rank.Member, "[A68AB1]"},
			{ClanMemberState.Rank.Officer, "[DDE8A7]"},
			{ClanMemberState.Rank.ClanLeader, "[5EC4FF]"},
		};

		public void Init(ClanMemberState clanMemberState, UIScrollView scrollView, System.Action onTapAction, int index)
		{
			_onTapAction = onTapAction;
			UpdateStats(clanMemberState.level, clanMemberState.player_info.nickName, clanMemberState.rank, clanMemberState.vp, clanMemberState.contribExp);
			Plate.gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;

			// With WithBGRotation on, odd rows hide their background: rows 0, 2 and 4 keep it
			// while rows 1, 3 and 5 lose it, which gives alternating stripes.
			if (WithBGRotation && index % 2 != 0 && BG != null)
			{
				BG.SetActive(false);
			}
		}

		public void Init(ClanJoinRequest joinRequest, UIScrollView scrollView, System.Action onTapAction, int index)
		{
			_onTapAction = onTapAction;
			UpdateStats(joinRequest.level, joinRequest.playerInfo.nickName, ClanMemberState.Rank.Member, joinRequest.vp, 0);
			Plate.gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;

			if (WithBGRotation && index % 2 != 0 && BG != null)
			{
				BG.SetActive(false);
			}
		}

		private void UpdateStats(int level, string nick, ClanMemberState.Rank rank, long vp, long contrib)
		{
			LevelLabel.nonLocalizedText = level.ToString();
			NameLabel.nonLocalizedText = nick;

			// The title and contribution labels are optional, so a plate prefab can leave them
			// unassigned.
			if(TitleLabel != null)
			{
				string title = Strings.GetString(_titlesLIDs[rank]);
				if(WithColorTitleDifferentiation)
				{
					title = _titlesColors[rank] + title + "[-]";
				}
				
				TitleLabel.nonLocalizedText = title;
			}
			// "n0" adds group separators and no decimals in the current culture, so 1234567
			// becomes 1,234,567 in an English culture.
			VPLabel.nonLocalizedText = vp.ToString("n0");

			if (ContributionLabel != null)
			{
				// Contribution is narrowed to int before UIUtil shortens it.
				ContributionLabel.nonLocalizedText =UIUtil.ToShortString((int)contrib);
			}
		}

		public void OnPlateTapped()
		{
			// Runs the action stored by whichever Init ran last.
			LangUtils.InvokeEvent(_onTapAction);
		}
	}
}
