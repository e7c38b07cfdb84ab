/*
 * Holds one player's request to join a clan, with level and VP read from that player's attribute
 * list. AttributeNames contains the same two names that FillFrom looks up.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
    public class ClanJoinRequest
    {
        public static List<string> AttributeNames = new List<string> { "Level", "pvpWinPoint" };
        public string id;
        public PlayerInfo playerInfo;
        public int level;
        public long vp;

        public ClanJoinRequest() { }

        /// <summary>
        /// Each lookup takes the first attribute with the given name, and Parse throws if its value
        /// is not a valid number.
        /// </summary>
        public void FillFrom(List<PlayerAttribute> attributes)
        {
            level = GetAttributeValueInt("Level", attributes);
            vp = GetAttributeValueLong("pvpWinPoint", attributes);
        }

        public override string ToString()
        {
            return String.Format("[ClanJoinRequest], id = {0}, nickname = {1}, player_id = {2}, level = {3}, vp = {4}",
                id, playerInfo.nickName, playerInfo.playerId, level, vp);
        }

        /// <summary>
        /// The VP value passes through Utils.DecompressStringLZ4 before it is parsed as a 64-bit
        /// integer; level is parsed straight from the attribute's string.
        /// </summary>
        private static long GetAttributeValueLong(string attrName, List<PlayerAttribute> attributes)
        {
            var compressedValue = attributes.Find(attr => attr.name == attrName).value.ToString();
            var longValue = Utils.DecompressStringLZ4(compressedValue);
            return Int64.Parse(longValue);
        }

        private static int GetAttributeValueInt(string attrName, List<PlayerAttribute> attributes)
        {
            var s = attributes.Find(attr => attr.name == attrName).value.ToString();
            return Int32.Parse(s);
        }
    }
}
