using UnityEngine;
using System;
namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// This is a 100% runtime object. Nothing to do with monobehaviour.
	/// The point is to help maintain a sane code base WITHOUT using coroutines. Who wants to debug them???
	/// So there's a gameobject somewhere that is constantly calling a "Tick" on this. THAT is its whole mission.
	/// When it expires, it calls a function to say "i'm done" and optionally passes data it's holding onto. At that point, it's
	/// up to the caller to turn it off and/or re-use it.
	/// </summary>
	class CktvUtil
	{
		/// <summary>
		/// A pausable countdown driven by outside Tick calls and measured in real time, so it
		/// ignores Time.timeScale.
		/// </summary>
		internal class EggTimer
		{
			public bool isRunning { get; private set; }
			public Action onComplete { get; private set; }
			public float timeLeft { get; private set; }
			public float period { get; private set; }
			public float startTime { get; private set; }

			private static readonly Action _noop = () => { };

			public EggTimer()
			{
				TurnOff();
			}

			/// <summary>
			/// Raises the remaining time to at least newTime and grows period by the same amount.
			/// If 2s are left and newTime is 5, period rises by 3. It never shortens the timer.
			/// </summary>
			public void AddTimeLeftUpTo(float newTime)
			{
				if (timeLeft < newTime)
				{
					var inc = newTime - timeLeft;
					period += inc;
					timeLeft = newTime;
				}
			}

			/// <summary>
			/// Resets to an idle state with a no-op callback, so onComplete is never null and can
			/// always be invoked.
			/// </summary>
			public void TurnOff()
			{
				var cs = 0f;
				timeLeft = cs;
				period = cs;
				onComplete = _noop;
				isRunning = false;
			}

			public void Setup(float sec, Action onCompleteCallback = null)
			{
				var cs = sec;
				timeLeft = cs;
				period = cs;
				onComplete = onCompleteCallback ?? _noop;

				startTime = Time.realtimeSinceStartup;
				isRunning = true;
			}

			/// <summary>
			/// Each tick takes away the real time passed since the last tick or unpause, then moves
			/// startTime forward. This keeps paused time from being counted.
			/// </summary>
			public void Tick()
			{
				if (isRunning)
				{
					var remaining = timeLeft;

					var now = Time.realtimeSinceStartup;
					var dt = now - startTime;
					startTime = now;
					remaining -= dt;
					// timeLeft is clamped at zero, but the check below uses the unclamped value so
					// an overshoot still completes.
					timeLeft = Mathf.Max(0f, remaining);
					if (remaining <= 0)
					{
						// Stopping before the callback lets the callback call Setup again and keep
						// the new run.
						isRunning = false;
						//keep this as the last thing in this clause, since it's going to call into someone else's
						//code which may use THIS again. If that's the case, recursion may start happening!
						onComplete();
					}
				}
			}

			public void UnPause()
			{
				// Resumes only a paused timer that still has time left. Resetting startTime keeps
				// the paused span out of the next Tick.
				if (!isRunning && timeLeft > 0)
				{
					startTime = Time.realtimeSinceStartup;
					isRunning = true;
				}
			}

			public void Pause()
			{
				if(isRunning)
				{
					isRunning = false;
				}
			}

			/// <summary>
			/// Always resets, then fires the callback only if it was running. A paused timer is just
			/// turned off without firing.
			/// </summary>
			public void CompleteNow()
			{
				var wasRunning = isRunning;
				var callback = onComplete;
				TurnOff();
				if (wasRunning)
				{
					callback();
				}
			}
		}
	}
}
