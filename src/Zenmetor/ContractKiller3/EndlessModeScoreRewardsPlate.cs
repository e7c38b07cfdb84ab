/*
 * Fills one score-reward row: a formatted score label, up to three reward slots through
 * EventRewards, an optional button that opens the remaining possible drops, and a chase block with
 * a checkbox. Init rolls a drop for the group and compares it with the list of possible drops. If
 * the counts match and are under four, the rolled items are shown directly. Otherwise
 * ProcessPossibleDrop pulls out up to two items that are certain within their subgroup and leaves
 * the rest for the drop dialog. Active widgets are tinted by chase state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
[RequireComponent(typeof(UIWidget))]
public class EndlessModeScoreRewardsPlate : UIElement
{
	public EventRewards rewards;
	public GameObject platePrefab;

	public LabelLocalization score;
	public GameObject chaseBlock;
	public GameObject checkBox;
	public Color chaseColor;
	public Color commonColor;
	public UIWidget[] colorizedItems;
	public GameObject dropButton;

	private List<DropRef> _possibleDrop = new List<DropRef>();
	private bool _chase;
	private long _score;

	public bool GetChase()
	{
		return _chase;
	}

	public long GetScore()
	{
		return _score;
	}

	public void Init(string dropGroup, long score, bool chase, bool chased)
	{
		_chase = chase;
		_score = score;

		this.score.nonLocalizedText = Strings.GetStringFormat("LID_ENDLESS_MODE_SCORE_DIGIT", UIUtil.ToShortString(score));
		List<StoreItemRef> items = Env.play.rules.GenerateDrop(dropGroup);
		_possibleDrop = Env.play.GetPossibleDrop(dropGroup).ToList();

		// Equal counts under four mean every possible drop fits in the slots, for example 3 rolled
		// and 3 possible, so no drop button is needed.
		if (items.Count == _possibleDrop.Count && items.Count < 4) {
			dropButton.SetActive(false);
			this.rewards.Init(items, false, platePrefab);
		} else {
			List<StoreItemRef> rewardsItems = ProcessPossibleDrop();
			if (rewardsItems.Count > 0) {
				bool needDropButton = _possibleDrop.Count > 0;
				dropButton.SetActive(needDropButton);
				if (needDropButton) {
					// The null takes a slot in EventRewards, which creates no plate for it and
					// moves its drop button transform to the rightmost slot. For example, two
					// certain items plus null use the three-item layout with plates on the left
					// and in the centre.
					rewardsItems.Add(null);
				}
				this.rewards.Init(rewardsItems, false, platePrefab);
			} else {
				// With no certain items, all three layouts are hidden and only the drop button is
				// shown.
				this.rewards.OneItem.SetActive(false);
				this.rewards.TwoItems.SetActive(false);
				this.rewards.ThreeItems.SetActive(false);
				dropButton.SetActive(true);
			}
		}

		chaseBlock.SetActive(_chase);
		// The checkbox starts hidden, and SetChecked shows it only on chase rows.
		checkBox.SetActive(false);
		if (chased) {
			SetChecked();
		}

		Color c = chase ? chaseColor : commonColor;
		foreach (UIWidget w in colorizedItems) {
			if (w.gameObject.activeSelf) {
				w.color = c;
			}
		}
	}

	/// <summary>
	/// This dictionary is static, so one set of subgroup lists is shared by every plate and reused
	/// on each call. The lists are emptied first, and keys left from earlier groups keep empty
	/// lists, in which Find matches nothing.
	/// </summary>
	static Dictionary<string, List<DropRef>> _subgroups = new Dictionary<string, List<DropRef>>();

	private List<StoreItemRef> ProcessPossibleDrop()
	{
		foreach (List<DropRef> l in _subgroups.Values) {
			l.Clear();
		}
		foreach (DropRef dr in _possibleDrop) {
			List<DropRef> l;
			_subgroups.TryGetValue(dr.dropSubGroup, out l);
			if (l == null) {
				l = new List<DropRef>();
				_subgroups[dr.dropSubGroup] = l;
			}
			l.Add(dr);
		}
		List<StoreItemRef> rewardsItems = new List<StoreItemRef>();
		foreach (KeyValuePair<string, List<DropRef>> e in _subgroups) {
			List<DropRef> l = e.Value;
			float weightSum = l.Sum((DropRef dr) => dr.weight);
			// Picks an entry that carries the subgroup's whole weight, within 0.001. For example,
			// weights 3 and 0 sum to 3, so the weight-3 entry is picked; weights 2 and 1 pick
			// nothing.
			DropRef foundItem = e.Value.Find((DropRef dr) => Math.Abs(dr.weight - weightSum) < 0.001f);
			if (foundItem != null) {
				rewardsItems.Add(foundItem.storeItem);
				// Taking it out of _possibleDrop leaves only the uncertain rest for the drop
				// button check and for the dialog.
				_possibleDrop.Remove(foundItem);
				// Two items plus the optional null slot fill at most the three-item layout.
				if (rewardsItems.Count >= 2) {
					break;
				}
			}
		}
		return rewardsItems;
	}

	public void SetChecked()
	{
		if (_chase) {
			checkBox.SetActive(true);
		}
	}

	public void OnViewDrop()
	{
		// The dialog opens only if something is left after the certain items were removed.
		if (_possibleDrop.Count > 0) {
			DropDialog.Create(_possibleDrop, Strings.GetString("LID_POSSIBLE_DROP"), null);
		}
	}
}
}
