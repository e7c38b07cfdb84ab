/*
 * A modal dialog that marks short-range and long-range combat as hard or OK. It lets the player
 * attack anyway, cancel, or leave for the campaign or upgrades screen. Create stores both
 * callbacks and flags before applying the labels. Update applies the same labels and button states
 * once more on the first frame. Both the campaign and upgrade actions run the cancel path,
 * destroying the dialog, before switching screens.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class PVPIsHardDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPIsHardDialog";

        public GameObject ShortRangeColoredObject;
        public LabelLocalization ShortRangeStatusLabel;
        
        public GameObject LongRangeColoredObject;
        public LabelLocalization LongRangeStatusLabel;

        Action _onAttackAction;
        Action _onCancelAction;
        bool _shortIsHard;
        bool _longIsHard;

        /// <summary>
        /// Makes sure the one extra InitAttention call from Update happens only once.
        /// </summary>
        bool _panelsWasInited = false;

        public PVPIsHardDialog(){}

        public static PVPIsHardDialog Create(bool shortIsHard, bool longIsHard, Action attackAction, Action cancelAction)
        {
            var window = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPIsHardDialog;
            window._onAttackAction = attackAction;
            window._onCancelAction = cancelAction;
            window._shortIsHard = shortIsHard;
            window._longIsHard = longIsHard;
            window.Init();
            window.InitAttention(shortIsHard, longIsHard);
            return window;
        }

        public void OnAttackButton()
        {
            LangUtils.InvokeEvent(_onAttackAction);
            Destroy();
        }

        public void OnCampaignButton()
        {
            OnCancel();
            ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true, false, false, null);
        }

        public void OnUpgradeButton()
        {
            OnCancel();
            ScreensManager.Instance.SwitchTo<UpgradesScreen>(s => 
              	{ 
                    s.Init(Env.play.GetEquippedBaseDescriptor()); 
                }, false, false, false, null);
        }

        public void OnCancel()
        {
            LangUtils.InvokeEvent(_onCancelAction);
            Destroy();
        }

        public void Update()
        {
            if (!_panelsWasInited)
            {
                _panelsWasInited = true;
                InitAttention(_shortIsHard, _longIsHard);
            }
        }

        public override void DestroyContent()
        {
            // Clears the attack callback so it cannot run after the dialog is destroyed.
            _onAttackAction = null;
            base.DestroyContent();
        }

        void InitAttention(bool shortIsHard, bool longIsHard)
        {
            ShortRangeStatusLabel.nonLocalizedText = Strings.GetString(shortIsHard ? "LID_HARD" : "LID_OK");
            SetDifficultyPanel(shortIsHard, ShortRangeColoredObject);
            LongRangeStatusLabel.nonLocalizedText = Strings.GetString(longIsHard ? "LID_HARD" : "LID_OK");
            SetDifficultyPanel(longIsHard, LongRangeColoredObject);
        }

        void SetDifficultyPanel(bool hard, GameObject go)
        {
            var btns = go.GetComponents<UIButton>();
            foreach (var btn in btns)
            {
                // A hard range puts every UIButton on its panel into the Disabled state. The state
                // is applied immediately, so the panel is recolored at once.
                btn.SetState(hard ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal, true);
            }
        }
    }
}
