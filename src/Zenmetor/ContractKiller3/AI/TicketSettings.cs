/*
 * Default sizes and cooldowns, in seconds, for the five ticket pools that TicketSystem builds from
 * these fields.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI
{
  public class TicketSettings
  {
    public int max_covered_shooters = 3;
    public float covered_shooters_ticket_cooldown = 1.0f;
    public float covered_shooters_global_cooldown = 0.5f;

    public int max_open_space_shooters = 10;
    public float open_space_shooters_ticket_cooldown = 1.0f;
    /// <summary>
    /// Left at 0, so this pool has no global cooldown; the same holds for the alert reaction pool.
    /// </summary>
    public float open_space_shooters_global_cooldown;

    public int max_relocations = 1;
    public float relocation_ticket_cooldown = 20.0f;
    public float relocation_global_cooldown = 1.0f;

    public int max_peace_random_anims = 4;
    public float peace_random_anim_ticket_cooldown = 6.0f;
    public float peace_random_anim_global_cooldown = 3.0f;

    public int max_alert_random_reactions = 2;
    public float alert_random_reaction_ticket_cooldown = 5.0f;
    public float alert_random_reaction_global_cooldown;
  }
}
