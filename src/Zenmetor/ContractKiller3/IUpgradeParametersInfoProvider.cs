/*
 * Two upgrade contracts for display and purchase. IUpgradableParameterInfoProvider extends
 * IParameterInfoProvider with an upgradable item's id, tiers and reference, display strings and
 * icon, bottom board category, upgrade refs and requirements, watchdog and store item lookups, and
 * Buy. IUpgradeParametersInfoProvider describes an upgrade's parameters by index.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using System.Collections.Generic;
using Server = Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public interface IUpgradableParameterInfoProvider : IParameterInfoProvider
	{
		InternedString Id { get; }

		int UpgradeTier { get; }

		/// <summary>
		/// UpgradeTier is an int while Tier is a float.
		/// </summary>
		float Tier { get; }

		IUpgradableRef Ref { get; }

		string GetLocalizedName();

		string GetCategoryName();

		string GetUpgradeScreenName();

		string GetUpgradeScreenTitle();

		string GetPowerName();

		string GetTierName();

		bool CanShowLastTierUpgrades();

		string GetUpgradeParameterShortName(UpgradeType parameter_type);

		string GetUpgradeIconPath();

		void ModifyUpgradeIcon(GameObject go);

		UpgradeRef GetParent(UpgradeRef upgrade);

		long GetAdditionalUpgradePower(UpgradeRef upgrade);

		BottomBoard.Category BottomBoardCategory { get; }

		IEnumerable<UpgradeRef> GetRefs();

		UpgradeRequirementsRef GetUpgradeRequirementsForCurrentTier();

		/// <summary>
		/// Requirements can be asked for the current tier or for any tier number.
		/// </summary>
		UpgradeRequirementsRef GetUpgradeRequirementsForTier(int tier);

		UpgradeRef GetTierUpgradeRef();

		Server.WatchdogItem GetWatchdogItem(InternedString upgradeId);

		/// <summary>
		/// Watchdog lookups take either an upgrade id or a store item paired with an upgrade.
		/// </summary>
		Server.WatchdogItem GetWatchdogItem(StoreItemRef sItem, UpgradeRef upgrade);

		InternedString GetWatchdogItemId(StoreItemRef sItem, UpgradeRef upgrade);

		StoreItemRef GetStoreItemForUpgrade(UpgradeRef upgradeRef);

		/// <summary>
		/// Buy reports completion through finishBuy rather than by returning a value.
		/// </summary>
		void Buy(UpgradeRef upgrade, StoreItemRef item, string currency, long price, bool withConversion, System.Action finishBuy);

		void Release();
	}

	public interface IUpgradeParametersInfoProvider
	{
		int GetParametersCount();

		string GetParameterName(int index);

		string GetParameterValue(int index);

		float GetParameterProgress(int index);

		string GetParameterValueAfterUpgrade(int index);
	}
}
