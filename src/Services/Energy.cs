/*
 * Tracks the countdown to the next energy restore outside gameplay. About once per second, while
 * play state is loaded, no tutorial is running, energy is below max and server time is valid, it
 * computes the seconds until LastEnergyWaistOrRestore plus the configured restore span. It
 * broadcasts that value whenever it changes, and sends an energy-changed message once the restore
 * moment has passed. StartUp must run first, because it reads the restore span.
 */
using System;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Services
{
	public class Energy : Service
	{
		public class Logger : LoggerSingleton<Energy.Logger>
		{
			public Logger()
			{
				LoggerSingleton<Energy.Logger>.SetLoggerName("GlobalLogger.Energy");
			}
		}

		private TimeSpan _restoreTimeSpan;

		/// <summary>
		/// Holds the last broadcast value. It stops changing while updates are skipped, for example
		/// when energy is full.
		/// </summary>
		private int _secondsLeftBeforeRestoring;

		private DoRarely _doRarely = new DoRarely();

		private DateTime energyRestoreTime
		{
			get
			{
				return Env.play.rules.gameState.PlayerData.LastEnergyWaistOrRestore + this._restoreTimeSpan;
			}
		}

		public int SecondsBeforeRestoring
		{
			get
			{
				return this._secondsLeftBeforeRestoring;
			}
		}

		public bool Full
		{
			get
			{
				return Env.play.rules.GetEnergy() >= Env.play.rules.GetMaxEnergy();
			}
		}

		public override void StartUp()
		{
			base.StartUp();
			// The reference value is in seconds; for example, 300 gives a five-minute span.
			this._restoreTimeSpan = new TimeSpan(0, 0, RefUtils.GetInt(Env.play.reference, "energy_restore_time"));
		}

		public override void ShutDown()
		{
			base.ShutDown();
		}

		public override void Update()
		{
			if (GameplayController.isGameplayActive)
			{
				return;
			}
			base.Update();
			if (this.SkipUpdate())
			{
				return;
			}
			// Throttles the rest of Update to once per second.
			if (!this._doRarely.DoEvery(1f))
			{
				return;
			}
			this.UpdateSeconds();
			this.CheckForEnergyUpdate();
		}

		private bool SkipUpdate()
		{
			return !Env.flags.Has(EnvFlags.PlayStateLoaded) || Env.tutorial != null || this.Full || !Env.serverTime.HasValidServerTime || GameplayController.Present;
		}

		private void UpdateSeconds()
		{
			// Example: with the restore due 30 seconds after the current server time, this gives
			// 30. A restore time in the past is clamped to 0, and only changes are broadcast.
			int secondsLeft = (int)(this.energyRestoreTime - Env.serverTime.UtcNow).TotalSeconds;
			secondsLeft = Mathf.Max(0, secondsLeft);
			if (secondsLeft != this._secondsLeftBeforeRestoring)
			{
				this._secondsLeftBeforeRestoring = secondsLeft;
				GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Send(secondsLeft);
			}
		}

		private void CheckForEnergyUpdate()
		{
			if (Env.serverTime.UtcNow >= this.energyRestoreTime)
			{
				// Sent on every one-second tick while the restore moment has passed. The ticks
				// stop once energy is full, through SkipUpdate.
				GameMessenger.Get<MessageEnergyChanged>().Send(Env.play.rules.GetEnergyParamsByTime(Env.serverTime.UtcNow));
			}
		}
	}
}
