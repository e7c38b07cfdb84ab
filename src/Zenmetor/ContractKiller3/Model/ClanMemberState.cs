/*
 * Models one clan member's stats and moves them between server attribute lists, the local game
 * state and JSON. Create builds a member either by parsing a PlayerAndAttributes list, where any
 * missing attribute keeps the field's current value, or by reading level, experience, win points
 * and inventory powers from a GameState. Attributes turns the fields back into a PlayerAttribute
 * list, and IsNewerThan decides whether another copy is outdated by looking for any stat that grew
 * or changed here. FromJSON returns null when decoding fails, after logging the exception.
 */
using System;
using System.Collections.Generic;

using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model
{
    public class ClanMemberState
    {
        public PlayerInfo player_info;

        /// <summary>
        /// The numeric values order ranks; ClanState.SortMembers puts higher values first, so a
        /// ClanLeader (100) comes before an Officer (50).
        /// </summary>
        public enum Rank
        {
            Member = 0,
            Officer = 50,
            ClanLeader = 100
        }

        public Rank rank;
        public long exp;
        /// <summary>
        /// -1 marks a level not received from the server; FillFrom then derives level and percent
        /// from exp.
        /// </summary>
        public int level = -1;
        public int levelPercent;
        public long vp;
        public Dictionary<string, int> trapLevels = new Dictionary<string, int>();
        public long basePower;
        public long supportDronePower;
        public long attackPower;
        public long contribExp;
        
        /// <summary>
        /// A name list kept on the class; it contains exp and trapLevels and lacks levelPercent,
        /// unlike the list Attributes builds.
        /// </summary>
        public static List<string> ATTRIBUTE_NAMES = new List<string>() {"rank", "exp", "vp", "basePower", "supportDronePower", "attackPower", "contribExp", "level", "trapLevels"};

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() { SetLoggerName("Clan.ClanMemberState"); }
        }
        
		#region Constructors

        /// <summary>
        /// Fields start at their declared defaults, so any attribute the server omits keeps them,
        /// for example level stays -1 until derived.
        /// </summary>
        public static ClanMemberState Create(PlayerAndAttributes pa, IReference reference)
        {
            ClanMemberState m = new ClanMemberState();
            m.FillFrom(pa, reference);
            return m;
        }

        /// <summary>
        /// Powers are computed from the inventory through the reference data, while the other stats
        /// are read directly from the game state.
        /// </summary>
        public static ClanMemberState Create(PlayerInfo playerInfo, Rank memberRank, Game.Server.GameState gameState, IReference reference)
        {
            ClanMemberState m = new ClanMemberState();
            m.player_info = playerInfo;
            m.rank = memberRank;
            m.exp = gameState.PlayerData.Experience;
            m.level = gameState.PlayerData.Level;
            m.levelPercent = gameState.PlayerData.LevelPercent;
            m.vp = gameState.pvpWinPoints;
            m.basePower = InventoryUtils.GetBasePower(reference, gameState.Inventory);
            m.attackPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);
            m.supportDronePower = InventoryUtils.GetCurrentSupportDronePower(reference, gameState.Inventory);
            m.contribExp = gameState.contribExp;
            // The member shares the game state's dictionary object, so later changes to either are
            // seen by both.
            m.trapLevels = gameState.trapLevels;
            return m;
        }

        #endregion

        #region properties

        /// <summary>
        /// A new list on every read with eight attributes; exp and trapLevels are not included.
        /// </summary>
        public List<PlayerAttribute> Attributes
        {
            get
            {
                List<PlayerAttribute> attributes = new List<PlayerAttribute>();
                attributes.Add(new PlayerAttribute("rank", rank));
                attributes.Add(new PlayerAttribute("level", level));
                attributes.Add(new PlayerAttribute("levelPercent", levelPercent));
                attributes.Add(new PlayerAttribute("vp", vp));
                attributes.Add(new PlayerAttribute("supportDronePower", supportDronePower));
                attributes.Add(new PlayerAttribute("basePower", basePower));
                attributes.Add(new PlayerAttribute("attackPower", attackPower));
                attributes.Add(new PlayerAttribute("contribExp", contribExp));

                return attributes;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Answers true when any tracked stat is strictly higher here or the rank differs; lower
        /// values never count against it, so vp 10 against 12 with level 5 against 4 still yields
        /// true. exp is not compared.
        /// </summary>
        public bool IsNewerThan(ClanMemberState other)
        {
            // Any state counts as newer than a missing one.
            if (other == null) {
                return true;
            }

            if (vp > other.vp
                || level > other.level
                || levelPercent > other.levelPercent
                || attackPower > other.attackPower
                || basePower > other.basePower
                || supportDronePower > other.supportDronePower
                || contribExp > other.contribExp
                || rank != other.rank) {
                return true;
            }

            // compare map's values
            if (trapLevels == null || other.trapLevels == null) {
                // Here only one side being null makes this newer; both null falls through to
                // false.
                return trapLevels != other.trapLevels;
            }
            else if (trapLevels.Count != other.trapLevels.Count) {
                // Any change in the number of trap entries counts as newer, whether entries were
                // added or removed.
                return true;
            }
            else {
                // A key missing from other counts as newer, and so does a higher level here,
                // e.g. 3 here against 2 there.
                foreach(var value in trapLevels) {
                    int otherValue;
                    if (other.trapLevels.TryGetValue(value.Key, out otherValue)) {
                        if (value.Value > otherValue) {
                            return true;
                        }
                    }
                    else {
                        return true;
                    }
                }
            }

            return false;
        }

        public string ToJSON()
        {
            return JSON.JSONCodec.Encode(this, false);
        }

        /// <summary>
        /// Returns null when decoding throws JSONException, after reporting it; other exceptions
        /// propagate.
        /// </summary>
        public static ClanMemberState FromJSON(string json)
        {
            ClanMemberState state = null;
            try
            {
                state = JSON.JSONCodec.Decode<ClanMemberState>(json, "Zenmetor.ContractKiller3.Game.Server.");
            }
            catch (JSON.JSONException e)
            {
                Crittercism.Crittercism.LogHandledException(e);
            }
            return state;
        }
        
        /// <summary>
        /// Copies every stat except exp and trapLevels, which keep their current values.
        /// </summary>
        public void FillFrom(ClanMemberState s)
        {
            this.player_info = s.player_info;
            this.rank = s.rank;
            this.level = s.level;
            this.levelPercent = s.levelPercent;
            this.vp = s.vp;
            this.basePower = s.basePower;
            this.attackPower = s.attackPower;
            this.supportDronePower = s.supportDronePower;
            this.contribExp = s.contribExp;
        }

        #endregion

        #region logic

        /// <summary>
        /// Each GetAttribute receives the field's current value as its fallback, so absent
        /// attributes leave fields unchanged.
        /// </summary>
        private void FillFrom(PlayerAndAttributes pa, IReference reference)
        {
            this.player_info = pa.playerInfo;
            var parser = new AttributesParser(pa.attributes);
            rank = parser.GetAttribute<Rank>("rank", rank);
            // exp must be read before the level check below because the fallback derives the level
            // from it.
            exp = parser.GetAttribute<long>("exp", exp);
            level = parser.GetAttribute<int>("level", level);
            levelPercent = parser.GetAttribute<int>("levelPercent", levelPercent);
            // When no level attribute arrived, level and levelPercent are computed from
            // experience; the long exp is cast to int for this call.
            if (level == -1)
            {
                Game.Server.LevelData lData = InventoryUtils.SetLevelByExp((int)exp, reference);
                level = lData.level;
                levelPercent = lData.levelPercent;
            }
            vp = parser.GetAttribute<long>("vp", vp);
            basePower = parser.GetAttribute<long>("basePower", basePower);
            attackPower = parser.GetAttribute<long>("attackPower", attackPower);
            supportDronePower = parser.GetAttribute<long>("supportDronePower", supportDronePower);
            contribExp = parser.GetAttribute<long>("contribExp", contribExp);
            trapLevels = parser.GetAttribute<Dictionary<string, int>>("trapLevels", trapLevels);
        }

        /// <summary>
        /// Sets every stat from explicit values; trapLevels is left untouched.
        /// </summary>
        private void FillFrom(PlayerInfo playerInfo, Rank memberRank, int experience, int memberLevel, int memberLevelPercent, long memberVP, long bPower, long aPower, long dPower, long persContribExp)
        {
            player_info = playerInfo;
            rank = memberRank;
            exp = experience;
            level = memberLevel;
            levelPercent = memberLevelPercent;
            vp = memberVP;
            basePower = bPower;
            attackPower = aPower;
            supportDronePower = dPower;
            contribExp = persContribExp;
        }
        
        #endregion

        /// <summary>
        /// Joins name and value pairs with a comma and space, e.g. "vp: 10, level: 5".
        /// </summary>
        private static string StringFromAttributes(List<PlayerAttribute> attributes)
        {
            return string.Join(", ", attributes.ConvertAll<string>((PlayerAttribute attr) => attr.name + ": " + attr.value).ToArray());
        }
    }//class
}
