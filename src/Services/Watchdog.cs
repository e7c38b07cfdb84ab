/*
 * Counts down expiry timers for the watchdog items in game state. UpdateWatchers or AddWatcher
 * store each item's seconds until ExpirationTime, and Update subtracts elapsed real time about
 * once a second. A timer that reaches zero removes its item from game state, calls
 * FinishWatchdogForItem and sends MessageWatchdogItemExpired with the item id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class Watchdog : Service
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() { SetLoggerName("GlobalLogger.Watchdog"); }
        }


        private Dictionary<string, float> _watchers = new Dictionary<string, float>();
        private DoRarely _timerDoRarely = new DoRarely();
        private float _lastSyncTime = 0;

        public WatchdogItem GetItemOfType(Type itemType)
        {
            foreach (var item in Env.play.rules.gameState.WatchdogItems)
            {
                var descriptor = Env.play.reference.Get<EntityRef>(item.Id);
                // This matches the exact runtime type of the item's reference entry, so a subclass
                // of itemType does not match.
                if (descriptor.GetType() == itemType)
                {
                    return item;
                }
            }
            return null;
        }

        public WatchdogItem GetItem(string id)
        {
            return Env.play.rules.gameState.WatchdogItems.Find(w => w.Id == id);
        }

        public void UpdateWatchers(List<WatchdogItem> items, DateTime now)
        {
            _watchers.Clear();

            foreach (var item in items)
            {
                AddWatcher(item, now);
            }
            // Resetting the sync time makes the next tick subtract only the time that passed after
            // these fresh values were stored.
            _lastSyncTime = Env.realTime.SinceStartup;
        }

        public void AddWatcher(WatchdogItem item, DateTime now)
        {
            // An expiry 90 seconds after now stores 90. An expiry already past stores a negative
            // value, which is removed on the next tick.
            _watchers[item.Id] = (float)(item.ExpirationTime - now).TotalSeconds;
        }

        public float GetSecondsToEndWatchdog(string itemId)
        {
            // Unknown ids report 0 seconds left.
            if (_watchers.ContainsKey(itemId)) return _watchers[itemId];
            return 0;
        }
        #region Unity

        public override void StartUp()
        {
            base.StartUp();
        }

        public override void ShutDown()
        {
            base.ShutDown();
        }

        public override void Update()
        {
            base.Update();

            if (_timerDoRarely.DoEvery(1f))
            {
                float now = Env.realTime.SinceStartup;
                // Keys are copied to a list because entries are removed from the dictionary inside
                // the loop.
                var watchers = Enumerable.ToList(_watchers.Keys);
                for (var i = 0; i < watchers.Count; ++i)
                {
                    var itemId = watchers[i];

                    if (Env.play.rules.gameState.WatchdogItems.Find(wd => wd.Id == watchers[i]) != null)
                    {
                        _watchers[itemId] -= (now - _lastSyncTime);
                        if (_watchers[itemId] <= 0f)
                        {
                            Remove(itemId);
                        }
                    }
                    else
                    {
                        // An item no longer in game state loses its timer with no expiry message
                        // and no finish call.
                        _watchers.Remove(itemId);
                    }
                }

                _lastSyncTime = now;
            }
        }

        private void Remove(string itemId)
        {
            var item = Env.play.rules.gameState.WatchdogItems.Find(wd => wd.Id == itemId);
            _watchers.Remove(itemId);
            if (item != null)
            {
                Env.play.rules.gameState.WatchdogItems.Remove(item);
                Env.play.FinishWatchdogForItem(item);

                GameMessenger.Get<MessageWatchdogItemExpired>().Send(item.Id);
            }
        }

        #endregion    
    }
}
