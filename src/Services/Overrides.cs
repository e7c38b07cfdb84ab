/*
 * Tracks when the next scheduled reference patch starts or ends, and calls a callback once that
 * moment passes. Init parses the patching schedule, stores the callback and computes the nearest
 * change time. Outside gameplay, Update compares server time with that target, fires the callback
 * and recomputes. When no patch timing has a range near now, _waitingForOverrideChange stays false
 * and Update stops checking.
 */
using System;
using System.IO;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	public class Overrides : Service
	{
		#region Fields

		DateTime _nearestOverrideChangeTime;
		
		bool _waitingForOverrideChange = false;
		
		Action _onOverrideChanged;

		#endregion

		#region Fields & Constants

        /// <summary>Inaccuracy of the timing of overrides patching</summary>
		public readonly TimeSpan Delta = new TimeSpan(0, 0, 1);

		#endregion

		#region Interface

		public void Init(Stream referenceOverride, Action onOverrideChanged)
		{
			// The schedule must be parsed before FindNearestOverrideChangeTime reads it.
			Env.play.reference.ParsePatchingSchedule(referenceOverride);

			_onOverrideChanged = onOverrideChanged;

			FindNearestOverrideChangeTime();
		}

		public void FindNearestOverrideChangeTime()
		{
			_waitingForOverrideChange = false;

			_nearestOverrideChangeTime = DateTime.MaxValue;

			var utcNow = Env.serverTime.UtcNow;
			foreach (var patch in Env.play.reference.patchingSchedule.patches)
			{
				foreach (var timeStamp in patch.timings)
				{
					var range = timeStamp.GetCloseRange(utcNow);
					if (range == null)
					{
						continue;
					}

					var time = range.start;
					// A range that has already started counts by its end. With now 12:00, start
					// 11:00 and end 13:00, the candidate is 13:00, and after adding Delta the
					// trigger is 13:00:01.
					if (time < utcNow)
					{
						time = range.end;
					}
					
					if (time < _nearestOverrideChangeTime)
					{
						_nearestOverrideChangeTime = time;
					}

					if (!_waitingForOverrideChange)
					{
						_waitingForOverrideChange = true;
					}
				}
			}

			if (_waitingForOverrideChange)
			{
				_nearestOverrideChangeTime += Delta;
			}
		}

		#endregion

		#region Update

		public override void Update()
		{
			// During gameplay even base.Update is skipped, so a change that falls due then fires
			// on the first update after gameplay ends.
			if (GameplayController.isGameplayActive == true)
			{
				return;
			}

			var isTimeToOverrideChange = false;

			base.Update();

			if (!_waitingForOverrideChange)
			{
				return;
			}

			var utcNow = Env.serverTime.UtcNow;
			isTimeToOverrideChange = utcNow >= _nearestOverrideChangeTime;
			if (isTimeToOverrideChange)
			{
				LangUtils.InvokeEvent(_onOverrideChanged);
				// Recomputing after the callback picks the next target, or stops the checks when
				// none is found.
				FindNearestOverrideChangeTime();
			}
		}

		#endregion
	}
}
