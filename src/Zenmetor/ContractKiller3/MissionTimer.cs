using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mission's countdown. It tells the seconds left each time the whole second changes and,
	/// when the time runs out, tells -1 and fails the objective by time. It runs on game time
	/// (so a paused game holds it), or on real time for PvP duels and invasions; a real-time
	/// countdown also counts the time the application spent paused.
	/// </summary>
	public class MissionTimer : MonoBehaviour
	{
		private float _timeLeft;
		private bool _realTime;
		private bool _paused;
		private bool _active = true;
		private bool _expired;
		private bool _skipNextFrame;
		private int _lastSentSeconds = int.MinValue;

		public void StartCountdown(int seconds, bool realTime = false)
		{
			_timeLeft = seconds;
			_realTime = realTime;
			_paused = false;
			_expired = false;
			SendRemaining();
		}

		public void Pause()
		{
			_paused = true;
		}

		public bool IsPaused()
		{
			return _paused;
		}

		public int TimeLeft()
		{
			return Mathf.CeilToInt(_timeLeft);
		}

		/// <summary>
		/// Adds the seconds (less when negative); the time left never goes below zero here.
		/// </summary>
		public void UpdateTimeBy(int seconds)
		{
			_timeLeft = Mathf.Max(0f, _timeLeft + seconds);
			SendRemaining();
			PlayTimerUpdated();
		}

		public void PlayTimerUpdated()
		{
			GameMessenger.Get<MessageMissionTimeUpdated>().Send();
		}

		public void Activate()
		{
			_active = true;
		}

		public void Deactivate()
		{
			_active = false;
		}

		/// <summary>
		/// The application went to the background: a game-time countdown leaves out the frame that
		/// comes back with the whole pause in it.
		/// </summary>
		public void OnPauseStarted()
		{
			if (!_realTime)
				_skipNextFrame = true;
		}

		private void Update()
		{
			if (!_active || _paused || _expired)
				return;
			if (_skipNextFrame)
			{
				_skipNextFrame = false;
				return;
			}

			_timeLeft -= _realTime ? RealTime.deltaTime : Time.deltaTime;
			if (_timeLeft > 0f)
			{
				SendRemaining();
				return;
			}

			_timeLeft = 0f;
			_expired = true;
			_lastSentSeconds = -1;
			GameMessenger.Get<MessageMissionTimeRemaining>().Send(-1);
			var objective = GameplayController.ObjectiveController != null ? GameplayController.ObjectiveController.Objective : null;
			if (objective != null)
				objective.Fail(ObjectiveResult.TimerExpired, ObjectiveFinalSequenceType.FailByTime);
		}

		private void SendRemaining()
		{
			int seconds = TimeLeft();
			if (seconds == _lastSentSeconds)
				return;
			_lastSentSeconds = seconds;
			GameMessenger.Get<MessageMissionTimeRemaining>().Send(seconds);
		}
	}
}
