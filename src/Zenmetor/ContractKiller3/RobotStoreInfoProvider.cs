/*
 * Supplies the robot store screen with live data for one robot store item: name, lock state,
 * power, tier, shield parameters, evolve parts, price and redirect. The constructor picks up robot
 * rules from Env.play when a game state exists, and Init must then be called with a store item
 * whose item is a RobotRef. Init and every finished evolve run UpdateEvolveParams, which caches
 * the current, next and maximum evolve levels and the store item that prices the next evolve.
 * Upgrade buys that evolve item and, after EvolveRobot completes, refreshes the cache and raises
 * itemChanged.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class RobotStoreInfoProvider : IUserLevelProvider, IUpgradeParametersInfoProvider,
        StoreScreenContentRobo.IInfoProvider
    {
        private ClientRobotRules _clientRobotRules;
        private RobotRules _roboRules;

        private StoreItemRef _storeItemRef;
        private StoreItemRef _evolveStoreItem;

        private RobotRef _robotRef;
        private RobotEvolveRef _curEvolveRef;
        private RobotEvolveRef _maxEvolveRef;

        private GuardRef _nxtGuardRef;
        private GuardRef _maxGuardRef;

        private System.Action _redirectAction;
        private string _redirectText;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event System.Action itemChanged = () => { };

        public RobotStoreInfoProvider()
        {
            // Without a game state both rule objects stay null, and UpdateEvolveParams
            // dereferences both, so Init needs them set.
            if (Env.play != null && Env.play.rules != null && Env.play.rules.gameState != null)
            {
                _clientRobotRules =
                    new ClientRobotRules(Env.play.rules.gameState, Env.play.reference);
                
                _roboRules = Env.play.rules.GetRobotRules();
            }
        }

        public void Init(StoreItemRef storeItemRef)
        {
            _storeItemRef = storeItemRef;
            // The as cast yields null for a store item that is not a robot.
            _robotRef = _storeItemRef.item as RobotRef;
            
            UpdateEvolveParams();

            // Fills the redirect text and action from the store item.
            StoreScreenContent.GetRedirectInfo(_storeItemRef, out _redirectText, out _redirectAction);
        }

        #region IUserLevelProvider

        public int GetUserLevel()
        {
            return Env.play.GetUserLevel();
        }

        public int GetUserClanLevel()
        {
            return Env.play.GetUserClanLevel();
        }

        #endregion

        #region IUpgradeParametersInfoProvider

        public int GetParametersCount()
        {
            return 3;
        }

        public string GetParameterName(int index)
        {
            switch (index)
            {
                case 0:
                    return Strings.GetString("LID_ROBOT_SHIELD_STRENGTH");
                case 1:
                    return Strings.GetString("LID_ROBOT_SHIELD_REGENERATION");
                case 2:
                    return Strings.GetString("LID_ROBOT_SHIELD_DELAY");
            }

            // Indices outside 0 to 2 get placeholder text.
            return "N/A param name";
        }

        public string GetParameterValue(int index)
        {
            return GetParameterValueString(_curEvolveRef.guardRef, index);
        }

        public float GetParameterProgress(int index)
        {
            // With no maximum evolve level, progress is shown as full.
            if (_maxGuardRef == null)
            {
                return 1;
            }

            switch (index)
            {
                case 0:
                    var current = GetShieldCapacity(_curEvolveRef.guardRef);
                    var max = GetShieldCapacity(_maxGuardRef);

                    // Ratio of current to maximum; for example, capacity 500 against 2000 gives
                    // 0.25.
                    return current / max;
                case 1:
                    var current2 = GetShieldRecoverySpeed(_curEvolveRef.guardRef);
                    var max2 = GetShieldRecoverySpeed(_maxGuardRef);

                    return current2 / max2;
                case 2:
                    var current3 = GetShieldRecoveryDelay(_curEvolveRef.guardRef);
                    var max3 = GetShieldRecoveryDelay(_maxGuardRef);

                    return current3 / max3;
            }

            return 0;
        }

        public string GetParameterValueAfterUpgrade(int index)
        {
            if (_nxtGuardRef == null)
            {
                return string.Empty;
            }

            // Compares the next evolve level's guard with the current one for the same parameter.
            float diff = GetParameterValue(_nxtGuardRef, index) - GetParameterValue(_curEvolveRef.guardRef, index);
            // Changes too small to show are hidden; decreases are shown with a "-" sign.
            if (Mathf.Abs(diff) < float.Epsilon)
            {
                return string.Empty;
            }
            
            // Example: a delay of 3 now and 2.5 next gives a diff of -0.5, so "-" is prefixed to
            // the formatted absolute value 0.5.
            return string.Format("{0}{1}", diff > 0 ? "+" : "-", UIUtil.ToShortString(Mathf.Abs(diff)));
        }

        public string GetRedirectText()
        {
            return _redirectText;
        }

        #endregion

        #region StoreScreenContentRobo.IInfoProvider

        public Model.IStoreItemPriceInfoProvider GetItemPrice()
        {
            // The price info is the store item for the current evolve level, refreshed on each
            // UpdateEvolveParams.
            return _evolveStoreItem;
        }

        public string GetItemName()
        {
            return Strings.GetString(_robotRef.lid);
        }

        public bool IsItemLocked()
        {
            return Env.play.rules.GetRobotRules().IsRobotLocked(_robotRef.id);
        }

        public long GetItemPower()
        {
            return Env.play.GetShownPower(_robotRef);
        }

        public long GetItemMaxPower()
        {
            return _maxEvolveRef != null ? _maxEvolveRef.power : 0;
        }

        public float GetItemTier()
        {
            // Levels count from 0 and tiers from 1, so level 0 shows as tier 1; with no evolve
            // data the tier is 0.
            return _curEvolveRef != null ? _curEvolveRef.level + 1 : 0;
        }

        public GameObject GetItemIconPrefab()
        {
            // Returns null when the loaded resource is not a GameObject.
            return Utils.Load(_robotRef.storeBannerPrefab) as GameObject;
        }

        public string GetAbilityDescription()
        {
            // This is an explicit cast, so a template of another type throws; a template without
            // an ability gives an empty description.
            GuardTemplateRef guardTemplateRef = (GuardTemplateRef) _curEvolveRef.guardRef.template_ref;
            return guardTemplateRef.ability_ref == null
                ? string.Empty
                : Strings.GetString(guardTemplateRef.ability_ref.lid);
        }

        public long GetPartsCount()
        {
            // Parts are the owned count minus one, never below 0: 3 owned gives 2 and 0 owned
            // gives 0.
            return System.Math.Max(
                Env.play.rules.gameState.Inventory.GetRobotCount(_robotRef.id) - 1, 0);
        }

        public long GetRequiredPartsCountForEvolve()
        {
            // The requirement uses the same minus-one rule: itemsToEvolveCount 5 needs 4 parts,
            // and 0 or 1 needs 0.
            return _curEvolveRef != null ? System.Math.Max(0, _curEvolveRef.itemsToEvolveCount - 1) : 0;
        }

        public void Upgrade(string currency)
        {
            // The price for the chosen currency is read from the evolve store item cached at the
            // last UpdateEvolveParams.
            long price = PlayRules.GetPrice(_evolveStoreItem, currency);
            Env.play.TryToBuy(
                _evolveStoreItem,
                currency,
                price,
                true,
                (itm, cur, prc, cnv) =>
                    Env.play.EvolveRobot(_robotRef, itm, cur, prc, cnv, () =>
                    {
                        UpdateEvolveParams();
                        itemChanged();
                    }),
                null,
                false);
        }

        public void Redirect()
        {
            // Runs the action captured from the redirect info in Init.
            LangUtils.InvokeEvent(_redirectAction);
        }

        #endregion
        
        private void UpdateEvolveParams()
        {
            // The current level comes from the game-state rules, and the next and maximum levels
            // from the client rules; next and maximum may be null, and their guards are then null
            // as well.
            _curEvolveRef = _roboRules.GetCurEvolveRef(_robotRef.id);
            
            var nxtEvolveRef = _clientRobotRules.GetNxtEvolveRef(_robotRef); 
            _maxEvolveRef = ClientRobotRules.GetMaxEvolveRef(_robotRef);

            _nxtGuardRef = nxtEvolveRef == null ? null : nxtEvolveRef.guardRef;
            _maxGuardRef = _maxEvolveRef == null ? null : _maxEvolveRef.guardRef;

            // Looks up the store item of the current evolve level, which Upgrade buys and
            // GetItemPrice exposes.
            _evolveStoreItem = Env.play.rules.GetStoreItemOf(_curEvolveRef.id);
        }

        private string GetParameterValueString(GuardRef thisRef, int index)
        {
            float value = GetParameterValue(thisRef, index);

            // Capacity is shown as a short number, while speed and delay pass the float value to
            // localized format strings.
            switch (index)
            {
                    case 0:
                        return UIUtil.ToShortString(GetShieldCapacity(thisRef));
                    case 1:
                        return Strings.GetStringFormat("LID_PER_SECOND_PARAM", value);
                    case 2:
                        return Strings.GetStringFormat("LID_SECONDS_PARAM", value);
            }

            return "N/A param value";
        }

        /// <summary>
        /// Raw numeric form shared by the display strings, the progress ratios and the upgrade
        /// difference; unknown indices give 0.
        /// </summary>
        private float GetParameterValue(GuardRef thisRef, int index)
        {
            switch (index)
            {
                case 0:
                    return GetShieldCapacity(thisRef);
                case 1:
                    return GetShieldRecoverySpeed(thisRef);
                case 2:
                    return GetShieldRecoveryDelay(thisRef);
            }

            return 0;
        }

        private float GetShieldCapacity(DefensiveUnitRef thisRef)
        {
            return thisRef.robot_shield_capacity;
        }

        private float GetShieldRecoverySpeed(DefensiveUnitRef thisRef)
        {
            float baseN = thisRef.robot_shield_recovery_base_n;
            float myDistortion = 1;
            // Distortion is set to 1 and clamped, so the result is baseN times (1 - coef): baseN
            // 10 with coef 0.2 gives 8.
            myDistortion = Mathf.Clamp01(myDistortion);
            float curShieldRecoveryBaseN =
                baseN * (1f - (myDistortion * Env.play.playConsts.robotShieldDistortionCoefN));
            
            return curShieldRecoveryBaseN;
        }

        private float GetShieldRecoveryDelay(DefensiveUnitRef thisRef)
        {
            return thisRef.robot_shield_recovery_delay_sec;
        }
    }
}
