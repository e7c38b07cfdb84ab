/*
 * Tracks how much supply has built up for the player's equipped base and whether the vault can
 * take more. StartUp seeds the count from saved player data and caches caps and rates through
 * UpdateBaseDescriptor. Update then polls the rules about once a second while outside gameplay and
 * not blocked, and sends MessageSupplyChanged when the value moves. PauseServiceOnWaitingCollect
 * halts polling until Collect reloads the saved count and re-arms an immediate check.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Services;

namespace Services
{
    public class SupplyCollector : Service
    {
        public double collectedCount
        {
            get { return _suppliedCheckedCount; }
        }

        /// <summary>
        /// Fraction of the cap filled; for example, 30 collected against a cap of 120 gives 0.25.
        /// </summary>
        public float supplyPercent
        {
            get { return (float)_suppliedCheckedCount / (float)_cachedGenerationCap; }
        }

        public double supplyRestoreSpeed
        {
            get { return _baseDescriptor.tc_generation_per_hour; }
        }

        public double supplyCap
        {
            get { return _cachedGenerationCap; }
        }

        public double maxVaultForSupply
        {
            get { return _cachedVaultCap; }
        }

        public bool full
        {
            get { return _suppliedCheckedCount >= _cachedGenerationCap; }
        }

        public bool isVaultFull
        {
            get { return _cachedVaultCap <= Env.play.rules.GetCurrencyRules().GetCurrencyAmount(_vaultCurrency); }
        }

        /// <summary>
        /// Collecting needs some supply and room in the vault, meaning the vault currency held must
        /// be strictly below the vault cap.
        /// </summary>
        public bool canCollect
        {
            get { return _suppliedCheckedCount > 0 && _cachedVaultCap > Env.play.rules.GetCurrencyRules().GetCurrencyAmount(_vaultCurrency); }
        }

        public override void StartUp()
        {
            base.StartUp();
            _vaultCurrency = Env.play.rules.GetCurrencyRules().GetVaultCurrency();
            _suppliedCheckedCount = Env.play.rules.gameState.PlayerData.SupplyCountNew;
            UpdateBaseDescriptor();
        }

        public override void ShutDown()
        {
            _vaultCurrency = null;
            base.ShutDown();
        }

        public override void Update()
        {
            if (GameplayController.isGameplayActive)
            {
                return;
            }
            base.Update();

            if(!SkipUpdate())
            {
                if (_rarely.DoEvery(1f))
                {
                    UpdateSupply();
                }
            }

            // Time keeps accumulating while polling is skipped, so a query runs on the first tick
            // after the block clears once the interval has passed.
            _timeFromLastCheck += Env.realTime.Delta;
        }

        public override void OnApplicationPause(bool pause)
        {
            base.OnApplicationPause(pause);
            if (!pause)
            {
                // Returning from pause makes the next poll query the rules at once rather than
                // wait out the interval.
                _timeFromLastCheck = float.MaxValue;
            }
        }
        
        /// <summary>
        /// Polling is blocked while a collect is pending or in progress, during gameplay, at the
        /// cap, or without a valid server time.
        /// </summary>
        bool SkipUpdate()
        {
            if (_waitCollect)
            {
                return true;
            }
            if (Env.play.collectingSupplyInProcess)
            {
                return true;
            }
            if (GameplayController.Present)
            {
                return true;
            }
            if (full)
            {
                return true;
            }

            if (!Env.serverTime.HasValidServerTime)
            {
                return true;
            }
            
            return false;
        }

        private void UpdateSupply()
        {
            // _timeBoard is the number of seconds per generated unit, so with 60 units per hour
            // the rules are queried only after more than 60 seconds since the last check.
            if (_timeFromLastCheck > _timeBoard)
            {
                var supply = Env.play.rules.GetAvailableSupply(Env.serverTime.UtcNow, _cachedGenerationSpeed, _cachedGenerationCap);

                if (supply != _suppliedCheckedCount)
                {
                    _suppliedCheckedCount = supply;
                    GameMessenger.Get<MessageSupplyChanged>().Send();

                }

                // The counter restarts at the seconds since the last collect on the server clock,
                // so once that exceeds _timeBoard every later tick queries again.
                _timeFromLastCheck = (float) (Env.serverTime.UtcNow - Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply).TotalSeconds;
            }
        }

        public void PauseServiceOnWaitingCollect()
        {
            _waitCollect = true;
        }

        public void Collect()
        {
            _waitCollect = false;
            UpdateSupplyCount();
            GameMessenger.Get<MessageSupplyChanged>().Send();
        }

        public void UpdateBaseDescriptor()
        {
            _baseDescriptor = Env.play.GetEquippedBaseDescriptor();
            UpdateSupplyCount();
            // With tc_generation_per_hour of 120, this gives 3600 / 120 = 30 seconds between
            // checks.
            _timeBoard = (float) (3600f / _baseDescriptor.tc_generation_per_hour);
            _cachedGenerationCap = Env.play.rules.GetSupplyCap();
            _cachedGenerationSpeed = Env.play.rules.GetSupplyGenerationSpeed();
            _cachedVaultCap = _baseDescriptor.vault_cap;
            // Caps and rates are cached here, so a base change must call this again before the
            // getters and polling see the new values.
            GameMessenger.Get<MessageBaseUpgraded>().Send();
        }

        public void UpdateSupplyCount()
        {
            _suppliedCheckedCount = Env.play.rules.gameState.PlayerData.SupplyCountNew;
            
            // MaxValue makes the next allowed poll query the rules immediately.
            _timeFromLastCheck = float.MaxValue;
        }

        private float _timeBoard = 1f;
        private double _suppliedCheckedCount = 0;
        private float _timeFromLastCheck;
        private DoRarely _rarely = new DoRarely();
        private bool _waitCollect = false;
        private string _vaultCurrency;
        private BaseDescriptor _baseDescriptor;

        private double _cachedGenerationSpeed;
        private double _cachedGenerationCap;
        private double _cachedVaultCap;
    }
}
