/*
 * Tracks an endless-mode run: score, kill combo, current floor and per-run stats, driven by game
 * messages it subscribes to when constructed. Kills continue the combo and add score computed by
 * the endless rules, while a coroutine started in the constructor counts the combo timer down each
 * frame during active gameplay outside checkpoint areas. Every score change is broadcast and
 * checked against a score-sorted reward list. Checkpoint messages report progress to
 * Env.play.endless and advance the floor; Destroy must be called to unsubscribe and stop the
 * coroutine.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using System.Linq;

namespace Zenmetor.ContractKiller3.EndlessMode {
	public class EndlessModeController : MessageCheckPointTriggered.ISubscriber, Message.ISubscriber, MessageAvailableDirectionsChanged.ISubscriber, MessageGame.ISubscriber, MessageObjectiveResult.ISubscriber, MessagePlayerArriveToNode.ISubscriber, MessageUnitReadyToDie.ISubscriber {
		# region private members

		// stats for game ui
		private EndlessModeStats _stats;
		
		/// <summary>
		/// Kept so Destroy can stop the same coroutine instance that was started.
		/// </summary>
		private System.Collections.IEnumerator _updateCoroutine;
		/// <summary>
		/// Seconds left before the combo drops back to zero.
		/// </summary>
		private float _timeToDecrease;
		/// <summary>
		/// Seconds since the last kill; a kill inside the current tier's increase time raises the
		/// combo.
		/// </summary>
		private float _timeFromLastKill;
		private int _currentCombo;
		private long _score;
		private PlayerNode _lastNode;
		private int _floor = 1;
		/// <summary>
		/// True between the start and finish of a checkpoint move; while set, the combo timer is
		/// paused.
		/// </summary>
		private bool _isInCheckPointArea = false;
		
		// Last highscore of user. Used to define is new highscore in level done or not.
		private long _lastHighScore;
		
		// Score rewards sorted by score ascending.
		// _nextRewardIndex stores index of next _rewards item to receive
		private List<ScoreRewardRef> _rewards = new List<ScoreRewardRef>();
		private int _nextRewardIndex;
		#endregion
		
		public EndlessModeController() {
			SubscribeToEvents();
			_updateCoroutine = UpdateCoroutine();
			Env.coroutineStarter.StartCoroutine(_updateCoroutine);
			// Starting above the increase time means the first kill of the run cannot raise the
			// combo.
			_timeFromLastKill = GetIncreaseTime() + 1;
			_stats = new EndlessModeStats();

			EndlessModeRef modeRef = _modeRef;
			_rewards.AddRange(modeRef.rewards);
			// Chase-item rewards are kept only when their score is above the stored endless high
			// score.
			_rewards.AddRange(modeRef.chaseItems.rewards.FindAll(r => Env.play.rules.gameState.endlessModeHiScore < r.score));
			
			// Ascending order lets CheckRewards look only at _nextRewardIndex.
			_rewards.Sort((a, b) => a.score.CompareTo(b.score));
			
			// With a ticket the run resumes after the stored floor: the floor becomes ticket floor
			// plus one, and the top score stored for the ticket floor (0 when none) becomes the
			// starting score.
			if (PrototypeGame.Mission.ticket != null) {
				_floor = PrototypeGame.Mission.ticket.floor;
				
				long previosTopScoreForFloor;
				Env.play.rules.gameState.endlessModeHiScorePerFloor.TryGetValue(_floor, out previosTopScoreForFloor);

				_floor += 1;
				
				// Calculate next reward index based on score
				for (int i = 0; i < _rewards.Count; i++) {
					// Example: reward scores 100, 200, 300 and a previous top of 250 leave
					// _nextRewardIndex at 2, so only the 300 reward remains.
					if (_rewards[i].score <= previosTopScoreForFloor) {
						_nextRewardIndex = i + 1;
					} else {
						break;
					}
				}				
				// Resuming from a ticket seeds the score with the stored top score for that floor;
				// rewards that score already meets were skipped above.
				AddScore(previosTopScoreForFloor);
			}
		}
		
		// Score for mission
		public long Score { get { return _score; } }

		// Current kill combo
		public int Combo { get { return _currentCombo; } }

		// Current tier of endless mode
		public int Floor { get { return _floor; } }

		public int EnemyLevel { get { return Env.play.rules.GetEndlessModeRules().CalculateEndlessFloorEnemyTier(_floor); } } 

		/// <summary>
		/// Linear in levels above enemyMaxLevel, e.g. level 12, max 10 and boost 0.1 give 1.2;
		/// levels below the max give less than 1.
		/// </summary>
		public float EnemyBoostFactor { get { return (1f + (EnemyLevel - Env.play.rules.GetEndlessModeRules().consts.enemyMaxLevel) * Env.play.rules.GetEndlessModeRules().consts.enemyBoostPerLevel); } }

		public EndlessModeStats Stats { get { return _stats; } }
		
		/// <summary>
		/// Fraction of the current tier's decay time left: 1 right after a kill, 0 once it runs
		/// out.
		/// </summary>
		public float ComboTimerLeft { get { return _timeToDecrease / GetDecreaseTime(); } }

		/// <summary>
		/// Only ever raises the baseline, so IsHighScore compares against the best score seen.
		/// </summary>
		public void SetLastHighScore (long lastHighScore) {
			if (lastHighScore > _lastHighScore) {
				_lastHighScore = lastHighScore;
			}
		}
		
		// Finishing mission. Telling about Score
		public void FinishMission (MissionResult result) {
			Env.play.endless.FinishMission(_score, _floor, result, IsHighScore(_score));
		}	
		
		// Local Destroy
		public void Destroy () {
			UnsubscribeFromEvents();
			if (Env.coroutineStarter != null) {
				Env.coroutineStarter.StopCoroutine(_updateCoroutine);
			}
		}		

		public void OnGame (MessageGame.Type type) {
			switch (type) {
				case MessageGame.Type.Start:
						Env.voiceover.HandlePlacement(VoiceoverPlacementType.FloorStart, 1f);
					break;
			}
		}

		/// <summary>
		/// The player's own death is ignored. Every other kill continues the combo first, so the
		/// kill score and combo stats use the updated combo value.
		/// </summary>
		public void OnUnitReadyToDie(Unit unit, IWeapon weapon, Zenmetor.Destructible.DamageDescription damage, Hitable hitable) {
			if (unit is PlayerUnit) {
				return;
			}
			EndlessFloorScoringRef scoringRef = Env.play.rules.GetEndlessModeRules().GetScoringRefForCalculateScoreOnFloor(_floor);

			ContinueCombo();
			
			AIDestructible aiDest = hitable != null ? hitable.destructible as AIDestructible : null;
			bool isHeashot = weapon is PlayerWeapon && aiDest != null && aiDest.HeadHitable == hitable;
			// Knife kills are recorded as Knife only when the knife is also a player-owned
			// ThrowableWeapon; otherwise they count as common kills.
			bool isConsumableKill = weapon is ThrowableWeapon && (weapon as Weapon).owner is PlayerUnit;
			bool isKnifeKill = weapon is KnifeWeapon;
			int score = Env.play.rules.GetEndlessModeRules().CalculateScoreForEndlessModeKill(_floor, _currentCombo, isHeashot, isConsumableKill);
			
			// Stats record the fixed per-kind score from the scoring ref, not the computed kill
			// score.
			if (isHeashot || isConsumableKill) {
				EndlessModeStats.StatType type = EndlessModeStats.StatType.Headshot;
				int scoreValue = scoringRef.scoreForHeadshotKill;
				
				if (isConsumableKill) {
					scoreValue = scoringRef.scoreForConsumableKill;
					type = isKnifeKill ? EndlessModeStats.StatType.Knife : EndlessModeStats.StatType.Grenade;
				}
				_stats.IncreaseStat(type, scoreValue);
			}

			if (_currentCombo > 0 || _timeToDecrease > 0) {
				// The combo count tracks the longest chain: with combo 3 and a recorded count of 3
				// it rises to 4, while shorter chains leave it unchanged.
				if (_currentCombo + 1 > _stats.GetStats(EndlessModeStats.StatType.Combo).count){
					_stats.IncreaseStat(EndlessModeStats.StatType.Combo, 0);
				}
				if (_currentCombo>0){
					_stats.IncreasePointsStat(EndlessModeStats.StatType.Combo, scoringRef.GetComboBonus(_currentCombo));
				}
			}
			
			AddScore(score);

			if (isHeashot) {
				Env.voiceover.HandlePlacement(VoiceoverPlacementType.HeadshotKill, -1);
			} else if (isConsumableKill) {
				Env.voiceover.HandlePlacement(isKnifeKill? VoiceoverPlacementType.KnifeKill : VoiceoverPlacementType.GrenadeKill, -1);
			} else {
				Env.voiceover.HandlePlacement(VoiceoverPlacementType.CommonKill, -1);
			}
		}
		
		public void OnCheckPointTriggered() {
			// The non-positive test comes first so IsCheckpointFloorNow never takes a modulo by
			// zero; with it, every checkpoint reports. The floor advances either way.
			if (_modeRef.checkPointFloor <= 0 || IsCheckpointFloorNow()) {
				bool isHighScore = IsHighScore(_score);
				Env.voiceover.HandlePlacement(isHighScore ? VoiceoverPlacementType.CheckpointNewRecord : VoiceoverPlacementType.CheckpointNoNewRecord, -1);

				Env.play.endless.Checkpoint(_score, _floor, GameplayController.CurrentMissionResult.armorSufferedDamage, GameplayController.CurrentMissionResult.consumables, isHighScore);
				// Cleared after reporting so the next checkpoint carries only damage and
				// consumables since this one.
				GameplayController.CurrentMissionResult.Clear();
				
				SetLastHighScore(_score);
			}
			_floor += 1;
		}

		public bool IsCheckpointFloorNow() {
			return _floor % _modeRef.checkPointFloor == 0;
		}

		public bool IsHighScore(long score) {
			return score > _lastHighScore;
		}

		public void OnPlayerStartedMovingToCheckPoint() {
			Env.voiceover.HandlePlacement(VoiceoverPlacementType.FloorEnd, -1);
			_isInCheckPointArea = true;
		}

		public void OnPlayerFinishedMovingToCheckPoint() {
			Env.voiceover.HandlePlacement(VoiceoverPlacementType.FloorStart, -1);
			_isInCheckPointArea = false;
		}

		/// <summary>
		/// Only forward changes count. Transitional nodes are followed through their first link
		/// until a real node; a door node ahead starts the checkpoint, and a missing link or
		/// non-player node ends the search.
		/// </summary>
		public void OnAvailableDirectionsChanged(PlayerNodeLink.SideType side, PlayerNode node) {
			if (!GameplayController.PlayerController.Loaded)return;
			if (node == null || side != PlayerNodeLink.SideType.Forward)return;

			while (node.IsTransitional) {
				UnitNodeLink link = node.Links.FirstOrDefault();
				if (link == null)return;
				node = link.LinkedNode as PlayerNode;
				if (node == null)return;
			}

			if (!node.IsDoorNode) {
				return;
			}
			GameMessenger.Get<MessageCheckPointTriggered>().SendStart();
		}
		
		public void OnPlayerArriveToNode (PlayerNode node) {
			// Stepping from a door node to a non-door node during a checkpoint move sends the
			// finish message once a 2-second WaitForSecondsOperation finishes, and only if
			// gameplay is still present then.
			if (_isInCheckPointArea && _lastNode != null && _lastNode.IsDoorNode && !node.IsDoorNode) {
				WaitForSecondsOperation promise = new WaitForSecondsOperation(2, null);
				promise.finished += ()=>{
					if (GameplayController.Present) {
						GameMessenger.Get<MessageCheckPointTriggered>().SendFinish();
					}
				};
			}
			_lastNode = node;
		}
		
		public void OnObjectiveResult (ObjectiveResult result) {
			//do nothing   
		}

		#region service functions
		/// <summary>
		/// Read from the rules on every access, not cached.
		/// </summary>
		private EndlessModeRef _modeRef {
			get {
				return Env.play.rules.GetEndlessModeRules().GetModeRef();
			}
		}

		// message subscribers:
		private void SubscribeToEvents() {
			GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
			GameMessenger.Get<MessageCheckPointTriggered>().Subscribe(this);
			GameMessenger.Get<MessagePlayerArriveToNode>().Subscribe(this);
			GameMessenger.Get<MessageAvailableDirectionsChanged>().Subscribe(this);
			GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
			GameMessenger.Get<MessageGame>().Subscribe(this);
		}
		
		private void UnsubscribeFromEvents() {
			// One call drops every subscription made in SubscribeToEvents.
			GameMessenger.UnsubscribeFromAll(this);
		}
		
		// combo functions
		private int GetMaxCombo(){
			// The cap is one below maxCombo, so combo values index _modeRef.combo within its
			// maxCombo tiers.
			return _modeRef.maxCombo - 1;
		}
		
		private float GetIncreaseTime() {
			return _modeRef.combo[_currentCombo].timeToIncrease;
		}

		private float GetDecreaseTime() {
			return _modeRef.combo[_currentCombo].timeToDecrease;
		}
		
		private void ResetComboTimer() {
			SetTimeToDecrease(GetDecreaseTime());
		}
		
		private void ComboTick() {
			// With no combo and no time left there is nothing to count down.
			if (_currentCombo == 0 && _timeToDecrease <= 0) {
				return;
			}

			SetTimeToDecrease(_timeToDecrease - Time.deltaTime);

			// On expiry the combo resets and time-since-kill is set to tier 0's increase time; the
			// frame time added next puts it above that, so the next kill starts a fresh chain
			// instead of raising it.
			if (_timeToDecrease <= 0) {
				SetCombo(0);
				SetTimeToDecrease(0);
				_timeFromLastKill = GetIncreaseTime();
			}

			_timeFromLastKill += Time.deltaTime;
		}

		private void ContinueCombo() {
			// A kill raises the combo by one only below the cap and within the current tier's
			// increase time; every kill restarts the decay timer from the tier it ends in.
			if (_currentCombo < GetMaxCombo() && _timeFromLastKill < GetIncreaseTime()) {
				// increase combo value
				SetCombo(_currentCombo + 1);
			}
			
			ResetComboTimer();
			_timeFromLastKill = 0;
		}

		private void SetCombo(int value) {
			// Messages go out only on a real change.
			if (_currentCombo == value) {
				return;
			}
			
			_currentCombo = value;
			GameMessenger.Get<MessageComboUpdated>().Send(_currentCombo);			
		}
		
		private void SetTimeToDecrease(float value) {
			_timeToDecrease = value;
			// The timer fraction is sent on the same message type as the combo value.
			GameMessenger.Get<MessageComboUpdated>().Send(ComboTimerLeft);
		}
		
		private void AddScore(long value) { 
			_score+= value;
			GameMessenger.Get<MessageScoreUpdated>().Send(_score, value);
			
			CheckRewards();
		}
		
		/// <summary>
		/// Only the next reward is checked, so one score change grants at most one reward even if
		/// it passes several thresholds; the rest follow on later changes.
		/// </summary>
		private void CheckRewards() {
			if (_nextRewardIndex >= _rewards.Count) {
				return;
			}
			
			ScoreRewardRef reward = _rewards[_nextRewardIndex];
			
			if (_score < reward.score) {
				return;
			}
			
			GameMessenger.Get<RewardReceivedMessage>().Send(reward);
			_nextRewardIndex += 1;
		}

		#endregion

		private System.Collections.IEnumerator UpdateCoroutine() {
			// The first yield skips the frame the coroutine starts in.
			yield return null;
			while (true) {
				if (!GameplayController.isGameplayActive || _isInCheckPointArea) {
					yield return null;
				} else {
					ComboTick();
					yield return null;
				}
			}
		}
	}
}
