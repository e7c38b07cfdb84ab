using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{   
    /// <summary>
    /// Reffers to store support drone data, such as drone's prefabs
    /// drone tier and levela ovewrites
    /// </summary>
    public class SupportDroneRef : EntityRef
    {
        public string prefab_player;
        public string prefab_enemy;
        public string prefab_store;

        /// <summary>
        /// Sound ids here are plain strings with one id per weapon kind, unlike the InternedString
        /// ids on DroneRef.
        /// </summary>
        public string move_sound_id { get; set; }
        public string shoot_minigun_sound_id { get; set; }
        public string shoot_rocket_launcher_sound_id { get; set; }
        public string shoot_shield_gun_sound_id { get; set; }
        public string shoot_heal_gun_sound_id { get; set; }
        public string death_sound_id { get; set; }
        public string idle_sound_id { get; set; }

        /// <summary> Localization id for drone </summary>
        [LocalizableField]
        public string lid { get; set; }

        /// <summary> ф-ция, преобразовывающая один предмет в другие с учетом количества единиц ресурса </summary>
        public List<RedirectType> fuse_redirects { get; set; }

        /// <summary>
        /// Only stores the reference. This drone resolves no other definitions.
        /// </summary>
        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
        }
    }
}
