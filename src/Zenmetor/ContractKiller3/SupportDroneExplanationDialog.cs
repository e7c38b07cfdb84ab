/*
 * Builds a dialog whose inner content prefab path is read from the play reference data. When that
 * path is missing or empty, Create returns null and loads nothing. Otherwise Create loads the
 * shell prefab, instantiates the content under the shell's "Content" child, gives every label the
 * current font provider and refreshes its text, and calls Init last.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Utils = Zenmetor.ContractKiller3.Utils;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneExplanationDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/SupportDroneExplanationDialog";
        private const string CONTENT_PATH_ID = "sd_explanation_dialog_content_path";

        public static SupportDroneExplanationDialog Create()
        {
            string path = RefUtils.GetStringOrDefault(Env.play.reference, CONTENT_PATH_ID, string.Empty);
            if (string.IsNullOrEmpty(path))
            {
                // Callers have to handle a null result.
                return null;
            }
            
            SupportDroneExplanationDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as SupportDroneExplanationDialog;

            dialog.InitContent(path);
            dialog.InitLabels();
            dialog.Init();

            return dialog;
        }

        private void InitContent(string path)
        {
            GameObject contentGo = Utils.LoadAndInstantiate(path);

            Transform contentTransform = Utils.FindChildTransform(this.transform, "Content");
            Utils.PlaceUnder(contentGo, contentTransform);

            // Resets the local transform after reparenting, so the content sits at the Content
            // node's origin with unit rotation and scale.
            contentGo.transform.localPosition = Vector3.zero;
            contentGo.transform.localRotation = Quaternion.identity;
            contentGo.transform.localScale = Vector3.one;
        }

        private void InitLabels()
        {
            // Passing true includes inactive children, so labels in hidden parts also get the font
            // and text.
            LabelLocalization[] labels = GetComponentsInChildren<LabelLocalization>(true);
            foreach (LabelLocalization label in labels)
            {
                label.fontProvider = ScreensManager.Instance.FontProvider;
                label.UpdateLocalization();
            }
        }
    }
}
