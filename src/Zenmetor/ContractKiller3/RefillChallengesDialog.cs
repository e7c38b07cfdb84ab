/*
 * Counts down to the daily challenge reset while the player has used exactly the daily number of
 * challenges, and closes itself once that count differs. Once per second it compares shifted
 * server time with the day after ChallengesDay. It shows the remaining whole seconds or, once past
 * the reset, has the rules move the challenge day forward.
 */
namespace Zenmetor.ContractKiller3 {
	
	public class RefillChallengesDialog : ModalDialogContent {
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/RefillChallengesDialog";
		public UITimerLabel Timer;
		private DoRarely _timerDoRarely = new DoRarely();
		
		public RefillChallengesDialog() {
		}
		
		public static RefillChallengesDialog Create() {
			RefillChallengesDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as RefillChallengesDialog;
			dialog.Init();
			return dialog;
		}
		
		private void Update() {
			if (Env.play.rules.consts.challengePerDay != Env.play.rules.gameState.PlayerData.ChallengesTodayCount) {
				Destroy();
				return;
			}
			if (_timerDoRarely.DoEvery(1f)) {
				// With a 3-hour offset, 22:00 server time counts as 01:00 the next day, so the
				// reset arrives 3 hours earlier in server time.
				var currentTimeShifted = Env.serverTime.UtcNow + new System.TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset, 0, 0);
				var resetTime = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
				if (currentTimeShifted <= resetTime) {
					var remainingTime = resetTime - currentTimeShifted;
					// Seconds are floored, so 59.9 seconds left shows as 59.
					this.Timer.UpdateTimer(UnityEngine.Mathf.FloorToInt((float)remainingTime.TotalSeconds));
				} else {
					Env.play.rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);
				}
			}
		}
	}
}
