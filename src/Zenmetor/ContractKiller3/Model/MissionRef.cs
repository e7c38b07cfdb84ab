/*
 * Holds one mission row and resolves the rows it points to. CacheReference runs the base caching
 * and then CacheCommonData, which fills the chapter, location, icon, mission set, damage curve,
 * boss minds and room wave sets. Refresh separately resolves the weapon trial item, so that link
 * is set only once Refresh has been called. IsElite and GetMissionRoomSetType read the cached
 * links, so before caching they give false and LongRange.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A mission of the campaign: a node of the mission graph (parent ids), with its chapter,
    /// place on the map, objective, requirements and rewards. Missions sort by order_number.
    /// </summary>
    public class MissionRef : TreeNodeRef, IOverridableRef, IRoomSetRef, IMultiplePacksRef
    {
        public string chapter_id;
        public string location_id;
        public string icon_id;
        public string missions_set_id;
        public string weapon_trial_item_id;
        public List<InternedString> room_wave_set_ids;
        public List<InternedString> pack_id { get; set; }

        public MissionType mission_type;
        public MissionRoomSetType mission_room_set_type;
        public string difficulty;
        public ObjectiveType objective;
        public string objective_parameter;
        public string objective_parameter2;
        public int order_number;
        public int mission_progress;
        public int mission_level;
        public int ai_level;
        public int sentry_gun_level;
        public int intel;
        public int reset_timer;
        public bool hidden;
        public bool block_cva;
        public bool rate_me_trigger;
        public string intro_cut_scene;
        public int time;
        public int secondary_time;
        public int unique_rooms_count;
        public int enemies_level_min;
        public int enemies_level_max;
        public string boss_head;
        public string boss_body;
        public string boss_legs;
        public List<InternedString> boss_mind_ids;
        public string player_received_damage_curve_id;

        public WeaponType weapon_required;
        public long weapon_power_required;
        public float min_weapon_tier_required;
        public float max_weapon_tier_required;

        public InternedString reward_id_win;
        public InternedString reward_id_lose;
        public string dropGroup_id;

        /// <summary>
        /// These id lists start empty rather than null.
        /// </summary>
        public List<InternedString> blocking_completed_missions = new List<InternedString>(0);
        public List<InternedString> blocks_missions_if_completed = new List<InternedString>(0);
        public List<InternedString> obsolete_missions = new List<InternedString>(0);

        [LocalizableField] public string lid_name;
        [LocalizableField] public string lid_boss_name;
        [LocalizableField] public string lid_description_full;
        public string icon_prefab_path_briefing;
        public string icon_prefab_path_result;

        public ChapterRef chapter_ref;
        public LocationRef location_ref;
        public MissionIconRef icon_ref;
        public MissionsSetRef missions_set_ref;
        public StoreItemRef weapon_trial_item;
        public List<RoomWaveSetRef> room_wave_sets = new List<RoomWaveSetRef>(0);
        public List<InternedString> boss_minds = new List<InternedString>(0);
        public CurveRef player_received_damage_curve_ref;

        /// <summary>
        /// False both when the mission has no chapter and when its chapter is not elite; it relies
        /// on CacheReference having run.
        /// </summary>
        public bool IsElite
        {
            get { return chapter_ref != null && chapter_ref.elite; }
        }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            CacheCommonData();
        }

        /// <summary>
        /// Resolves the linked rows by id; an empty id leaves the link null.
        /// </summary>
        protected virtual void CacheCommonData()
        {
            chapter_ref = Find<ChapterRef>(chapter_id);
            location_ref = Find<LocationRef>(location_id);
            icon_ref = Find<MissionIconRef>(icon_id);
            missions_set_ref = Find<MissionsSetRef>(missions_set_id);
            player_received_damage_curve_ref = Find<CurveRef>(player_received_damage_curve_id);
            // A null boss_mind_ids becomes an empty list so boss_minds can always be iterated;
            // otherwise it is the same list instance, not a copy.
            boss_minds = boss_mind_ids ?? new List<InternedString>(0);

            // Rebuilt from scratch on each call, so a repeated CacheReference does not append
            // duplicates.
            room_wave_sets = new List<RoomWaveSetRef>();
            if (room_wave_set_ids != null)
            {
                for (int i = 0; i < room_wave_set_ids.Count; i++)
                    room_wave_sets.Add(reference.Get<RoomWaveSetRef>(room_wave_set_ids[i]));
            }
        }

        /// <summary>
        /// The only place weapon_trial_item is set; an empty weapon_trial_item_id leaves it null.
        /// </summary>
        public virtual void Refresh()
        {
            weapon_trial_item = Find<StoreItemRef>(weapon_trial_item_id);
        }

        public string Get_dropGroup_id()
        {
            return GetOverrideOrDefault("dropGroup_id", dropGroup_id);
        }

        /// <summary>
        /// Set type of the first room wave set; long range when the mission has none.
        /// </summary>
        public RoomWaveSetRef.RoomSetType GetMissionRoomSetType()
        {
            // Only the first set decides: a mission listing sets A then B gets A's type, whatever
            // B is.
            return room_wave_sets.Count > 0 ? room_wave_sets[0].GetRoomSetType() : RoomWaveSetRef.RoomSetType.LongRange;
        }

        /// <summary>
        /// Missions sort by order_number, ascending, e.g. 3 before 7, and equal numbers compare as
        /// 0; comparing with a row that is not a mission falls back to the base ordering.
        /// </summary>
        public override int CompareTo(EntityRef another)
        {
            var mission = another as MissionRef;
            if (mission == null)
                return base.CompareTo(another);
            return order_number.CompareTo(mission.order_number);
        }

        private T Find<T>(string refId) where T : EntityRef
        {
            // Null or empty ids return null without a lookup; the cast to InternedString is made
            // only for a non-empty id.
            return string.IsNullOrEmpty(refId) ? null : reference.Find<T>((InternedString) refId);
        }
    }
}
