/*
 * Groups the five ticket pools that AI units share. The constructor builds each pool from the
 * matching size, ticket cooldown and global cooldown in TicketSettings. The pools are read-only
 * from outside, and units take and return tickets on them directly. DebugOnGUI draws every pool as
 * its own row.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI
{
  /// <summary>
  /// Ticket system has different ticket pools to control the amount of AI units who do the same stuff
  /// </summary>
  public class TicketSystem
  {
    public TicketPool coveredShootingTickets
    {
      get;
      private set;
    }

    public TicketPool openSpaceShootingTickets
    {
      get;
      private set;
    }

    public TicketPool relocationTickets
    {
      get;
      private set;
    }

    public TicketPool randomIdleAnimationTickets
    {
      get;
      private set;
    }

    public TicketPool randomAlertReactionTickets
    {
      get;
      private set;
    }

    /// <summary>
    /// Pool sizes come straight from settings; a size of 0 gives a pool whose free list is empty,
    /// so it never grants a ticket.
    /// </summary>
    public TicketSystem( TicketSettings settings )
    {
      coveredShootingTickets = new TicketPool( settings.max_covered_shooters, settings.covered_shooters_ticket_cooldown, settings.covered_shooters_global_cooldown );
      openSpaceShootingTickets = new TicketPool( settings.max_open_space_shooters, settings.open_space_shooters_ticket_cooldown, settings.open_space_shooters_global_cooldown );
      relocationTickets = new TicketPool( settings.max_relocations, settings.relocation_ticket_cooldown, settings.relocation_global_cooldown );
      randomIdleAnimationTickets = new TicketPool( settings.max_peace_random_anims, settings.peace_random_anim_ticket_cooldown, settings.peace_random_anim_global_cooldown );
      randomAlertReactionTickets = new TicketPool( settings.max_alert_random_reactions, settings.alert_random_reaction_ticket_cooldown, settings.alert_random_reaction_global_cooldown );
    }

    /// <summary>
    /// Rows keep the given x and width and are each 12 pixels tall, stacked from the top. The order
    /// is covered shooting, open-space shooting, relocation, idle animation and alert reaction.
    /// </summary>
    public void DebugOnGUI( Rect screenRect )
    {
      Rect singlePoolRect = screenRect;
      singlePoolRect.height = 12.0f;
      coveredShootingTickets.DebugOnGUI( singlePoolRect );
      singlePoolRect.y += singlePoolRect.height;
      openSpaceShootingTickets.DebugOnGUI( singlePoolRect );
      singlePoolRect.y += singlePoolRect.height;
      relocationTickets.DebugOnGUI( singlePoolRect );
      singlePoolRect.y += singlePoolRect.height;
      randomIdleAnimationTickets.DebugOnGUI( singlePoolRect );
      singlePoolRect.y += singlePoolRect.height;
      randomAlertReactionTickets.DebugOnGUI( singlePoolRect );
      singlePoolRect.y += singlePoolRect.height;
    }
  }
}
