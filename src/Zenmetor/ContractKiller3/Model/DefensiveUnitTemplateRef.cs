using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Defensive unit template ref class. All shared defensive unit parameters are here.
    /// </summary>
    public class DefensiveUnitTemplateRef : EntityRef, IShootSoundRef, ITypeRef
    {
        /// <summary>
        /// Shared by every unit that names this template in template_id or elite_template_id.
        /// Values here apply to all of them.
        /// </summary>
        public InternedString enemyClass;

        public UpgradableType upgradable_type;

        public string enemy_appearance_tag;

        public int power;

        public string prefab_path;

        public string surface_type;

        public bool with_shield;

        public string type { get; set; }

        public InternedString reload_sound_id { get; set; }

        public InternedString shoot_sound_id { get; set; }
    }
}
