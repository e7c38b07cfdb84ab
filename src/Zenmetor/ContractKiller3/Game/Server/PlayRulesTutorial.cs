/*
 * Applies the side effects tied to tutorial steps and resolves the tutorial's weapon and upgrade
 * ids from string parameters in the reference data. SetStep looks the step up in a fixed table,
 * runs its action if there is one, and then records the step as current; steps missing from the
 * table are only recorded. Each action either buys an item through PlayRules, spending currency
 * and updating inventory, or replaces the whole game state with one built by GameStateFactory.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public static class PlayRulesTutorial
    {
        #region PARAMETRIZED VALUES

        /// <summary>
        /// These are the keys of reference string parameters that hold the ids of the tutorial's
        /// weapons and upgrades. The getters below read them through RefUtils.GetString.
        /// </summary>
        private const string ASSAULT_WEAPON_PARAM_ID = "tutorial_assault_id";
        private const string HEAVY_WEAPON_PARAM_ID = "tutorial_heavy_id";
        private const string TESLA_WEAPON_PARAM_ID = "tutorial_tesla_id";        
        private const string WEAPON_FOR_UPGRADE_PARAM_ID = "tutorial_weapon_for_upgrade";
        private const string WEAPON_UPGRADE_PARAM_ID = "tutorial_weapon_upgrade";
        private const string BASE_UPGRADE_PARAM_ID = "tutorial_base_upgrade";

        /// <summary>
        /// Maps the steps that have side effects to their handlers. SetStep uses TryGetValue, so
        /// adding an entry here is enough to attach an action to a step.
        /// </summary>
        private static readonly Dictionary<TutorialData.Step, Action<PlayRules>> TutorialStepActions =
            new Dictionary<TutorialData.Step, Action<PlayRules>>()
            {
                { TutorialData.Step.After_Mission_001_WithAssault, After_Mission_001_WithAssault },
                { TutorialData.Step.After_Mission_003_WithUpgrade, After_Mission_003_WithUpgrade },
                { TutorialData.Step.BaseWithUpgrade, BaseWithUpgrade },
                { TutorialData.Step.Cheat_BeforePVP, Cheat_BeforePVP },
                { TutorialData.Step.Cheat_All, Cheat_All }
            };

        #endregion

        #region LOGGER

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Tutorial.PlayRulesTutorial");
            }
        }

        #endregion

        public static void SetStep(PlayRules rules, TutorialData.Step tutorialStep)
        {
            Action<PlayRules> tutorialAction;
            if (TutorialStepActions.TryGetValue(tutorialStep, out tutorialAction))
            {
                tutorialAction(rules);
            }

            // Reads rules.gameState only after the action has run, so any game state the action
            // assigned is the one that receives the step.
            rules.gameState.TutorialData.SetCurrentStep(tutorialStep);
        }

        public static string GetAssaultWeaponId(IReference reference)
        {
            return RefUtils.GetString(reference, ASSAULT_WEAPON_PARAM_ID);
        }

        public static string GetHeavyWeaponId(IReference reference)
        {
            return RefUtils.GetString(reference, HEAVY_WEAPON_PARAM_ID);
        }

        public static string GetTeslaWeaponId(IReference reference)
        {
            return RefUtils.GetString(reference, TESLA_WEAPON_PARAM_ID);
        }

        public static string GetWeaponForUpgrade(IReference reference)
        {
            return RefUtils.GetString(reference, WEAPON_FOR_UPGRADE_PARAM_ID);
        }

        public static string GetWeaponUpgrade(IReference reference)
        {
            return RefUtils.GetString(reference, WEAPON_UPGRADE_PARAM_ID);
        }

        /// <summary>
        /// Resolves the parameter to an id first and then fetches the typed ref with that id; the
        /// upgrade getters use the same two-step lookup.
        /// </summary>
        public static PlayerWeaponRef GetWeaponForUpgradeRef(IReference reference)
        {
            return reference.Get<PlayerWeaponRef>(GetWeaponForUpgrade(reference));
        }

        public static WeaponUpgradeRef GetWeaponUpgradeRef(IReference reference)
        {
            return reference.Get<WeaponUpgradeRef>(GetWeaponUpgrade(reference));
        }

        public static string GetBaseUpgrade(IReference reference)
        {
            return RefUtils.GetString(reference, BASE_UPGRADE_PARAM_ID);
        }

        public static BaseUpgradeRef GetBaseUpgradeRef(IReference reference)
        {
            return reference.Get<BaseUpgradeRef>(GetBaseUpgrade(reference));
        }

        #region INTERNAL METHODS

        private static void After_Mission_001_WithAssault(PlayRules rules)
        {
            BuyWeapon(rules, GetAssaultWeaponId(rules.reference));
        }

        private static void After_Mission_003_WithUpgrade(PlayRules rules)
        {
            BuyWeaponUpgradeForSC(rules, GetWeaponForUpgradeRef(rules.reference), GetWeaponUpgradeRef(rules.reference));
        }

        private static void BaseWithUpgrade(PlayRules rules)
        {
            BuyBaseUpgradeForTC(rules, GetBaseUpgradeRef(rules.reference));
        }

        private static void Cheat_BeforePVP(PlayRules rules)
        {
            rules.AssignGameState(GameStateFactory.CreateCheatedTutorial_BeforePVP(rules.reference));
        }

        private static void Cheat_All(PlayRules rules)
        {
            rules.AssignGameState(GameStateFactory.CreateCheatedTutorial_All(rules.reference));
        }

        private static void AddWeapon(PlayRules rules, string weaponId)
        {
            rules.gameState.Inventory.AddWeapon(weaponId);
            rules.EquipWeapon(weaponId);
        }

        private static void BuyWeapon(PlayRules rules, string weaponId)
        {
            // item_id is compared as an InternedString, so the weapon id is wrapped once outside
            // the predicate rather than for every item checked.
            var internedWeaponId = new InternedString(weaponId);
            var storeItem = rules.reference.GetAll<StoreItemRef>().Find((StoreItemRef item) => { return item.item_id == internedWeaponId; });
            // Pays the full price in the store item's main currency, and only then grants and
            // equips the weapon.
            var currency = storeItem.GetMainPriceCurrency();
            var price = PlayRules.GetPrice(storeItem, currency);
            rules.ConsumeCurrency(storeItem, currency, price, null, null, EventSource.None);

            AddWeapon(rules, weaponId);
        }

        private static void BuyWeaponUpgradeForSC(PlayRules rules, PlayerWeaponRef weapon, UpgradeRef upgrade)
        {
            // The player's current SC balance is passed as the cap for ConsumeCurrency; the base
            // upgrade path does the same with TC.
            var SC = rules.GetCurrencyRules().GetSCCurrency();

            ConsumeCurrency(rules, weapon, upgrade, SC, rules.GetCurrencyRules().GetCurrencyAmount(SC.id));
            // Weapon upgrades are applied to the weapon's own id. Base upgrades instead use the
            // upgrade's upgradable_item_id, because no item ref is passed for them.
            rules.gameState.Inventory.ChangeUpgrade(weapon.id, upgrade.parameter_id, upgrade.id);
        }

        private static void BuyBaseUpgradeForTC(PlayRules rules, UpgradeRef upgrade)
        {
            var TC = rules.GetCurrencyRules().GetTCCurrency();

            ConsumeCurrency(rules, null, upgrade, TC, rules.GetCurrencyRules().GetCurrencyAmount(TC.id));
            rules.gameState.Inventory.ChangeUpgrade(upgrade.upgradable_item_id, upgrade.parameter_id, upgrade.id);
        }

        private static void ConsumeCurrency(PlayRules rules, EntityRef upgradableItem, UpgradeRef upgrade, CurrencyRef currency, long playerMoney)
        {
            StoreItemRef storeItemRef = null;
            // Weapon upgrades are priced per weapon, so their store item is found from the weapon
            // and upgrade pair; any other upgrade is found by its own id.
            if (upgrade is WeaponUpgradeRef)
            {
                storeItemRef = rules.GetStoreItemForWeaponUpgrade(upgradableItem as PlayerWeaponRef, upgrade as WeaponUpgradeRef);
            }
            else
            {
                storeItemRef = rules.GetStoreItemOf(upgrade.id);
            }
            var currencyToConsume = PlayRules.GetPrice(storeItemRef, currency.id);
            // Clamps the charge to the player's balance. With a price of 500 and a balance of 300,
            // 300 is consumed, and the caller still applies the upgrade.
            if (currencyToConsume > playerMoney) currencyToConsume = playerMoney;

            rules.ConsumeCurrency(storeItemRef, currency.id, currencyToConsume, upgrade, upgradableItem, EventSource.None);
        }
        
        /// <summary>
        /// Reads the mission id from the given parameter key and adds it to the player's completed
        /// missions.
        /// </summary>
        private static void CompleteMission(PlayRules rules, string tutorialMissionParamId)
        {
            var missionId = RefUtils.GetString(rules.reference, tutorialMissionParamId);
            rules.gameState.PlayerData.CompletedMissions.Add(missionId);
        }

        #endregion
    }
}
