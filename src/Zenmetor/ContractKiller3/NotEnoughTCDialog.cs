
/*
 * Opens one of three prefab variants of a not-enough-TC dialog, and its single button closes it
 * and switches to the PVP landing screen.
 */
namespace Zenmetor.ContractKiller3
{
    public class NotEnoughTCDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/NotEnoughTCDialog";
        private const string RESOURCE_PATH_AFTER_FIND = "GUI/Common/Prefabs/NotEnoughTCDialogAfterFind";
        private const string RESOURCE_PATH_IN_TUTORIAL = "GUI/Common/Prefabs/NotEnoughTCDialogInTutorial";

        public static NotEnoughTCDialog Create(bool findingOpponent)
        {
            NotEnoughTCDialog dialog = ModalDialog.CreateFrom(GetResorcePath(findingOpponent)) as NotEnoughTCDialog;
            dialog.Init();
            return dialog;
        }

        public void OnGoToPVPPressed()
        {
            Destroy();
            Utils.FindObjectOfType<ScreensManager>().SwitchTo<PVPLandingScreen>();
        }

        /// <summary>
        /// The tutorial check comes first, so while BlockThirdCurrency is set the tutorial prefab
        /// is used even when findingOpponent is true.
        /// </summary>
        private static string GetResorcePath(bool findingOpponent)
        {
            if (TutorialProps.BlockThirdCurrency)
            {
                return RESOURCE_PATH_IN_TUTORIAL;
            }
            if (findingOpponent)
            {
                return RESOURCE_PATH_AFTER_FIND;
            }
            return RESOURCE_PATH;
        }
    }
}
