/*
 * Collects achievement events during play and, on Flush, turns them into stored progress and
 * platform reports. Process buffers an event unless it is filtered out. Flush merges the buffer,
 * stores each merged event in the PlayerPrefs-backed model, reports progress for every reference
 * of that type and then clears the buffer. StartUp must run first, since it creates the model and
 * the social sender and starts authentication; after sign-in, every achievement's progress is
 * re-reported.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Services
{
	public class Achievements : Service
	{
		private class AchievementEvent
		{
			public AchievementType _type;
			public string _data;

			public AchievementEvent(AchievementType type, string data)
			{
				_type = type;
				_data = data;
			}
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Achievements.Achievements");
			}
		}

		private IAchievementsModel _model;
		private IAchievementsSender _sender;
		/// <summary>
		/// Events are buffered here by Process until Flush runs; nothing reaches the model before
		/// that.
		/// </summary>
		private List<AchievementEvent> _storedEvents = new List<AchievementEvent>();

		public IAchievementsSender sender
		{
			get
			{
				return _sender;
			}
		}

		public void Process(AchievementType type)
		{
			Process(type, null);
		}

		public void Process(AchievementType type, string data)
		{
			StoreEvent(type, data);
		}

		public void Flush()
		{
			MergeFlushAndClearEvents();
		}

		public void Reset()
		{
			ResetAll();
		}

		public void ShowAchievements()
		{
			ShowAchievementsWindow();
		}

		public override void StartUp()
		{
			base.StartUp();
			_model = new AchievementsModel_PlayerPrefs();
			_sender = new AchievementsSender_Social();
			Authenticate();
		}

		public override void ShutDown()
		{
			base.ShutDown();
		}

		public override void Update()
		{
			base.Update();
		}

		private bool IsAuthenticated
		{
			get
			{
				return _sender.IsAuthenticated;
			}
		}

		private void Authenticate(Action onSuccess = null, Action onFail = null)
		{
			// The success path always re-sends all stored progress before running the caller's own
			// callback, so reports dropped while unauthenticated are caught up.
			_sender.Authenticate(delegate
			{
				ProcessAllAchievements();
				if (onSuccess != null)
				{
					onSuccess();
				}
			}, onFail);
		}

		private void StoreEvent(AchievementType type, string data)
		{
			if (!NeedToSkipAchievement(type, data))
			{
				_storedEvents.Add(new AchievementEvent(type, data));
			}
		}

		private void MergeFlushAndClearEvents()
		{
			IEnumerable<AchievementEvent> enumerable = MergeStoredEvents();
			FlushEvents(enumerable);
			ClearStoredEvents();
		}

		private IEnumerable<AchievementEvent> MergeStoredEvents()
		{
			List<AchievementEvent> list = new List<AchievementEvent>();
			foreach (AchievementEvent storedEvent in _storedEvents)
			{
				AchievementProp achievementPropByType = AchievementRef.GetAchievementPropByType(storedEvent._type);
				// Countable types collapse into one event whose data is their count. For example,
				// three buffered events of one countable type become a single event with data "3",
				// placed where the first one occurred, and their own data is dropped.
				if (achievementPropByType == AchievementProp.Countable)
				{
					if (list.Find((AchievementEvent v) => v._type == storedEvent._type) == null)
					{
						int count = _storedEvents.FindAll((AchievementEvent v) => v._type == storedEvent._type).Count;
						list.Add(new AchievementEvent(storedEvent._type, count.ToString()));
					}
				}
				else
				{
					// Other types pass through one by one, duplicates included, so the model
					// receives each data value.
					list.Add(storedEvent);
				}
			}
			return list;
		}

		private void ClearStoredEvents()
		{
			_storedEvents.Clear();
		}

		private void FlushEvents(IEnumerable<AchievementEvent> achievementEvents)
		{
			foreach (AchievementEvent achievementEvent in achievementEvents)
			{
				ProcessAchievementType(achievementEvent._type, achievementEvent._data);
			}
		}

		private void ResetAll()
		{
			_model.Reset();
			_sender.Reset();
		}

		private bool NeedToSkipAchievement(AchievementType type, string data)
		{
			bool result = false;
			switch (type)
			{
			// Only KillBoss events are filtered: one is skipped when no achievement reference of
			// that type has a parameter equal to its data, and a null data value matches only a
			// null parameter. Events of every other type are kept.
			case AchievementType.KillBoss:
			{
				List<AchievementRef> all = Env.play.reference.GetAll<AchievementRef>();
				List<AchievementRef> list = all.FindAll((AchievementRef achievement) => achievement.type == type);
				{
					result = list.Find((AchievementRef achievement) => achievement.parameter == data) == null;
					break;
				}
			}
			}
			return result;
		}

		private void ProcessAllAchievements()
		{
			List<AchievementRef> all = Env.play.reference.GetAll<AchievementRef>();
			foreach (AchievementRef item in all)
			{
				SendAchievementProgress(item);
			}
		}

		private void ProcessAchievementType(AchievementType type, string data)
		{
			// Stored first, so the progress read by SendAchievementProgress already includes this
			// event.
			_model.Store(type, data);
			List<AchievementRef> all = Env.play.reference.GetAll<AchievementRef>();
			List<AchievementRef> list = all.FindAll((AchievementRef achievement) => achievement.type == type);
			foreach (AchievementRef item in list)
			{
				SendAchievementProgress(item);
			}
		}

		private void SendAchievementProgress(AchievementRef achievementRef)
		{
			AchievementProgress progress = _model.GetProgress(achievementRef.type);
			if (progress != null)
			{
				// Types with no stored progress are not reported at all; the percentage is capped
				// at 100 but has no lower bound.
				float percentage = Mathf.Min(progress.GetPercentage(achievementRef.parameter), 100f);
				SendAchievementProgress(achievementRef, percentage);
			}
		}

		private void SendAchievementProgress(AchievementRef achievementRef, float percentage)
		{
			_sender.ReportProgress(achievementRef, percentage);
			// Each report goes both to the sender, which the social sender drops when not
			// authenticated, and to the Android game services wrapper.
			ASocial_Wrapper.Instance.AndroidGameServices.UpdateAchievementProgress(achievementRef.lid, percentage);
		}

		public void UpdateAllAchievements()
		{
			ProcessAllAchievements();
		}

		private void ShowAchievementsWindow()
		{
			// When not signed in, authentication is attempted first: the window opens on success,
			// and the hint dialog is shown on failure.
			if (IsAuthenticated)
			{
				_sender.Show();
				return;
			}
			Authenticate(delegate
			{
				_sender.Show();
			}, ShowErrorDialog);
		}

		private void ShowErrorDialog()
		{
			StoryDialog.Create("LID_GC_HINT_TITLE", "LID_GC_HINT_TEXT");
		}
	}
}
