/*
 * Pairs an id with an expiration time; ClanInventoryRules turns the seconds left until it into a
 * converted time price.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class WatchdogItem
    {
        public string Id;
        public DateTime ExpirationTime;

        public override string ToString()
        {
            return string.Format("id = {0}, expirationTime = {1}", Id, ExpirationTime.ToString());
        }
    }
}
