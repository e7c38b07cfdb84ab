using System;
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A chapter of the campaign, normal or elite, grouped with its pair by episode_id. It opens on
    /// unlock_date_utc (or earlier when promoted or bought through unlock_store_item_id) once the
    /// missions in unlock_after_mission are completed.
    /// </summary>
    public class ChapterRef : EntityRef, IOverridableRef, IMultiplePacksRef
    {
        public int order;
        public bool elite;
        public string episode_id;
        public float requiredEliteWeaponTier;
        public string name_color;
        public string chapter_map_prefab_path;
        public bool use_only_assigned_enemies;
        public bool hidden;
        public bool promo;
        public DateTime unlock_date_utc;
        public string unlock_store_item_id;
        public string boss_mission_id;
        public List<InternedString> unlock_after_mission;
        public List<InternedString> pack_id { get; set; }

        [LocalizableField] public string lid_episode;
        [LocalizableField] public string lid_badge_text;

        public MissionRef bossMission;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            bossMission = string.IsNullOrEmpty(boss_mission_id) ? null : iReference.Find<MissionRef>((InternedString) boss_mission_id);
        }

        public virtual void Refresh()
        {
        }

        public bool Get_hidden() { return GetOverrideOrDefault("hidden", hidden); }
        public bool Get_promo() { return GetOverrideOrDefault("promo", promo); }
        public DateTime Get_unlock_date_utc() { return GetOverrideOrDefault("unlock_date_utc", unlock_date_utc); }
        public string Get_unlock_store_item_id() { return GetOverrideOrDefault("unlock_store_item_id", unlock_store_item_id); }
        public string Get_lid_badge_text() { return GetOverrideOrDefault("lid_badge_text", lid_badge_text); }

        /// <summary>
        /// The state of the chapter's packs: that of the first pack that is neither up to date nor
        /// downloaded and unloaded, else UpToDate; without asset bundles the chapter is at hand.
        /// </summary>
        public global::DLC.AssetBundlePack.Status GetStatus()
        {
            if (!Env.props.UseAssetBundles || pack_id == null)
            {
                return global::DLC.AssetBundlePack.Status.UpToDate;
            }
            foreach (var pack in pack_id)
            {
                if (InternedString.IsNullOrEmpty(pack))
                {
                    continue;
                }
                var status = Env.dlc.dlc.GetPackStatus(pack);
                if (status != global::DLC.AssetBundlePack.Status.UpToDate && status != global::DLC.AssetBundlePack.Status.Unloaded)
                {
                    return status;
                }
            }
            return global::DLC.AssetBundlePack.Status.UpToDate;
        }
    }
}
