/*
 * Shows the player's progress toward a PVP or bracket event's point milestones as a slider with
 * one tick line per reward, plus a scrolling grid of reward plates. Init must run first: it stores
 * the grid, scroll view and event type, loads the event's rewards with a positive score in
 * ascending order, replaces the old tick lines and sets the slider from the player's AP. Each time
 * the page is enabled after that, OnEnable rebuilds the plates from the same sorted list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3
{
	public class MilestonesPage : MonoBehaviour 
	{
		public LabelLocalization PointsLabel;
		public UISlider Slider;
		public Transform LinesParent;

		public string ScoreLinePrefab;
		public GameObject RewardsPlatePrefab;
		public LabelLocalization statusLabel;

		/// <summary>
		/// Rewards with a score above zero, sorted by ascending score in Init. Null until Init
		/// runs, which makes OnEnable do nothing.
		/// </summary>
		private List<PVPEventRewardRef> _rewards;
		/// <summary>
		/// Tick lines made by InitSlider, one per reward. They are destroyed at the start of the
		/// next Init.
		/// </summary>
		private List<GameObject> _plates;
		private UIScrollView _scrollView;
		private UIGrid _uiGrid;
		private EventType _eventType;
		
		/// <summary>
		/// Only lays out the grid and scroll view that Init supplied, so Init must have run before
		/// the first frame.
		/// </summary>
		private void Start()
		{
			_uiGrid.Reposition();
			_scrollView.ResetPosition();
		}

		void OnEnable()
		{
			if (_rewards == null)
				return;
			
			long pointsEarned = 0;
			switch (_eventType) 
			{
			case EventType.PVPEvent:
				pointsEarned = Env.play.rules.gameState.AP;
				break;
			case EventType.PVPBracketEvent:
				pointsEarned = Env.play.rules.gameState.AP;
				break;
			}
			
			// Plates from an earlier enable are removed, so unlocked states always match the
			// current points.
			_uiGrid.transform.DestroyChildren();
			
			// Plates are created from the highest score down to the lowest, so after Sort the grid
			// lists the top reward first; the last index is the top score and is the one flagged
			// grand.
			for (int i = _rewards.Count - 1; i >= 0; i--)
			{
				var reward = _rewards[i];
				bool grand = i == _rewards.Count - 1;
				CreateRewardsPlate(reward, grand, pointsEarned);
			}
			
			_uiGrid.Reposition();
			_scrollView.ResetPosition();
		}
		
		public void Init(string id, UIScrollView scrollView, UIGrid uiGrid, EventType evtType)
		{
			_eventType = evtType;
			_scrollView = scrollView;
			_uiGrid = uiGrid;
			statusLabel.gameObject.SetActive(false);
			PointsLabel.gameObject.SetActive(true);
			Slider.gameObject.SetActive(true);
			
			switch (_eventType) 
			{
			case EventType.PVPBracketEvent:
				string bracket_id = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId;
				// A zero-score reward is dropped, so no tick line or plate ever sits at zero
				// points.
				_rewards = Env.play.rules.GetRewardsForEvent(id, bracket_id).FindAll(delegate(PVPEventRewardRef r) { return r.score > 0; });
				break;
			case EventType.PVPEvent:
				_rewards = Env.play.rules.GetRewardsForEvent(id).FindAll(delegate(PVPEventRewardRef r) { return r.score > 0; });
				break;
			}
			
			_rewards.Sort(delegate(PVPEventRewardRef x, PVPEventRewardRef y) { return x.score.CompareTo(y.score); });

			if (_plates != null)
			{
				// Destroy score lines
				while (_plates.Count > 0)
				{
					var line = _plates[0].gameObject;
					// The old lines go before InitSlider adds fresh ones, so the count stays one
					// per reward.
					DestroyImmediate(line);
					_plates.RemoveAt(0);
				}
			}
			else
			{
				_plates = new List<GameObject>();
			}

			InitSlider();
		}

		private void InitSlider()
		{
			int pointsEarned = 0;
			
			switch (_eventType) 
			{
			case EventType.PVPEvent:
				pointsEarned = Env.play.rules.gameState.AP;
				PointsLabel.nonLocalizedText = Strings.GetStringFormat("LID_AP_EARNED_DIGIT", pointsEarned);
				break;
			case EventType.PVPBracketEvent:
				pointsEarned = Env.play.rules.gameState.AP;
				PointsLabel.nonLocalizedText = Strings.GetStringFormat("LID_AP_EARNED_DIGIT", pointsEarned);
				break;
			}

			// With ascending scores, lower is the highest reward reached and upper is the nearest
			// reward above the points.
			var lower = _rewards.FindLast(g => g.score <= pointsEarned);
			var upper = _rewards.Find(g => g.score > pointsEarned);
			// Example: rewards at 100 (progress 0.25) and 300 (progress 0.5) with 200 AP give
			// InverseLerp 0.5 and value 0.375. With 50 AP, lower is null, so the range runs from 0
			// to 0.25 and gives 0.125. At or past the top score, upper is null and the slider
			// stays full.
			var value = 1.0f;
			
			if (upper != null)
			{
				var low = 0.0f;
				long lowScore = 0;
				if (lower != null)
				{
					lowScore = lower.score;
					low = lower.progress;
				}

				var high = upper.progress;
				long highScore = upper.score;
				value = Mathf.Lerp(low, high, Mathf.InverseLerp(lowScore, highScore, pointsEarned));
			}
			
			Slider.value = value;

			foreach (var grewardsRef in _rewards)
			{
				_plates.Add(CreateScoreLineAt(grewardsRef.progress));
			}
		}

		private GameObject CreateScoreLineAt(float progress)
		{
			var line = Utils.LoadAndInstantiate(ScoreLinePrefab);
			var lineTransform = line.transform;
			lineTransform.parent = LinesParent;
			var position = Vector3.zero;
			// Places the line relative to the slider's centre. With a 400-wide foreground,
			// progress 0.25 gives x -100 and progress 0.5 gives 0.
			position.x = Mathf.RoundToInt(Slider.foregroundWidget.width * (progress - 0.5f));
			lineTransform.localPosition = position;
			lineTransform.localScale = Vector3.one;
			return line;
		}

		void CreateRewardsPlate(PVPEventRewardRef reward, bool grand, long pEarned)
		{
			long eventScore = reward.score;
			// A plate unlocks when the points reach its score exactly, e.g. 300 AP unlocks the 300
			// reward.
			bool unLocked = pEarned >= eventScore;

			var newPlate = Utils.Instantiate(RewardsPlatePrefab);
			Utils.PlaceUnderAndApplyLayer(newPlate, _uiGrid.transform);
			var plate = newPlate.GetComponent<PVPEventScoreRewardsPlate>();
			plate.Init(reward.store_items, unLocked, grand, eventScore, _scrollView, _eventType);
		}
	}
}
