/*
 * Lists endless-mode score rewards as plates in an NGUI grid. Plain rewards and chase rewards are
 * merged into one list, sorted from highest score down. Init stores both sequences and calls
 * Refresh, and Start launches the Fill coroutine. Refresh does nothing before a fill has started.
 * It rebuilds the grid when the number of plates no longer matches the merged list; otherwise it
 * only ticks chase plates whose score the stored hi-score now reaches. Fill creates five plates
 * per frame with the grid hidden, then lays out the grid, resets the scroll and hides the loading
 * indicator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
public class EndlessModeRewardsPage : MonoBehaviour
{
	private const string REWARDS_PREFAB = "GUI/Menu/Prefabs/EndlessModeScoreRewardsPlate";
	public UIGrid uiGrid;
	public UIScrollView scroll;
	public GameObject loadingIndicator;

	private Transform _uiGridTr;

	private IEnumerable<ScoreRewardRef> _rewards;
	private IEnumerable<ScoreRewardRef> _chaseRewards;

	private List<EndlessModeReward> _commonRewards;
	private Coroutine _fillRoutine;

	#region Class EndlessModeReward
	/// <summary>
	/// One row of the merged list. The chase flag marks entries from the chase sequence, and chased
	/// records whether the hi-score already met the entry's score when the list was built.
	/// </summary>
	private class EndlessModeReward
	{
		public ScoreRewardRef rewardRef;
		public bool chase;
		public bool chased;
	}
	#endregion

	private void Awake()
	{
		_uiGridTr = uiGrid.transform;
	}

	private void Start()
	{
		_fillRoutine = StartCoroutine(Fill());
	}

	/// <summary>
	/// This can run before Start. In that case Refresh finds neither a list nor a coroutine and
	/// leaves the first fill to Start.
	/// </summary>
	public void Init(IEnumerable<ScoreRewardRef> rewards, IEnumerable<ScoreRewardRef> chaseRewards)
	{
		_rewards = rewards;
		_chaseRewards = chaseRewards;
		Refresh();
	}

	private void CreateRewardsPlate(EndlessModeReward reward)
	{
		EndlessModeScoreRewardsPlate plate = UIElement.CreateNGUI<EndlessModeScoreRewardsPlate>
			(REWARDS_PREFAB, _uiGridTr);
		plate.Init(reward.rewardRef.drop_group, reward.rewardRef.score, reward.chase, reward.chased);
	}

	private void Refresh()
	{
		if (_commonRewards != null || _fillRoutine != null) {
			// The counts differ while a fill is still creating plates, or when the list was left
			// null. For example, 12 rewards with 5 plates so far means the running fill is stopped
			// and the grid is rebuilt from the current sequences.
			if (_commonRewards == null || _commonRewards.Count != _uiGridTr.childCount) {
				if (_fillRoutine != null) {
					StopCoroutine(_fillRoutine);
				}
				_uiGridTr.DestroyChildren();
				_commonRewards = null;
				_fillRoutine = StartCoroutine(Fill());
			} else {
				// The counts match, so the plates already reflect the list, and only the chase
				// ticks need updating for a higher hi-score.
				foreach (Transform rewardTr in _uiGridTr) {
					EndlessModeScoreRewardsPlate plate = rewardTr.GetComponent<EndlessModeScoreRewardsPlate>();
					if (plate != null && plate.GetChase() && Env.play.rules.gameState.endlessModeHiScore >= plate.GetScore()) {
						plate.SetChecked();
					}
				}
			}
		}
	}

	private IEnumerator Fill()
	{
		// With no data the coroutine ends at once and _commonRewards stays null, so a later
		// Refresh rebuilds the grid.
		if (_rewards == null && _chaseRewards == null) {
			loadingIndicator.SetActive(false);
			yield break;
		}

		_commonRewards = new List<EndlessModeReward>();
		if (_rewards != null) {
			foreach (ScoreRewardRef r in _rewards) {
				_commonRewards.Add(new EndlessModeReward() { rewardRef = r });
			}
		}
		if (_chaseRewards != null) {
			foreach (ScoreRewardRef chR in _chaseRewards) {
				_commonRewards.Add(new EndlessModeReward() {
					rewardRef = chR,
					chase = true,
					chased = Env.play.rules.gameState.endlessModeHiScore >= chR.score
				});
			}
		}

		if (_commonRewards.Count > 1) {
			// Sorts descending by score; for example 500, 2000, 1000 becomes 2000, 1000, 500.
			_commonRewards.Sort((EndlessModeReward first, EndlessModeReward second) => second.rewardRef.score.CompareTo(first.rewardRef.score));
		}
		yield return null;

		// The grid stays inactive while plates are added and is activated again before Reposition
		// lays them out.
		uiGrid.gameObject.SetActive(false);
		int i = 0;
		foreach (EndlessModeReward reward in _commonRewards) {
			CreateRewardsPlate(reward);

			i++;
			// Yields one frame after every fifth plate, so 12 plates yield twice while creating.
			if(i % 5 == 0) {
				yield return null;
			}
		}
		uiGrid.gameObject.SetActive(true);
		uiGrid.Reposition();
		scroll.ResetPosition();

		loadingIndicator.SetActive(false);
	}
}
}
