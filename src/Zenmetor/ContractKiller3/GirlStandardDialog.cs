/*
 * A modal dialog with a title, text and one or two buttons. Each button runs its action and then
 * closes the dialog.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GirlStandardDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/GirlStandardDialog";

        public LabelLocalization Title;
        public LabelLocalization Text;
        public GameObject Button1;
        public LabelLocalization Button1Label;
        public GameObject Button2;
        public LabelLocalization Button2Label;

        public UIGrid ButtonGrid;

        private Action _onButton1;
        private Action _onButton2;

        public static GirlStandardDialog Create(string title, string text,
                                                string buttonText1, Action action1,
                                                string buttonText2 = null, Action action2 = null)
        {
            GirlStandardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as GirlStandardDialog;
            dialog.Title.nonLocalizedText = title;
            dialog.Text.nonLocalizedText = text;
            // A button shows only when it has an action, so leaving action1 null gives a dialog
            // with no visible buttons. The labels are set either way.
            dialog.Button1.SetActive(action1 != null);
            dialog.Button1Label.nonLocalizedText = buttonText1;
            dialog._onButton1 = action1;
            dialog.Button2.SetActive(action2 != null);
            dialog.Button2Label.nonLocalizedText = buttonText2;
            dialog._onButton2 = action2;

            // Runs after the buttons are toggled so the grid is laid out against their final
            // state.
            dialog.ButtonGrid.Reposition();

            dialog.Init();
            return dialog;
        }

        public void OnButton1()
        {
            LangUtils.InvokeEvent(_onButton1);
            Destroy();
        }

        public void OnButton2()
        {
            LangUtils.InvokeEvent(_onButton2);
            Destroy();
        }

        /// <summary>
        /// Drops both callbacks before base teardown, so the dialog holds no reference to them
        /// afterward.
        /// </summary>
        public override void DestroyContent()
        {
            _onButton1 = null;
            _onButton2 = null;
            base.DestroyContent();
        }
    }
}
