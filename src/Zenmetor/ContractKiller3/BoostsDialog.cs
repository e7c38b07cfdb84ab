/*
 * Modal dialog that shows boost state: boosts applied, bonus percent and boosts owned. The values
 * refresh after each activation and whenever the boost countable amount changes. The proceed
 * button's text and action come from Create, and proceeding runs the action, then closes the
 * dialog.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class BoostsDialog : ModalDialogContent
        , MessageCountableAmountChanged.ISubscriber
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/BoostsDialog";

        public LabelLocalization bonusValue;
        public LabelLocalization boostsAppliedValue;
        public LabelLocalization boostsAvailable;
        public LabelLocalization proceedButtonLabel;

        private System.Action _proceedAction;

        public static BoostsDialog Create(string proceedButtonText, System.Action proceedAction)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as BoostsDialog;
            dialog.Init(proceedButtonText, proceedAction);
            return dialog;
        }

        public void Init(string proceedButtonText, System.Action proceedAction)
        {
            base.Init();
            _proceedAction = proceedAction;
            proceedButtonLabel.nonLocalizedText = proceedButtonText;
            Refresh();
        }

        public void OnActivateOneBoost()
        {
            // Activates a single boost; OnActivateMoreBoosts asks for ten.
            Env.play.ActivateBoost(1);
            Refresh();
        }

        public void OnActivateMoreBoosts()
        {
            Env.play.ActivateBoost(10);
            Refresh();
        }

        /// <summary>
        /// Only closes the dialog.
        /// </summary>
        public void OnGetMoreBoosts()
        {
            Destroy();
        }

        public void OnProceed()
        {
            // The action runs before the dialog is destroyed.
            _proceedAction.InvokeEvent();
            Destroy();
        }

        public void OnCountableAmountChanged(string id, long amount)
        {
            // Changes to other countable items are ignored.
            if (id == CountableItem.id(CountableItemType.boost))
            {
                Refresh();
            }
        }

        /// <summary>
        /// All three labels are read again from the play state each time rather than updated step
        /// by step.
        /// </summary>
        void Refresh()
        {
            boostsAppliedValue.nonLocalizedText = Strings.GetStringFormat("LID_BOOSTS_APPLIED_VALUE", Env.play.GetActiveBoostsCount());
            bonusValue.nonLocalizedText = Strings.GetStringFormat("LID_BOOSTS_BONUS_VALUE", Env.play.GetBoostsBPPercentBonus());
            boostsAvailable.nonLocalizedText = Strings.GetStringFormat("LID_BOOSTS_AVAILABLE_COUNT", Env.play.rules.gameState.Inventory.GetCountableItemCount(CountableItemType.boost));
        }
    }
}
