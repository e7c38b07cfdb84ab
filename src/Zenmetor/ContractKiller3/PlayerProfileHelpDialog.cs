/*
 * Opens the help dialog for the player profile, with the content path read from reference data and
 * the LID_RULES title.
 */
namespace Zenmetor.ContractKiller3 {
	using Zenmetor.ContractKiller3.Model;
	
	public class PlayerProfileHelpDialog : HelpDialog {
		private const string CONTENT_PATH_ID = "player_profile_help_dialog_content_path";
		
		public PlayerProfileHelpDialog() {
		}
		
		public new static HelpDialog Create() {
			var rulesDialogPath = RefUtils.GetString(Env.play.reference, CONTENT_PATH_ID);
			return Create(rulesDialogPath, "LID_RULES");
		}
	}
}
