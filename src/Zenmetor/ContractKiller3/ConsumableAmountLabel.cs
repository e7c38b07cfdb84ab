/*
 * Keeps a label showing the current amount of one countable item type, updated from amount-changed
 * messages whose id matches that type.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    [RequireComponent(typeof(UILabel))]
    public class ConsumableAmountLabel : MonoBehaviour,
        Message.ISubscriber, MessageCountableAmountChanged.ISubscriber
    {
        public Model.CountableItemType Type;

        /// <summary>
        /// Pulls the amount from the rules directly, for use before any change message arrives.
        /// </summary>
        public void UpdateLabel()
        {
            UpdateLabel(Env.play.rules.GetAmount(Type));
        }

        public void UpdateLabel(long amount)
        {
            // Does nothing before Awake has fetched the label or when the object has no
            // LabelLocalization.
            if (_label != null)
            {
                _label.nonLocalizedText = amount.ToString();
            }
        }

        void Awake()
        {
            _label = GetComponent<LabelLocalization>();
        }

        void Start()
        {
            // Subscription starts in Start, and OnDestroy drops all subscriptions of this object.
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnCountableAmountChanged(string id, long amount)
        {
            if (id == Model.CountableItem.id(Type))
            {
                UpdateLabel(amount);
            }
        }

        string _id;
        LabelLocalization _label;
    }
}
