/*
 * Holds a clan's settings, season data, war state and member list, and converts them to and from
 * server group attributes. Create and FillFrom read a GroupAttributes, GroupSummary or JSON
 * attribute list through AttributesParser, each field falling back to its current value when the
 * attribute is absent; war sub-objects and inventory data come back as typed values, while
 * Attributes encodes them as JSON strings and slot lists as bracketed text. The member list is
 * filled separately from player attribute lists and then sorted by rank and nickname. Any
 * exception while parsing group attributes is logged and swallowed, leaving fields read before it
 * updated and the rest unchanged.
 */
using System;
using System.Collections.Generic;

using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model
{
    public class ClanState
    {
        // Game logic
        public string name = string.Empty;
        /// <summary>
        /// Starts as an empty PlayerInfo and is replaced by CreateEmpty or by a group summary.
        /// </summary>
        public PlayerInfo owner_info = new PlayerInfo();
        public string desc = string.Empty;
        public string ann = string.Empty;
        /// <summary>
        /// Defaults of 2 and 6 stay in place whenever the server omits min_level or min_vp.
        /// </summary>
        public int min_level = 2;
        public long min_vp = 6;
        /// <summary>
        /// Replaced as a whole by FillFrom with member attributes, never merged.
        /// </summary>
        public List<ClanMemberState> members = new List<ClanMemberState>();
        public string seasonRef = string.Empty;
        public string seasonBoard = string.Empty;
        public DateTime seasonEnd = new DateTime();
        public string seasonEngaged = string.Empty;
        public DateTime lastWarSlotsChange = new DateTime();

        /// <summary>
        /// Sent as bracketed text, e.g. slots 3 and 5 become "[3,5]".
        /// </summary>
        public List<int> warSlots = new List<int>();

        public DateTime lastSchedulingWarSlotsChange = new DateTime();
        public List<int> schedulingWarSlots = new List<int>();
        /// <summary>
        /// Defaults to the current UTC time at construction, unlike the other dates, which default
        /// to default(DateTime).
        /// </summary>
        public DateTime lastUpdateWarSlotsTime = DateTime.UtcNow;

        public long exp;
        public long vp;
        public JoinType join_type;
        /// <summary>
        /// Set from the summary's group size, from the members_count attribute or from the member
        /// list count; SortMembers reads it to decide whether to sort.
        /// </summary>
        public int members_count;
        public long creation_time;
        public long playedCW;
        public string version;

        /// <summary>
        /// Filled by FillFrom from several attributes, but Attributes does not write it back.
        /// </summary>
        public ClanInventoryData clanInventory = new ClanInventoryData();

        public string baseLockerPlayerId = string.Empty;
        
        /// <summary>
        /// Each war field starts as a fresh object so getters return an instance before any parse,
        /// and the parser falls back to it when the attribute is missing.
        /// </summary>
        private ClanWarState _war = new ClanWarState();
        private Dictionary<string, ClanWarsFightsLog> _warFightsLog = new Dictionary<string, ClanWarsFightsLog>();
        private CellDataMatrixModel _warCellData = new CellDataMatrixModel();
        private ClanWarEnemyStats _warStats = new ClanWarEnemyStats();
        private ClanWarTrapsState _trapsState = new ClanWarTrapsState();

        public ClanWarState war
        {
            get { return _war; }
            set { _war = value; }
        }

        public ClanWarEnemyStats warStats
        {
            get { return _warStats; }
            set { _warStats = value; }
        }

        public Dictionary<string, ClanWarsFightsLog> warFightsLog
        {
            get { return _warFightsLog; }
            set { _warFightsLog = value; }
        }

        public CellDataMatrixModel warCellData
        {
            get { return _warCellData; }
            set { _warCellData = value; }
        }

        public ClanWarTrapsState trapsState
        {
            get { return _trapsState; }
            set { _trapsState = value; }
        }
        
        public long currentEnemyInitialTrophies { get; set; }

        /// <summary>
        /// A name list kept on the class; FillFrom and Attributes use their own names and do not
        /// consult it.
        /// </summary>
        public static List<string> ATTRIBUTE_NAMES = new List<string>() { "level", "exp", "vp", "desc", "ann", "min_level", "min_vp", "join_type", "members_count", "creation_time",
        "seasonRef", "seasonBoard", "seasonEnd", "lastWarSlotsChange", "lastSchedulingWarSlotsChange", "lastUpdateWarSlotsTime", "warSlots", "schedulingWarSlots", "onlinePlayers", "war", "warFightsLog", "warCellData",
        "warStats", "clanBase", "lastPushNotificationTime", "clanBaseMaps", "clanCountableItems", "playedCW", "version"};

        public const string TYPE = "clan";

        /// <summary>
        /// Sent as an int by Attributes, so the declaration order fixes the stored values:
        /// AnyoneCanJoin is 0, InviteOnly 1, ApplicationOnly 2; reordering changes what stored
        /// clans mean.
        /// </summary>
        public enum JoinType
        {
            AnyoneCanJoin,
            InviteOnly,
            ApplicationOnly
        }
        
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Clan.ClanState");
			}
		}

        public ClanState() { }

		/// <summary>
		/// Every field keeps its declared default; only the owner is set.
		/// </summary>
		public static ClanState CreateEmpty(zenmetor.Telbeto.PlayerInfo caller)
		{
		    ClanState cs = new ClanState();
            cs.owner_info = caller;
	        return cs;
		}

        /// <summary>
        /// The name comes from the group record, everything else from its attribute list.
        /// </summary>
        public static ClanState Create(GroupAttributes ga)
        {
            ClanState cs = new ClanState();
            cs.name = ga.group.groupName;
            cs.FillFrom(ga.attributes);
            return cs;
        }

        public static ClanState Create(GroupSummary gs)
        {
            ClanState cs = new ClanState();
            cs.FillFrom(gs);
            return cs;
        }

        /// <summary>
        /// Builds a new list on each read; name, owner, members and clanInventory are not part of
        /// it, and war data is nested as JSON text.
        /// </summary>
        public List<GroupAttribute> Attributes
        {
            get
            {
                string warSlotsValue = "[]";
                if (warSlots.Count > 0)
                {
                    warSlotsValue = string.Format("[{0}]", string.Join(",", warSlots.ConvertAll<string>((int i) => i.ToString()).ToArray()));
                }

                string schedulingWarSlotsValue = "[]";
                if (schedulingWarSlots.Count > 0)
                {
                    schedulingWarSlotsValue = string.Format("[{0}]", string.Join(",", schedulingWarSlots.ConvertAll<string>((int i) => i.ToString()).ToArray()));
                }

                List<GroupAttribute> attributes = new List<GroupAttribute>();
                attributes.Add(new GroupAttribute("exp", exp));
                attributes.Add(new GroupAttribute("vp", vp));
                attributes.Add(new GroupAttribute("desc", desc));
                attributes.Add(new GroupAttribute("ann", ann));
                attributes.Add(new GroupAttribute("min_level", min_level));
                attributes.Add(new GroupAttribute("min_vp", min_vp));
                attributes.Add(new GroupAttribute("join_type", (int)join_type));
                attributes.Add(new GroupAttribute("members_count", members_count));
                attributes.Add(new GroupAttribute("creation_time", creation_time));
                attributes.Add(new GroupAttribute("war", JSON.JSONCodec.Encode(war, false)));
                attributes.Add(new GroupAttribute("warFightsLog", JSON.JSONCodec.Encode(warFightsLog, false)));
                attributes.Add(new GroupAttribute("warCellData", JSON.JSONCodec.Encode(warCellData, false)));
                attributes.Add(new GroupAttribute("warStats", JSON.JSONCodec.Encode(warStats, false)));
                // FillFrom reads these back under the same "traps" and
                // "trapsDeactivationSkippedCount" names.
                attributes.Add(new GroupAttribute("traps", JSON.JSONCodec.Encode(trapsState.GetTraps(), false)));
                attributes.Add(new GroupAttribute("trapsDeactivationSkippedCount", JSON.JSONCodec.Encode(trapsState.GetDeactivationSkippedCount(), false)));
                attributes.Add(new GroupAttribute("baseLockerPlayerId", baseLockerPlayerId));
                attributes.Add(new GroupAttribute("warSlots", warSlotsValue));
                attributes.Add(new GroupAttribute("schedulingWarSlots", schedulingWarSlotsValue));
                attributes.Add(new GroupAttribute("seasonRef", seasonRef));
                attributes.Add(new GroupAttribute("seasonBoard", seasonBoard));
                attributes.Add(new GroupAttribute("seasonEnd", seasonEnd));
                attributes.Add(new GroupAttribute("seasonEngaged", seasonEngaged));
                attributes.Add(new GroupAttribute("lastWarSlotsChange", lastWarSlotsChange));
                attributes.Add(new GroupAttribute("lastUpdateWarSlotsTime", lastUpdateWarSlotsTime));
                attributes.Add(new GroupAttribute("lastSchedulingWarSlotsChange", lastSchedulingWarSlotsChange));
                attributes.Add(new GroupAttribute("playedCW", playedCW));
                attributes.Add(new GroupAttribute("version", version));

                return attributes;
            }
        }

        /// <summary>
        /// members_count is taken from groupSize first, then overwritten if the attribute list also
        /// carries members_count.
        /// </summary>
        public void FillFrom(GroupSummary gs)
        {
            name = gs.name;
            owner_info = gs.ownerPlayerInfo;
            members_count = gs.groupSize;
            FillFrom(gs.attributes);
        }

        /// <summary>
        /// Decoding runs outside FillFrom's try block, so a malformed JSON string throws to the
        /// caller.
        /// </summary>
        public void FillAttributesFromJSON(String json)
        {
            List<GroupAttribute> attrList = JSON.JSONCodec.Decode<List<GroupAttribute>>(json, "Zenmetor.ContractKiller3.Game.Server.");
            FillFrom(attrList);
        }

        /// <summary>
        /// Fields are read in order inside one try block, so an exception stops parsing at that
        /// attribute and later fields keep their previous values.
        /// </summary>
        public void FillFrom(List<GroupAttribute> attributes)
		{
			try
			{
				var parser = new AttributesParser(attributes);
				exp = parser.GetAttribute<long>("exp", exp);
				vp = parser.GetAttribute<long>("vp", vp);
				desc = parser.GetAttribute<string>("desc", desc);
				ann = parser.GetAttribute<string>("ann", ann);
				min_level = parser.GetAttribute<int>("min_level", min_level);
				min_vp = parser.GetAttribute<long>("min_vp", min_vp);
				members_count = parser.GetAttribute<int>("members_count", members_count);
				creation_time = parser.GetAttribute<long>("creation_time", creation_time);
				seasonRef = parser.GetAttribute<string>("seasonRef", seasonRef);
				seasonBoard = parser.GetAttribute<string>("seasonBoard", seasonBoard);
				seasonEngaged = parser.GetAttribute<string>("seasonEngaged", seasonEngaged);
				baseLockerPlayerId = parser.GetAttribute<string>("baseLockerPlayerId", baseLockerPlayerId);
				playedCW = parser.GetAttribute<long>("playedCW", playedCW);
				version = parser.GetAttribute<string>("version", version);
				// Dates
				seasonEnd = parser.GetDateTimeAttribute("seasonEnd", seasonEnd, true);
				lastWarSlotsChange = parser.GetDateTimeAttribute("lastWarSlotsChange", lastWarSlotsChange, false);
				lastSchedulingWarSlotsChange = parser.GetDateTimeAttribute("lastSchedulingWarSlotsChange", lastSchedulingWarSlotsChange, false);
				lastUpdateWarSlotsTime = parser.GetDateTimeAttribute("lastUpdateWarSlotsTime", lastUpdateWarSlotsTime, false);
				// Enums
				join_type = parser.GetAttribute<JoinType>("join_type", join_type);
				// Collections
				warSlots = parser.GetAttribute<List<int>>("warSlots", warSlots, true);
				schedulingWarSlots = parser.GetAttribute<List<int>>("schedulingWarSlots", schedulingWarSlots, true);
				war = parser.GetAttribute<ClanWarState>("war", war);
				warStats = parser.GetAttribute<ClanWarEnemyStats>("warStats", warStats);
				warFightsLog = parser.GetAttribute<Dictionary<string, ClanWarsFightsLog>>("warFightsLog", warFightsLog);
				warCellData = parser.GetAttribute<CellDataMatrixModel>("warCellData", warCellData);
				// The traps state receives either the parsed dictionary or its own current one, so
				// a missing attribute leaves it as it was.
				trapsState.SetTraps(parser.GetAttribute<Dictionary<string, ClanWarTrapsState.TrapsDict>>("traps", trapsState.GetTraps()));
				trapsState.SetDeactivationSkippedCount(parser.GetAttribute<Dictionary<string, int>>("trapsDeactivationSkippedCount", trapsState.GetDeactivationSkippedCount()));
				clanInventory.SetEquippedBaseMap(parser.GetAttribute<string>("equippedClanBaseMap", clanInventory.GetEquippedBaseMap()));
				// The attribute name for the defenders setup is supplied by clanInventory rather
				// than written here.
				var defendersSetups = parser.GetAttribute<Dictionary<string, string>>(clanInventory.GetMapDefendersSetupAttribute(), clanInventory.GetMapDefendersSetup());
				clanInventory.SetMapDefendersSetup(defendersSetups);
				var baseMaps = parser.GetAttribute<List<string>>("clanBaseMaps", clanInventory.GetBaseMaps(), true);
				clanInventory.SetBaseMaps(baseMaps);
				var clanCountableItems = parser.GetAttribute<Dictionary<string, long>>("clanCountableItems", clanInventory.GetCountableItems());
				clanInventory.SetCountableItems(clanCountableItems);
			}
			catch (Exception e)
			{
				Crittercism.Crittercism.LogHandledException(e);
			}
		}
        
        public string AttributesToJSON()
        {
            return JSON.JSONCodec.Encode(Attributes, false);
        }

        /// <summary>
        /// Rebuilds the list from the given players, sets members_count to its size and sorts it;
        /// an empty input gives 0 members and no sort.
        /// </summary>
        public void FillFrom(IEnumerable<PlayerAndAttributes> membersAttributes, IReference reference)
        {
            members = new List<ClanMemberState>();
            foreach (PlayerAndAttributes pa in membersAttributes)
            {
                members.Add(ClanMemberState.Create(pa, reference));
            }
            members_count = members.Count;
            SortMembers();
        }

        /// <summary>
        /// The guard reads members_count, not the list size, so sorting happens only when that
        /// count exceeds 1.
        /// </summary>
        public void SortMembers()
        {
            if (members_count > 1)
            {
                // Higher rank first, then ascending nickname by string comparison; every member
                // needs a non-null player_info, and the left-hand member a non-null nickName, or
                // the comparison throws.
                members.Sort((ClanMemberState x, ClanMemberState y) =>
                {
                    if (x.rank > y.rank)
                    {
                        return -1;
                    }
                    else if (x.rank < y.rank)
                    {
                        return 1;
                    }
                    else
                    {
                        return x.player_info.nickName.CompareTo(y.player_info.nickName);
                    }
                });
            }
        }

        /// <summary>
        /// Joins name and value pairs with a comma and space, e.g. "exp: 120, vp: 6".
        /// </summary>
        private static string StringFromAttributes(List<GroupAttribute> attributes)
        {
            return string.Join(", ", attributes.ConvertAll<string>((GroupAttribute attr) => attr.name + ": " + attr.value).ToArray());
        }

	}//class
}
