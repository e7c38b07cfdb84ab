/*
 * Fills a rules panel's localized labels with event numbers. Init puts the panel under the scroll
 * view and maps each league reference to the score of the reward entry that grants it. Each
 * label's text then has "{0}" replaced by a reference string and each "{priority}" placeholder
 * replaced by that league's score. Last, the scroll panel is marked static, refreshed and reset.
 */
namespace Zenmetor.ContractKiller3 {
	using Zenmetor.ContractKiller3.Model;
	using System.Collections.Generic;
	using System.Text;
	
	public class PVPEventRulesDialogContent : UnityEngine.MonoBehaviour {
		public PVPEventRulesDialogContent() {
		}
		
		public void OnPossibleRewards() {
			PVPDropTableDialog.Create();
		}
		
		public void Init(string eventId, UIScrollView scrollView) {
			base.transform.parent = scrollView.transform;
			// Stays empty when the event id is unknown, so every league placeholder becomes an
			// empty string.
			var leagueRewards = new Dictionary<PVPEventLeagueRef, long>();
			var pvpEvent = Env.play.reference.Find<PVPEventRef>(eventId);
			if (pvpEvent != null) {
				var rewards = Env.play.rules.GetRewardsForEvent(eventId, Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId, false);
				foreach (var e in rewards) {
					// Only entries with a positive score and at least one store item count; if two
					// entries grant the same league, the later entry's score wins.
					if (e.score > 0 && e.store_items.Count > 0) {
						foreach (var si in e.store_items) {
							if (si != null && si.item is PVPEventLeagueRef) {
								leagueRewards[si.item as PVPEventLeagueRef] = e.score;
							}
						}
					}
				}
			}
			
			foreach (var label in this.GetComponentsInChildren<LabelLocalization>(true)) {
				label.fontProvider = ScreensManager.Instance.FontProvider;
				label.UpdateLocalization();
				SetStringFormatForLabel(label, leagueRewards);
			}
			
			// Runs after every label is rewritten, so the refresh sees the final texts.
			scrollView.panel.widgetsAreStatic = true;
			scrollView.panel.Refresh();
			scrollView.ResetPosition();
		}
		
		private void SetStringFormatForLabel(LabelLocalization label, Dictionary<PVPEventLeagueRef, long> leagueRewards) {
			var str = label.currentText;
			str = str.Replace("{0}", RefUtils.GetString(Env.play.reference, "max_players_in_pvp_event_bracket"));
			var leagues = Env.play.reference.GetAll<PVPEventLeagueRef>();
			for(int i = 0; i < leagues.Count; i++) {
				var amount = string.Empty;
				// A league with no rewarding entry gets an empty amount, so its placeholder is
				// removed rather than left as "{n}".
				if (leagueRewards != null && leagueRewards.ContainsKey(leagues[i])) {
					amount = leagueRewards[leagues[i]].ToString();
				}
				str = str.Replace("{" + leagues[i].priority + "}", amount);
			}
			label.nonLocalizedText = str;
		}
	}
}
