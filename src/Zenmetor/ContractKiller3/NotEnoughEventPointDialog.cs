/*
 * Tells the player they lack the currency needed to start an invasion mission, showing their
 * balance against the price as "have/price". Setup resolves the currency and price from the
 * InvasionBotRef. GetMore closes the dialog and opens the store on its deals section, while Close
 * only closes it.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class NotEnoughEventPointDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/NotEnoughEventPointDialog";

        public LabelLocalization eventPoint;

        public static NotEnoughEventPointDialog Create(InvasionBotRef invRef)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NotEnoughEventPointDialog;
            dialog.Setup(invRef);
            return dialog;
        }
        
        public void Setup(InvasionBotRef invRef)
        {
            base.Init();
            
            // The currency is chosen by the mission ref, and the player's balance is read in that
            // same currency.
            var invCurr = Env.play.invasion.GetInvasionMissionStartCurrency(invRef);
            var currency = Env.play.rules.GetCurrencyRules().GetCurrencyAmount(invCurr);
            var price = Env.play.invasion.GetInvasionMissionStartPrice(invRef);
            // For example, a balance of 40 and a price of 100 display as "40/100".
            eventPoint.nonLocalizedText = currency.ToString() + "/" + price.ToString();
        }

        public void GetMore()
        {
            Hide();
            Destroy();

            // The delegate passed to SwitchTo makes "deals" the store's default section.
            ScreensManager.Instance.SwitchTo<StoreScreen>(delegate (StoreScreen s)
            {
                StoreScreen.SetupAsDefault("deals");
            });
        }

        public void Close()
        {
            Hide();
            Destroy();
        }
    }
}
