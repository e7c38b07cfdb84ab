/*
 * Shows one upgrade parameter's localized title and animated value, both read from an
 * IParameterInfoProvider. Init stores the provider and the parameter type, sets the title, and
 * then fills the value through UpdateValue. UpdateValue can be called again later to refresh the
 * number. The static formatter picker is also used by upgrade node plates.
 */
using Zenmetor.UIAnimation;
using Zenmetor.Localization;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ParameterPlate : MonoBehaviour
    {
        public LabelLocalization Name;
        public LabelLocalization Value;

        public string Id { get; private set; }
        public Model.UpgradeType Type { get; private set; }
        protected IParameterInfoProvider _infoProvider;
		private bool _shortView;

        public void Init(IParameterInfoProvider infoProvider, Model.UpgradeType parameter_type, bool shortView = false)
        {
			_shortView = shortView;

            _infoProvider = infoProvider;
			Id = parameter_type.ToString();
            Type = parameter_type;

            UIAnimationPresets.SetTextAndAnimate(Name, _infoProvider.GetTitleLocalizedName(Type));
            UpdateValue();
        }

        public virtual void UpdateValue()
        {
			// Infinite parameters skip the count animation and show a fixed infinity sign instead.
			if (_infoProvider.IsInfinityParameter(Type))
			{
				Value.nonLocalizedText = "∞";
			}
			else
			{
				UIAnimationPresets.SetCountAndAnimate(Value, (float)_infoProvider.GetValue(Type), _shortView, GetFormatterForUpgradeType(Type, false));
			}
        }

		/// <summary>
		/// Returns a formatter for each of the four robot shield parameters and null for any other
		/// type, so callers fall back to their own formatting. The upgradePlate flag is passed
		/// straight through to UIUtil.ToShortStringEx.
		/// </summary>
		public static Func<float, String> GetFormatterForUpgradeType(Model.UpgradeType type, bool upgradePlate)
		{
			switch (type)
			{
				case Model.UpgradeType.weapon_parameter_robot_shield_damage:
					return delegate(float f)
					{
						return UIUtil.ToShortStringEx(f, upgradePlate, false, false);
					};
				case Model.UpgradeType.weapon_parameter_robot_shield_critical_chance:
					return delegate(float f)
					{
						return UIUtil.ToShortStringEx(f, upgradePlate, true, true);
					};
				case Model.UpgradeType.weapon_parameter_robot_shield_distortion:
					return delegate(float f)
					{
						// Distortion is negated before formatting, so a stored 5 is formatted as
						// -5.
						return UIUtil.ToShortStringEx(-f, upgradePlate, true, true);
					};
				case Model.UpgradeType.weapon_parameter_robot_shield_critical_damage:
					return delegate(float f)
					{
						return UIUtil.ToShortStringEx(f, upgradePlate, true, false);
					};
				default:
					return null;
			}
		}
    }
}
