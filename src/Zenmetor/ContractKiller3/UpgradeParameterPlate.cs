using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// A parameter row of the upgrades screen. While an upgrade of this parameter is selected,
    /// the row is highlighted and shows what the upgrade adds.
    /// </summary>
    public class UpgradeParameterPlate : ParameterPlate
    {
        public GameObject Selection;
        public LabelLocalization Increase;

        public void Select(double value)
        {
            if (Selection != null)
                Selection.SetActive(true);
            if (Increase != null)
            {
                Increase.gameObject.SetActive(true);
                var formatter = GetFormatterForUpgradeType(Type, true);
                Increase.nonLocalizedText = formatter != null ? formatter((float)value) : UIUtil.ToShortStringEx((float)value);
            }
        }

        public void Unselect()
        {
            if (Selection != null)
                Selection.SetActive(false);
            if (Increase != null)
                Increase.gameObject.SetActive(false);
        }
    }
}
