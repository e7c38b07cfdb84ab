/*
 * Opens the shared HelpDialog with a content path read from the play reference data and the
 * LID_SUPPORT_DRONE_HELP text key.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneHelpDialog : HelpDialog
    {
        private const string CONTENT_PATH_ID = "suppport_drone_dialog_content_path";

        public static HelpDialog Create()
        {
            string contentPath = RefUtils.GetString(Env.play.reference, CONTENT_PATH_ID);
            return HelpDialog.Create(contentPath, "LID_SUPPORT_DRONE_HELP");
        }
    }
}
