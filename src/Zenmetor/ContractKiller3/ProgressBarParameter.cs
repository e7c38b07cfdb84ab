/*
 * Shows one upgrade parameter as a name, its current value, an optional value after upgrade and a
 * slider. Init stores the provider and the index, and Refresh, which must follow Init, reads all
 * four values for that index.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ProgressBarParameter : MonoBehaviour {
        public UISlider progressBar;
        public LabelLocalization name;
        public LabelLocalization value;
        public LabelLocalization newValue;

        private bool _showNewValue;
        private int _index;
        private IUpgradeParametersInfoProvider _infoProvider;

        public void Init(IUpgradeParametersInfoProvider infoProvider, int parameterIndex, bool showNewValue) {
            _infoProvider = infoProvider;
            _index = parameterIndex;
            _showNewValue = showNewValue;
        }

        public void Refresh() {
            name.nonLocalizedText = _infoProvider.GetParameterName(_index);
            value.nonLocalizedText = _infoProvider.GetParameterValue(_index);
            // With showNewValue off, the label is emptied rather than hidden.
            newValue.nonLocalizedText = !_showNewValue ? string.Empty : _infoProvider.GetParameterValueAfterUpgrade(_index);
            // The slider takes the provider's progress as given, without clamping.
            progressBar.value = _infoProvider.GetParameterProgress(_index);
        }
    }
}
