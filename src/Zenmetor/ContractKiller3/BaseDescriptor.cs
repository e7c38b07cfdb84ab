/*
 * Describes one player base, built from a base unit set and the base upgrades bought for it, and
 * answers the upgrade, icon, store and localization queries of the upgrade screens. Parameter
 * values are computed on demand: GetValue merges the owned upgrades for one parameter type and
 * adds an initial value that depends on the current tier. Tier comes through the same path, so the
 * current tier feeds the initial values and info lookups of the other parameters. Purchases are
 * appended to the owned list either directly in Buy or, after TrackUpgradesInTutorial has
 * subscribed, through the upgrade-bought message; Release drops every subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using static Zenmetor.ContractKiller3.Utils;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BaseDescriptor : IParameterInfoProvider, IUpgradableParameterInfoProvider, Message.ISubscriber, MessageBaseUpgradeBought.ISubscriber
	{
		protected string _roomSetId;

		/// <summary>
		/// Base power is the unit set's power plus the power of each upgrade passed to the
		/// constructor; AddUpgrade does not update it.
		/// </summary>
		protected long _power;

		/// <summary>
		/// Filled lazily by maxBaseTier; 0 means not loaded yet.
		/// </summary>
		private float _maxBaseTier;

		private BaseUnitSetRef _ref;

		/// <summary>
		/// The constructor keeps the list it is given by reference, so AddUpgrade also grows the
		/// caller's list.
		/// </summary>
		private List<BaseUpgradeRef> _upgrades;

		/// <summary>
		/// Highest player level at or below the level given to the four-argument constructor; when
		/// null, player health falls back to the rules' player level.
		/// </summary>
		private PlayerLevelRef _playerLevelRef;

		/// <summary>
		/// Initial parameter rows keyed by parameter id; GetInitialValue reads them.
		/// </summary>
		private Dictionary<UpgradeType, BaseInitialParameterRef> _initialParameters;

		/// <summary>
		/// Filled lazily by GetRefs and not rebuilt afterwards.
		/// </summary>
		private List<UpgradeRef> _allUpgrades;

		public BaseDescriptor()
		{
		}

		public BaseDescriptor(InternedString roomSetId, InternedString unitSetId, List<BaseUpgradeRef> upgrades)
		{
			_ref = Env.play.reference.Get<BaseUnitSetRef>(unitSetId);
			_upgrades = upgrades;
			_roomSetId = (string)roomSetId;
			_playerLevelRef = null;
			_power = _ref.power;
			foreach (BaseUpgradeRef upgrade in upgrades)
			{
				_power += upgrade.power;
			}


			// ToDictionary throws on a repeated parameter_id, so each parameter can have only one
			// initial row.
			_initialParameters = Env.play.reference.GetAll<BaseInitialParameterRef>().ToDictionary((BaseInitialParameterRef p) => p.parameter_id, (BaseInitialParameterRef p) => p);
		}

		public BaseDescriptor(InternedString roomSetId, InternedString unitSetId, List<BaseUpgradeRef> upgrades, int playerLever)
			: this(roomSetId, unitSetId, upgrades)
		{
			// Keeps the highest level_index that is not above playerLever: for rows 1, 3 and 5 and
			// playerLever 4 it picks 3. If no row qualifies, the field stays null.
			foreach (PlayerLevelRef levelRef in Env.play.reference.GetAll<PlayerLevelRef>().FindAll((PlayerLevelRef l) => l.level_index <= playerLever))
			{
				if (_playerLevelRef == null || levelRef.level_index > _playerLevelRef.level_index)
				{
					_playerLevelRef = levelRef;
				}
			}
		}

		public float maxBaseTier
		{
			get
			{
				// A stored 0 counts as unset, so a max tier of 0 is requeried on every read.
				if (_maxBaseTier == 0f)
				{
					_maxBaseTier = (float)Env.play.GetMaxBaseTier();
				}
				return _maxBaseTier;
			}
		}

		public virtual int ai_level
		{
			get
			{
				return (int)GetValue(UpgradeType.base_parameter_ai_level);
			}
		}

		public virtual int sentry_gun_level
		{
			get
			{
				return (int)GetValue(UpgradeType.base_parameter_sentry_gun_level);
			}
		}

		public virtual float player_health
		{
			get
			{
				return (float)GetValue(UpgradeType.base_parameter_player_health);
			}
		}

		public long power
		{
			get
			{
				return _power;
			}
		}

		public double tc_generation_per_hour
		{
			get
			{
				return GetValue(UpgradeType.base_parameter_tc_generation_per_hour);
			}
		}

		public double steal_cap
		{
			get
			{
				return GetValue(UpgradeType.base_parameter_steal_cap);
			}
		}

		public double supply_cap
		{
			get
			{
				return GetValue(UpgradeType.base_parameter_supply_cap);
			}
		}

		public double vault_cap
		{
			get
			{
				return GetValue(UpgradeType.base_parameter_vault_cap);
			}
		}

		public float steal_from_supply
		{
			get
			{
				return GetBaseInfoRef().steal_from_supply;
			}
		}

		public float steal_from_vault
		{
			get
			{
				return GetBaseInfoRef().steal_from_vault;
			}
		}

		public InternedString Id
		{
			get
			{
				return _ref.id;
			}
		}

		public IUpgradableRef Ref
		{
			get
			{
				return _ref;
			}
		}

		public virtual float Tier
		{
			get
			{
				// Tier is the initial value 1 plus the merged tier upgrade's value, so a tier
				// upgrade value of 2 gives tier 3; UpgradeTier truncates this to an int.
				return (float)GetValue(UpgradeType.base_parameter_tier);
			}
		}

		public int UpgradeTier
		{
			get
			{
				return (int)Tier;
			}
		}

		public BottomBoard.Category BottomBoardCategory
		{
			get
			{
				return BottomBoard.Category.None;
			}
		}

		public string GetLocalizedName()
		{
			return Strings.GetString(GetBaseInfoRef().lid);
		}

		public string GetCategoryName()
		{
			return string.Empty;
		}

		public string GetUpgradeScreenName()
		{
			return Strings.GetString("LID_UPGRADE_BASE");
		}

		public string GetPowerName()
		{
			return Strings.GetString("LID_BASE_POWER");
		}

		public string GetTierName()
		{
			return Strings.GetStringFormat("LID_TIER", UpgradeTier);
		}

		public bool CanShowLastTierUpgrades()
		{
			return false;
		}

		public string GetUpgradeScreenTitle()
		{
			return Strings.GetString("LID_UPGRADES_SCREEN_TITLE");
		}

		/// <summary>
		/// Adds the upgrade locally and may open the completion dialog, but only when the store
		/// item has no timer or the time-conversion currency was used; otherwise this method does
		/// not add it.
		/// </summary>
		public void Buy(UpgradeRef upgrade, StoreItemRef sItem, string currency, long price, bool withConversion, Action finishBuyProcedure)
		{
			string timeConversionCurrency = Env.play.rules.GetCurrencyRules().GetTimeConversionCurrency();
			Env.play.BuyBaseUpgrade(sItem, currency, price, withConversion, finishBuyProcedure);
			if (sItem.Get_timer() <= 0f || currency == timeConversionCurrency)
			{
				BaseUpgradeRef baseUpgradeRef = Env.play.reference.Get<BaseUpgradeRef>(upgrade.id);
				AddUpgrade(baseUpgradeRef);
				TryShowEndUpgradedScreen(baseUpgradeRef);
			}
		}

		public string GetBaseIconPath()
		{
			return GetUpgradeIconPath((int)Tier);
		}

		public string GetUpgradeIconPath()
		{
			// Shows the icon of the next tier, capped at the maximum: tier 3 of 5 gives tier 4's
			// icon, while tier 5 stays at 5.
			return GetBaseInfoRef((int)Math.Min(Tier + 1f, maxBaseTier)).upgradeIconPath;
		}

		public void ModifyUpgradeIcon(GameObject go)
		{
		}

		public string GetUpgradeParameterShortName(UpgradeType parameter_type)
		{
			// For example, base_parameter_vault_cap becomes vault_cap.
			return parameter_type.ToString().Replace("base_parameter_", string.Empty);
		}

		public UpgradeRef GetParent(UpgradeRef upgradeRef)
		{
			return InventoryUtils.GetBaseUpgradeParent(upgradeRef as BaseUpgradeRef);
		}

		/// <summary>
		/// Returns the power an upgrade adds over its parent: 150 against a parent of 100 gives 50.
		/// With no parent, the full power is returned.
		/// </summary>
		public long GetAdditionalUpgradePower(UpgradeRef upgrade)
		{
			long power = upgrade.power;
			UpgradeRef parent = GetParent(upgrade);
			if (parent != null)
			{
				power -= parent.power;
			}
			return power;
		}

		public long GetAdditionalUpgradeEvolvePower(UpgradeRef upgrade)
		{
			long evolvePower = upgrade.evolvePower;
			UpgradeRef parent = GetParent(upgrade);
			if (parent != null)
			{
				evolvePower -= parent.evolvePower;
			}
			return evolvePower;
		}

		public void TrackUpgradesInTutorial()
		{
			// OnBaseUpgradeBought receives messages, and adds upgrades, only after this call.
			GameMessenger.Get<MessageBaseUpgradeBought>().Subscribe(this);
		}

		public void Release()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public StoreItemRef GetStoreItemForUpgrade(UpgradeRef upgradeRef)
		{
			return GetStoreItemForUpgrade((string)upgradeRef.id);
		}

		public WatchdogItem GetWatchdogItem(InternedString upgradeId)
		{
			StoreItemRef storeItemForUpgrade = GetStoreItemForUpgrade((string)upgradeId);
			return GetWatchdogItem(storeItemForUpgrade, null);
		}

		public WatchdogItem GetWatchdogItem(StoreItemRef sItem, UpgradeRef upgradeRef)
		{
			return Env.watchdog.GetItem((string)GetWatchdogItemId(sItem, upgradeRef));
		}

		public InternedString GetWatchdogItemId(StoreItemRef sItem, UpgradeRef upgradeRef)
		{
			return sItem.id;
		}

		public IEnumerable<UpgradeRef> GetRefs()
		{
			if (_allUpgrades == null)
			{
				// Base upgrades whose upgradable_item_id equals this base's Id, sorted by their
				// order field.
				_allUpgrades = Env.play.reference.GetAll<BaseUpgradeRef>().Where((BaseUpgradeRef r) => r.upgradable_item_id.Equals(Id)).Cast<UpgradeRef>()
					.OrderBy((UpgradeRef u) => u.order)
					.ToList();
			}
			return _allUpgrades;
		}

		public UpgradeRequirementsRef GetUpgradeRequirementsForCurrentTier()
		{
			return GetUpgradeRequirementsForTier(UpgradeTier);
		}

		public UpgradeRequirementsRef GetUpgradeRequirementsForTier(int tier)
		{
			// First throws if no upgrade has the given tier.
			return GetRefs().First((UpgradeRef r) => r.tier == tier).GetUpgradeRequirements();
		}

		public UpgradeRef GetTierUpgradeRef()
		{
			// Called to fill _allUpgrades before that field is searched directly.
			GetRefs();
			// Returns the tier-raising upgrade for the current tier, or null if there is none.
			return _allUpgrades.Find((UpgradeRef u) => u.tier == UpgradeTier && u.parameter_id == UpgradeType.base_parameter_tier);
		}

		public double GetValue(UpgradeType parameter_type)
		{
			return GetValue(parameter_type, GetUpgrades(parameter_type));
		}

		public string GetTitleLocalizedName(UpgradeType parameter_type)
		{
			return GetLocalizedName(parameter_type);
		}

		public string GetLocalizedName(UpgradeType parameter_type)
		{
			// Parameter rows are looked up by the enum's name; a missing row gives an empty name.
			BaseParameterRef baseParameterRef = Env.play.reference.Get<BaseParameterRef>((InternedString)parameter_type.ToString());
			return (baseParameterRef == null) ? string.Empty : Strings.GetString(baseParameterRef.lid);
		}

		public bool IsInfinityParameter(UpgradeType parameter_type)
		{
			return false;
		}

		public string RoomSetId
		{
			get
			{
				return _roomSetId;
			}
		}

		public string GetIconPath()
		{
			return GetBaseInfoRef().iconPath;
		}

		public void AddUpgrade(BaseUpgradeRef upgrade)
		{
			_upgrades.Add(upgrade);
		}

		public void TryShowEndUpgradedScreen(BaseUpgradeRef upgrRef)
		{
			// Only economy upgrades that carry extra parameters can open the completion dialog.
			if (upgrRef.upgradeParameters == null || upgrRef.parameter_id != UpgradeType.base_parameter_economy)
			{
				return;
			}
			UpgradeRef parent = GetParent(upgrRef);
			List<UpgradeCompletedWideDialog.UpgradedParameter> list = new List<UpgradeCompletedWideDialog.UpgradedParameter>();
			foreach (UpgradeRef.AdditionalUpgradeParameter addi in upgrRef.upgradeParameters)
			{
				// Steal cap entries are left out of the dialog.
				if (addi.a_parameter_id != UpgradeType.base_parameter_steal_cap)
				{
					double currentResult = addi.a_parameter_value;
					double lastResult = 0.0;
					if (parent != null && parent.upgradeParameters != null)
					{
						// The previous value is the parent's entry for the same parameter id; with
						// no parent it stays 0.
						lastResult += parent.upgradeParameters.Find((UpgradeRef.AdditionalUpgradeParameter p) => p.a_parameter_id == addi.a_parameter_id).a_parameter_value;
					}
					if (currentResult != lastResult)
					{
						// Both values are shown on top of the initial value and truncated to long:
						// initial 100, current 50 and parent 30 show 130 going to 150.
						double initialValue = GetInitialValue(addi.a_parameter_id);
						UpgradeCompletedWideDialog.UpgradedParameter upgradedParameter = new UpgradeCompletedWideDialog.UpgradedParameter
						{
							p_name = GetLocalizedName(addi.a_parameter_id),
							p_val_curr = (long)(initialValue + currentResult),
							p_val_last = (long)(initialValue + lastResult)
						};
						list.Add(upgradedParameter);
					}
				}
			}
			// The dialog opens only if at least one parameter changed.
			if (list.Count > 0)
			{
				UpgradeCompletedWideDialog.Create(list);
			}
		}

		public StoreItemRef GetStoreItemForUpgrade(string upgrade_id)
		{
			return Env.play.rules.GetStoreItemOf((InternedString)upgrade_id);
		}

		public void OnBaseUpgradeBought(BaseUpgradeRef baseUpgrade)
		{
			AddUpgrade(baseUpgrade);
		}

		public static string GetUpgradeIconPath(int tier)
		{
			return GetBaseInfoRef(tier).upgradeIconPath;
		}

		private static BaseInfoRef GetBaseInfoRef(int tier)
		{
			return Env.play.reference.GetAll<BaseInfoRef>().Find((BaseInfoRef b) => b.tier == tier);
		}

		private BaseInfoRef GetBaseInfoRef()
		{
			return GetBaseInfoRef(UpgradeTier);
		}

		/// <summary>
		/// The merged upgrade adds its value only when it belongs to the requested parameter.
		/// </summary>
		private double GetValue(UpgradeType parameter_type, BaseUpgradeRef upgradeRef)
		{
			double value = GetInitialValue(parameter_type);
			if (upgradeRef.parameter_id == parameter_type)
			{
				value += upgradeRef.parameter_value;
			}
			return value;
		}

		private double GetInitialValue(UpgradeType parameter_type)
		{
			// The tier parameter returns 1 here; reading UpgradeTier below would otherwise call
			// back into GetValue for the tier and recurse without end.
			if (parameter_type == UpgradeType.base_parameter_tier)
			{
				return 1.0;
			}
			double initialValue = 0.0;
			BaseInitialParameterRef initialParameter;
			if (_initialParameters.TryGetValue(parameter_type, out initialParameter))
			{
				// Initial rows depend on the tier and are evaluated at the current UpgradeTier.
				initialValue += (double)initialParameter.GetValueForTier(UpgradeTier);
			}
			switch (parameter_type)
			{
			case UpgradeType.base_parameter_player_health:
			// Player health also adds the selected level's health, or the rules' player level
			// health when no level was selected.
			return initialValue + ((_playerLevelRef != null) ? _playerLevelRef.level_health : Env.play.rules.GetPlayerLevelRef().level_health);
			default:
				return initialValue;
			}
		}

		private BaseUpgradeRef GetUpgrades(UpgradeType parameter_type)
		{
			// Builds a new aggregate on each call for the requested parameter and feeds every
			// owned upgrade through BaseUpgradeRef.Add. parent_levels_count starts at -1 and is
			// raised to 0 if it is still negative afterwards.
			BaseUpgradeRef baseUpgradeRef = new BaseUpgradeRef();
			baseUpgradeRef.parameter_id = parameter_type;
			baseUpgradeRef.parent_levels_count = -1;
			foreach (BaseUpgradeRef upgrade in _upgrades)
			{
				baseUpgradeRef.Add(upgrade);
			}
			if (baseUpgradeRef.parent_levels_count < 0)
			{
				baseUpgradeRef.parent_levels_count = 0;
			}

			return baseUpgradeRef;
		}
	}
}
