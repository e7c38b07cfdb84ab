/*
 * Fills one row in a list of clans to join with the clan's name, description and member count.
 * Init links the row to the scroll view for dragging and anchoring and stores the tap callback
 * that OnPlateTapped invokes.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class JoinClanPlate : MonoBehaviour
	{
		public LabelLocalization LevelLabel;

		public LabelLocalization NameLabel;

		public LabelLocalization MembersLabel;

		public LabelLocalization MessageLabel;

		public GameObject BG;

		public bool WithBGRotation;

		private Action _onPlateTapAction;

		public void Init(ClanState clanState, UIScrollView scrollView, Action onTapAction, int index)
		{
			_onPlateTapAction = onTapAction;
			UpdateStats(clanState.name, clanState.desc, clanState.members_count);
			// Drags on the plate scroll the list, and the left and right anchors stretch the
			// widget to the scroll view's width once ResetAnchors applies them.
			base.gameObject.GetComponentInChildren<UIDragScrollView>().scrollView = scrollView;
			UIWidget widget = base.gameObject.GetComponentInChildren<UIWidget>();
			Transform scrollViewTransform = scrollView.transform;
			widget.leftAnchor.target = scrollViewTransform;
			widget.rightAnchor.target = scrollViewTransform;
			widget.ResetAnchors();
			// With rotation enabled, odd-indexed plates hide BG, so backgrounds alternate row by
			// row.
			if (WithBGRotation && index % 2 != 0 && BG != null)
			{
				BG.SetActive(false);
			}
		}

		private void UpdateStats(string clanName, string descr, int membersCount)
		{
			int clanMembersCountMax = Env.play.rules.consts.ClanMembersCountMax;
			NameLabel.nonLocalizedText = clanName;
			MessageLabel.nonLocalizedText = descr;
			if (LevelLabel != null)
			{
				// The integer Range excludes its upper bound, giving 1 to 100.
				LevelLabel.nonLocalizedText = UnityEngine.Random.Range(1, 101).ToString();
			}
			if (MembersLabel != null)
			{
				// Shows the count against the configured maximum, for example "12/30".
				MembersLabel.nonLocalizedText = $"{membersCount}/{clanMembersCountMax}";
			}
		}

		public void OnPlateTapped()
		{
			LangUtils.InvokeEvent(_onPlateTapAction);
		}
	}
}
