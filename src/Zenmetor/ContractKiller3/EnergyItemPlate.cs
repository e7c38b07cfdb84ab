/*
 * Store plate for an energy refill item, extending the purchasable plate with an owned-amount
 * label and a Use button. Start binds the plate to the refill item chosen by Full and subscribes
 * to energy and countable-amount messages, each of which re-runs Refresh; OnDestroy drops those
 * subscriptions. Buying goes through Env.play.BuyCountable before the base purchase logic, and Use
 * consumes an owned item unless energy is already full.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class EnergyItemPlate : PurchasableItemPlate, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageEnergyChanged.ISubscriber
    {
        public bool Full;
        
        public LabelLocalization Amount;
        public UnityEngine.GameObject ButtonUse;
            
        public override void Refresh()
        {
            Amount.nonLocalizedText = GetAmount().ToString();
            
            base.Refresh();
        }

        public override void RefreshSale()
        {
            base.RefreshSale();
            
            // The Use button is shown exactly when purchase is not allowed: energy is below full
            // and at least one item is owned.
            ButtonUse.SetActive(!CanBePurchased);
        }
        
        /// <summary>
        /// True when energy is full or none are owned; for example, 2 owned with energy below full
        /// gives false.
        /// </summary>
        protected override bool CanBePurchased { get { return Env.play.IsEnergyFull() || GetAmount() == 0; } }

        protected override void Start()
        {
            base.Start();

            Init(Env.play.GetRefillEnergyItem(Full), -1);

            GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            
            base.OnDestroy();
        }

        protected override void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion)
        {
            Env.play.BuyCountable(storeItem, currency, price, withConversion);
            
            base.Buy(storeItem, currency, price, withConversion);
        }

        public void Use()
        {
            // A use at full energy is refused with a dialog and the item is not consumed.
            if (Env.play.IsEnergyFull())
            {
                StandardDialog.CreateOK(Strings.GetString("LID_FULL_ENERGY_TITLE"), Strings.GetString("LID_FULL_ENERGY_MESSAGE"));
                return;
            }
            
            CountableItemType countableItem = CountableItem.fromString(Item.item.id);
            if (Env.play.rules.CanConsumeItem(countableItem))
            {
                Env.play.ConsumeEnergyItem(countableItem);
            }
        }
        
        #region Message.ISubscriber, MessageEnergyChanged.ISubscriber, MessageCountableAmountChanged.ISubscriber
        
        public void OnEnergyChanged(int amount)
        {
            Refresh();
        }
        
        public void OnCountableAmountChanged(string id, long amount)
        {
            // Messages about other countable items are ignored.
            if (id == Item.id)
            {
                Refresh();
            }
        }
        
        #endregion

        private long GetAmount()
        {
            return Env.play.rules.GetAmount(Item.item.id);
        }
    }
}
