/*
 * Scrollable modal dialog that turns a sequence of cheats, each a text getter plus an action, into
 * buttons. Populate creates one button per cheat inside the table, then lays the table out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UniversalCheatsDialog : ModalDialogContent
    {
        public class Cheat
        {
            public Func<String> GetText;
            public Action Apply;

            public Cheat(Func<String> text, Action apply)
            {
                GetText = text;
                Apply = apply;
            }
        }

        private const string RESOURCE_PATH = "GUI/Cheats/Prefabs/UniversalCheatsDialog";

        public UITable UITable;
        public UIWidget Background;
        public UIScrollView ScrollView;
        
        /// <summary>
        /// Protected so that subclasses such as QualityCheatsDialog build on it; Init runs before
        /// the result is cast.
        /// </summary>
        protected static UniversalCheatsDialog Create()
        {
            var cheatsDialog = ModalDialog.CreateFrom(RESOURCE_PATH);
            cheatsDialog.Init();
            return cheatsDialog as UniversalCheatsDialog;
        }

        public void OnClosePressed()
        {
            Destroy();
        }

        public void Populate(IEnumerable<Cheat> cheats)
        {
            // Reset before the buttons are added and again after Reposition, so the view matches
            // the final layout.
            ScrollView.ResetPosition();
            foreach (var cheat in cheats)
            {
                var button = Utils.LoadAndInstantiate(UniversalCheatButton.RESOURCE_PATH);
                Utils.PlaceUnderAndApplyLayer(button, UITable.transform);
                // One above the background so the buttons draw over it. Each button also gets the
                // dialog's scroll view, so dragging it scrolls the list.
                NGUITools.AdjustDepth(button, Background.depth + 1);

                var dragScrollView = button.GetComponent<UIDragScrollView>();
                dragScrollView.scrollView = ScrollView;

                var cb = button.GetComponent<UniversalCheatButton>();
                cb.Init(cheat);
            }
            UITable.Reposition();
            ScrollView.ResetPosition();
        }
    }
}
