/*
 * Turns long pauses, lost internet and a dropped telbeto connection into a soft restart by setting
 * Env.shouldSoftRestart. The timing thresholds come from reference values that StartUp reads.
 * Update must run every frame to count down the offline timer and to notice reconnection. It does
 * nothing until the play state is loaded and the game has started. Resuming from pause and telbeto
 * reconnection both go through TryRestartApp. That method compares the time since the last server
 * contact with the menu or gameplay threshold.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3;

namespace Services
{
	public class AutoRestarter : Service
	{
		private float _deltaToRestartInMenu;
		private float _deltaToRestartInGameplay;
		private float _deltaToCheckNetwork;
		/// <summary>
		/// Offline countdown in real seconds; zero means no countdown is running.
		/// </summary>
		private float _noInternetTime;
		private bool _telbetoDisconnected;

		private ActionSequence _checkNetwork;
		
		public AutoRestarter ()
		{
		}
		
		public override void StartUp ()
		{
			base.StartUp();
			this._deltaToRestartInMenu = RefUtils.GetFloat(Env.play.reference, "seconds_in_pause_to_restart_menu");
			this._deltaToRestartInGameplay = RefUtils.GetFloat(Env.play.reference, "seconds_in_pause_to_restart_game");
			this._deltaToCheckNetwork = RefUtils.GetFloat(Env.play.reference, "seconds_in_menu_to_restart_popup");
			this._noInternetTime = 0;
			this._telbetoDisconnected = false;
			
			// Must be removed in ShutDown, or the telbeto event keeps this service alive and calls
			// it after shutdown.
			Env.telbeto.OnTelbeToDisconnect += Handle_TelbetoDisconnect;
		}
		
		public override void ShutDown ()
		{
			base.ShutDown();
			
			Env.telbeto.OnTelbeToDisconnect -= Handle_TelbetoDisconnect;
		}
		
		private void Handle_TelbetoDisconnect()
		{
			_telbetoDisconnected = true;
		}
		
		public override void Update ()
		{
			// Clearing both values here stops state left over from before the game started from
			// later causing a dialog or a restart.
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
			{
				_noInternetTime = 0;
				_telbetoDisconnected = false;
				return;
			}
			
			if (_noInternetTime > 0)
			{
				_noInternetTime -= Env.realTime.Delta;
				// When the countdown reaches zero, a restart-type error dialog is dispatched, with
				// Restart as its callback.
				if (_noInternetTime <= 0)
				{
					_noInternetTime = 0;
					var desc = new NetworkErrorDesc();
					desc.caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network error", "Cannot Connect to Server");
					desc.message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Please check your internet connection, then restart the game");
					desc.printoutUI = new OperationError().GetPrintoutForUI();
					desc.dialogType = ErrorDialogType.Restart;
					
					Env.networkWatchdog.ErrorDispatch(desc, Restart);
				}
			}
			
			// Any status other than Offline cancels the countdown. Offline arms it only outside
			// gameplay, and only if it is not already running, so it is not reset every frame. If
			// the device is still offline right after the dialog fires, the countdown is armed
			// again and can dispatch another dialog.
			if (Zenmetor.Platform.Networking.connectionStatus != Zenmetor.Platform.Networking.InternetConnectionStatus.Offline)
			{
				_noInternetTime = 0;
			}
			else if (_noInternetTime <= 0 && !GameplayController.Present)
			{
				_noInternetTime = _deltaToCheckNetwork;
			}
			
			// Restart is only tried after a disconnect has been seen and the connection is back.
			// The flag is cleared first, so each disconnect gives one attempt.
			if (_telbetoDisconnected && Env.telbeto.IsConnectionEstablished())
			{
				_telbetoDisconnected = false;
				TryRestartApp();
			}
		}
		
		public override void OnApplicationPause (bool pause)
		{
			// On resume, a game launch is reported only when no restart happens.
			if (!pause && !TryRestartApp())
			{
				Env.playhaven.GameLaunch();
			}
		}
		
		private bool TryRestartApp()
		{
			// Example: with a gameplay threshold of 60 and 90 seconds since the last contact, the
			// app restarts; with 45 seconds it does not.
			var delta = GameplayController.Present ? _deltaToRestartInGameplay : _deltaToRestartInMenu;
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && Env.flags.Has(EnvFlags.GameStarted) && GetNotActiveTime() > delta)
			{
				Restart();
				return true;
			}
			return false;
		}
		
		private void Restart()
		{
			Env.shouldSoftRestart = true;
		}
		
		private float GetNotActiveTime()
		{
			// Uses the later of the last heartbeat and the last request. If lastHeartBeatTime is
			// null, the lifted comparison is false and lastRequestTime is used.
			var pauseDate = (Env.telbeto.lastHeartBeatTime > Env.play.rules.gameState.lastRequestTime) ?
				Env.telbeto.lastHeartBeatTime.Value : Env.play.rules.gameState.lastRequestTime;
			return (float)(Env.serverTime.ApproximatelyUtcNow - pauseDate).TotalSeconds;
		}
	}
}
