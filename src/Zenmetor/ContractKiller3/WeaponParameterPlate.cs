using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// A parameter of a weapon in the store, its value shown in the colour of the parameter's
    /// kind.
    /// </summary>
    public class WeaponParameterPlate : ParameterPlate
    {
        public void InitColored(IParameterInfoProvider infoProvider, Model.UpgradeType parameterType, bool shortView, Color color)
        {
            Init(infoProvider, parameterType, shortView);
            Value.label.color = color;
        }
    }
}
