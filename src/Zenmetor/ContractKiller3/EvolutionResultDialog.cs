/*
 * Reports a weapon's new stats in a modal dialog. Create loads the prefab and passes the weapon
 * descriptor to Init, which fills a tech-power label and four robot-shield parameter labels. Tech
 * power comes from the inventory utilities, using the reference data, the weapon id, its ref and
 * the player's inventory. Each shield parameter is read from the descriptor and formatted by
 * GetString.
 */
using UnityEngine;
using Zenmetor.Localization;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EvolutionResultDialog : ModalDialogContent
    {
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/EvolutionResultDialog";

		public LabelLocalization NewTechPowerValue;
        public LabelLocalization NewRobotShieldCritChanceValue;
        public LabelLocalization NewRobotShieldCritDamageValue;
        public LabelLocalization NewRobotShieldDamageValue;
        public LabelLocalization NewRobotShieldDistortionValue;

        public static EvolutionResultDialog Create(PlayerWeaponDescriptor desc)
        {
            var instance = ModalDialog.CreateFrom(RESOURCE_PATH) as EvolutionResultDialog;
			instance.Init(desc);
            return instance;
        }
		
		public void OnClose()
		{
			Destroy();
		}
		
        public void Init(PlayerWeaponDescriptor desc)
        {
            base.Init();
            
            // The id is cast to string because GetEvolvePower takes a string id.
            long techPower = InventoryUtils.GetEvolvePower<PlayerWeaponRef>(Env.play.reference, (string)desc.Id, desc.WeaponRef, Env.play.rules.gameState.Inventory);
            NewTechPowerValue.nonLocalizedText = UIUtil.ToShortString(techPower);

            NewRobotShieldCritChanceValue.nonLocalizedText = GetString(UpgradeType.weapon_parameter_robot_shield_critical_chance, desc);
            NewRobotShieldCritDamageValue.nonLocalizedText = GetString(UpgradeType.weapon_parameter_robot_shield_critical_damage, desc);
            NewRobotShieldDamageValue.nonLocalizedText = GetString(UpgradeType.weapon_parameter_robot_shield_damage, desc);
            NewRobotShieldDistortionValue.nonLocalizedText = GetString(UpgradeType.weapon_parameter_robot_shield_distortion, desc);
		}

        /// <summary>
        /// Gets the descriptor's double value for the upgrade type. If ParameterPlate supplies a
        /// formatter, the value is narrowed to float for it. A null formatter falls back to the
        /// short number format.
        /// </summary>
        static string GetString(UpgradeType wtype, PlayerWeaponDescriptor desc)
        {
            double nValue = desc.GetValue(wtype);
            Func<float, string> formatter = ParameterPlate.GetFormatterForUpgradeType(wtype, false);
            return formatter == null ? UIUtil.ToShortString(nValue) : formatter((float)nValue);
        }
	}
}
