/*
 * Shows the rules for a PVP event, with the title and content chosen by event and clan flag.
 * Create takes content from the event's rules prefab or, when that is empty, from a path read from
 * reference data. It instantiates that content and passes it the event id and the scroll view. If
 * both paths are empty, no content is added. OK closes the dialog and switches to the PVP landing
 * screen unless it is already showing.
 */
using Zenmetor.ContractKiller3.Model;
using System.Text;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventRulesDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEventRulesDialog";
        public const string DEFAULT_CONTENT_PATH_ID = "pvp_event_default_rules_dialog_content_path";

        public LabelLocalization Title;

        public UIScrollView ScrollView;

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public static PVPEventRulesDialog Create(PVPEventRef pvpEvent, bool clan)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPEventRulesDialog;
            dialog.Title.nonLocalizedText = Zenmetor.Localization.Strings.GetString(clan ? pvpEvent.clan_lid_rules_title : pvpEvent.lid_rules_title);
            var defaultContentPath = RefUtils.GetString(Env.play.reference, DEFAULT_CONTENT_PATH_ID);
            // For example, an empty rules_prefab falls back to the default path.
            var contentPath = !string.IsNullOrEmpty(pvpEvent.rules_prefab) ? pvpEvent.rules_prefab : defaultContentPath;
            if (!string.IsNullOrEmpty(contentPath))
            {
                var prefab = Utils.LoadAndInstantiate(contentPath);
                prefab.GetComponent<PVPEventRulesDialogContent>().Init(pvpEvent.id, dialog.ScrollView);
            }
            dialog.Init();
            return dialog;
        }
        
        public void OnOKTapped()
        {
            Destroy();
            // The screen switch happens only when a ScreensManager exists and the current screen
            // is not already the PVP landing screen.
            if (ScreensManager.Exists())
            {
                if (!(ScreensManager.Instance.GetCurrentScreen() is PVPLandingScreen))
                    ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
            }
        }
    }
}
