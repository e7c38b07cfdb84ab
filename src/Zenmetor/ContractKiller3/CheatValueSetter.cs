/*
 * Integer counter driven by plus and minus buttons, starting at 0; every change rewrites the label
 * text.
 */
namespace Zenmetor.ContractKiller3
{
    public class CheatValueSetter : UnityEngine.MonoBehaviour
    {
        public UIButton ButtonPlus;
        public UIButton ButtonMinus;
        public LabelLocalization LabelValue;

        private int _value;
        /// <summary>
        /// Kept so that Unsubscribe can remove the exact delegate instances that Subscribe added.
        /// </summary>
        private EventDelegate _onPlus;
        private EventDelegate _onMinus;

        public int Value
        {
            get { return _value; }
            // No bounds are applied, so repeated minus presses go below zero.
            set
            {
                _value = value;
                LabelValue.nonLocalizedText = _value.ToString();
            }
        }

        /// <summary>
        /// Resetting through the property also puts 0 on the label before the handlers are
        /// attached.
        /// </summary>
        public void Start()
        {
            Value = 0;
            Subscribe();
        }

        /// <summary>
        /// Unsubscribe needs the buttons still assigned, so it runs before the references are
        /// cleared.
        /// </summary>
        public void OnDestroy()
        {
            Unsubscribe();

            ButtonPlus = null;
            ButtonMinus = null;
            LabelValue = null;
        }

        private void OnPlusPressed()
        {
            Value += 1;
        }

        private void OnMinusPressed()
        {
            Value -= 1;
        }

        private void Subscribe()
        {
            _onPlus = new EventDelegate(OnPlusPressed);
            _onMinus = new EventDelegate(OnMinusPressed);
            ButtonPlus.onClick.Add(_onPlus);
            ButtonMinus.onClick.Add(_onMinus);
        }

        private void Unsubscribe()
        {
            ButtonPlus.onClick.Remove(_onPlus);
            ButtonMinus.onClick.Remove(_onMinus);

            _onPlus = null;
            _onMinus = null;
        }
    }
}
