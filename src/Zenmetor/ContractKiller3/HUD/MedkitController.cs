/*
 * Uses a medkit on the use-medkit input when the cooldown has run out, at least one medkit remains
 * and the player is below max health. It then restarts the cooldown from the medkit reference
 * data, consumes one medkit, heals a share of max health, announces the health change and plays a
 * sound. A bonus fraction received by message is added to that share.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.HUD
{
    public class MedkitController : MonoBehaviour, MessageMedkitBonusEffect.ISubscriber, Message.ISubscriber, MessageInput.ISubscriber
    {
        public ConsumableAmountLabel MedkitsAmountLabel;

        private PlayerUnit _player;
        private Game.Server.PlayRules _rules;

        private MedkitRef _ref;

        /// <summary>
        /// Remaining cooldown time
        /// </summary>
        private float _timer;
        private float _bonusEffect;

        /// <summary>
        /// Handles medkit usage input
        /// </summary>
        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if (pressed && inputType == MessageInput.Type.UseMedkit)
            {
                // The player and rules are looked up on the first press, which lets UseMedkit rely
                // on them because this handler is its only caller.
                if (_player == null)
                {
                    _player = GameplayController.PlayerController.Protagonist;
                }

                if (_rules == null)
                {
                    _rules = Env.play.rules;
                }

                UseMedkit();
            }
        }

        public void OnMedkitBonusEffect(float effect)
        {
        	_bonusEffect = effect;
        }

        private void UseMedkit()
        {
            long amount = _rules.GetAmount(CountableItemType.medkit);
            if ((_timer <= 0) && (amount > 0) && (_player.destructible.hp < _player.destructible.maxHP))
            {
                _timer = _ref.cooldown;
                GameplayController.ConsumeItem(CountableItem.id(CountableItemType.medkit));

                // Heal equals maxHP times (bonus plus reference health percent); e.g. maxHP 200,
                // bonus 0.1 and health 25 give 200 * (0.1 + 0.25) = 70.
                float heal = _player.destructible.maxHP * (_bonusEffect + _ref.health/100f);
                _player.destructible.Heal(heal);

                GameMessenger.Get<MessageUnitHealthChanged>().Send(_player);

                GameplayController.PlayerController.PlaySound(PlayerSounds.Sound.UseMedkit);
            }
        }

        private void UpdateAmount()
        {
            MedkitsAmountLabel.UpdateLabel(Env.play.rules.GetAmount(CountableItemType.medkit));
        }

        private void Start()
        {
            _ref = Env.play.reference.Get<MedkitRef>(CountableItem.id(CountableItemType.medkit));
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessageMedkitBonusEffect>().Subscribe(this);
            UpdateAmount();
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
            GameMessenger.Get<MessageMedkitBonusEffect>().Unsubscribe(this);
        }

        private void Update()
        {
            // Only an exact zero stops the countdown. After a use, the timer keeps decreasing past
            // zero, which still passes the _timer <= 0 test in UseMedkit.
            if (_timer == 0)
            {
                return;
            }

            _timer -= Time.deltaTime;
        }
    }
}
