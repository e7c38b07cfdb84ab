using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{   
    /// <summary>
    /// Reffers to store support drone weapon data, such as drone's prefabs
    /// drone tier and levela ovewrites
    /// </summary>
    public class SupportDroneWeaponRef : EntityRef, IAlwaysAddableRef, IPackRef, IStarsRef
    {
        public int slot_number;

        public string prefab_player;
        public string prefab_enemy;
        public string prefab_store_model;
        
        public string store_icon;

        public DroneWeaponType weapon_type;

        public float damage;

        /// <summary>
        /// Rounds Per Minute
        /// </summary>
        public float rpm;

        public int bullets_per_burst;

        public float explosion_radius;

        public float rocket_aim_duration;

        public float rocket_cover_damage_multiplier;     

        /// <summary>
        /// Names the downloadable pack this weapon belongs to.
        /// </summary>
        public InternedString pack_id { get; set; }
    
        /// Указание звука выстрела оружия
        public string shoot_sound_id{ get; set; }
    
        /// Указание звука попадения снаряда в цель
        public string hit_sound_id { get; set; }

        /// <summary> Хитрый коэффициент для формул прокачки, определяющий наличие корреляции с тиром в процессе роста левелов </summary>
        public float tier_for_formula { get; set; }

        /// <summary>
        /// Kept separate from tier_for_formula, so fuse conversion and upgrade formulas can use
        /// different tier values.
        /// </summary>
        public float tier_for_fuse_conversion_formula { get; set; }

        public float stars { get; set; }

        /// <summary> ф-ция, преобразовывающая один предмет в другие с учетом количества единиц ресурса </summary>
        public List<RedirectType> fuse_redirects { get; set; }   

        /// <summary>
        /// Only stores the reference. Nothing is resolved from ids here.
        /// </summary>
        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
        }
    }
}
