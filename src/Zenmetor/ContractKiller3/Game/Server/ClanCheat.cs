/*
 * Cheat request for a clan: the sending player, clan XP to add, one countable item with its count
 * to add, and a consumables reset flag.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
    public class ClanCheat
    {
        public string fromPlayerId;
        public long addClanXP;
        public ItemCount addCountableItem;
        public bool resetConsumables;

        public struct ItemCount { public string item; public long count; public ItemCount(string item, long count) { this.item = item; this.count = count; } }
    }
}
