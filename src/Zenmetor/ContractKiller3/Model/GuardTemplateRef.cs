/*
 * Shared guard settings: behaviour list, shooting and reload, patrol timing and speed, two vision
 * cones (default and while the player moves), corpse timing, headshot immunity, and an optional
 * ability resolved during caching.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class GuardTemplateRef : DefensiveUnitTemplateRef
	{
        public List<string> behaviour;

        public bool is_stun { get; set; }

        public float dispersion { get; set; }

        public float explosion_inner_radius;

        public float explosion_outer_radius;

        public float outer_damage;

        public string prefab_third_view;

        /// <summary>
        /// Starts at 1 unless loaded data sets another value.
        /// </summary>
        public int pellets_per_shot = 1;

        public int bullets_in_burst;

        public float fire_rate;

        public float reload_time;

        public int clip_size;

        public float peace_time_on_node;

        public float peace_moving_speed;

        /* Vision cone parameters */

        public float vision_cone_length = 10f;

        /// <summary>
        /// Vision cone values start at length 10, base width 1 and angle 180 unless loaded data
        /// sets them.
        /// </summary>
        public float vision_cone_base_width = 1f;

        public float vision_cone_angle = 180f;

        /// <summary> Vision cone parameters for player moving </summary>
        public float vision_cone_player_moving_length = 10f;

        public float vision_cone_player_moving_base_width = 1f;

        /// <summary>
        /// Same starting values as the default cone: length 10, base width 1 and angle 180.
        /// </summary>
        public float vision_cone_player_moving_angle = 180f;

	    public float ragdoll_bake_time;

	    public float corpse_disappearance_time;

	    public bool headshot_immune;

	    public string ability_id;
	    
        public AbilityRef ability_ref { get; private set; }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // A null or empty ability_id leaves ability_ref null.
            if (!string.IsNullOrEmpty(ability_id))
            {
                ability_ref = iReference.Get<AbilityRef>(ability_id);
            }
        }
    }
}
