/*
 * Drives an AI unit's combat behaviour as a set of state handles switched by events. The intro and
 * undefined-situation handles get fixed implementations; the other four start empty, and
 * transition selectors fill them with fresh substates through SetImplementation each time they
 * pick them. The intro and undefined situations lead to relocation, and arriving at a firing node
 * leads to a hiding or open-space loop. ReadyForWarAction may take a ticket and start a shooting
 * or ability sequence, and a finished sequence leads to relocating or staying. OnEvent keeps
 * per-node counters that the selectors read.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine.Events;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Statistics for the node the unit currently holds. NewNode resets the per-node fields on each
/// arrival, while relocationsCount keeps counting arrivals.
/// </summary>
public class WarStateCounters
{
  public int nodeShootingSessions;
  public bool nodeHadDamage;
  /// <summary>
  /// Share of health left, as last reported by TookDamage; 1.0 until the first hit.
  /// </summary>
  public float hpPortionLeft = 1.0f;
  public float nodeArrivalTimestamp;
  public int relocationsCount;

  public void NewNode()
  {
    nodeShootingSessions = 0;
    nodeHadDamage = false;
    nodeArrivalTimestamp = UnityEngine.Time.time;
    relocationsCount++;
  }
}

namespace Zenmetor.ContractKiller3.StateMachine.States
{
  class WarState : BaseState
  {

    private WarStateCounters counters = new WarStateCounters();

    private IStateHandle _introState;
    private IStateHandle _relocateToFiringPointsState;
    private IStateHandle _hidingLoopState;
    private IStateHandle _openSpaceLoopState;
    private IStateHandle _shootingSequenceState;
    private IStateHandle _undefinedSituationState;

    public WarState( IAIControllable me )
      : base( me )
    {
    }

    /// <summary>
    /// Handles built with null get their implementation from a transition selector before use. The
    /// intro handle is returned as the starting state.
    /// </summary>
    public override IStateHandle ConstructStatesAndReturnInitial( Func<IStateImplementation, IStateHandle> statesCreator )
    {
      _introState = statesCreator( new War_Intro( me ) );
      _relocateToFiringPointsState = statesCreator( null );
      _hidingLoopState = statesCreator( null );
      _openSpaceLoopState = statesCreator( null );
      _shootingSequenceState = statesCreator( null );
      _undefinedSituationState = statesCreator( new War_UndefinedSituation( me ) );

      return _introState;
    }

    /// <summary>
    /// Each transition pairs an event type and a state handle with the selector that returns the
    /// next handle.
    /// </summary>
    public override IEnumerable<ITransition> ConstructTransitions()
    {
      yield return new Transition<ReadyForWarAction>( _hidingLoopState, SelectWarActionBehaviour );
      yield return new Transition<ReadyForWarAction>( _openSpaceLoopState, SelectWarActionBehaviour );
      yield return new Transition<ShootingSequenceFinished>( _shootingSequenceState, SelectBehaviourAfterShooting );
      yield return new Transition<SniperReadyToShoot>( _shootingSequenceState, VerifySniperTarget );
      yield return new Transition<SniperReadyToShootToDrone>( _shootingSequenceState, VerifySniperDroneTarget );
      yield return new Transition<WarStateIntroFinished>( _introState, SelectInitialRelocation );
      yield return new Transition<FirePointWithCoverReached>( _relocateToFiringPointsState, SelectBehaviourOnCoveredNodeAfterArrival );
      yield return new Transition<FirePointOpenSpaceReached>( _relocateToFiringPointsState, SelectBehaviourOnOpenSpaceNodeAfterArrival );
      // The undefined state runs the same selector as the end of the intro, so each
      // HateUndefinedSituation retries finding a firing node.
      yield return new Transition<HateUndefinedSituation>( _undefinedSituationState, SelectInitialRelocation );
    }

    /// <summary>
    /// Counters are updated after the base handling of the same event.
    /// </summary>
    public override void OnEvent( object triggeredEvent )
    {
      base.OnEvent( triggeredEvent );
      // increment counters
      TookDamage tookDamage = triggeredEvent as TookDamage;
      if ( tookDamage != null )
      {
        // Only the latest reported share is kept, and nodeHadDamage stays true until the next
        // arrival.
        counters.hpPortionLeft = tookDamage.hpPortionLeft;
        counters.nodeHadDamage = true;
      }
      ShootingSequenceFinished shootingFinished = triggeredEvent as ShootingSequenceFinished;
      if ( shootingFinished != null )
      {
        counters.nodeShootingSessions++;
      }
      FirePointOpenSpaceReached firePointArrived = triggeredEvent as FirePointOpenSpaceReached;
      FirePointWithCoverReached firePointArrivedCover = triggeredEvent as FirePointWithCoverReached;
      if ( firePointArrived != null || firePointArrivedCover != null )
      {
        counters.NewNode();
      }
    }

    /// <summary>
    /// The unit's behaviour type picks the sequence; the pose is used only by the generic shooting
    /// sequence.
    /// </summary>
    private IStateImplementation NewShootingSequence( ITicket ticket, ShootingPoses shootingPose )
    {
      if ( me.settings.behaviour_type == AIBehaviourType.sniper )
      {
        return new War_SniperShootingSequence( me, ticket );
      }
      if ( me.settings.behaviour_type == AIBehaviourType.rocketeer )
      {
        return new War_RocketeerShootingSequence( me, ticket );
      }
      return new War_ShootingSequence( me, ticket, shootingPose );
    }

    /// <summary>
    /// Returns false and leaves selectedPose untouched when the node is not a firing node or lists
    /// no poses. Otherwise it picks a supported pose uniformly at random.
    /// </summary>
    private bool SelectNewShootingPose( UnitNode node, ref ShootingPoses selectedPose )
    {
      if ( node == null || ( node is EnemyFiringNode ) == false )
      {
        return false;
      }
      ShootingPoses[] alowedPoses = (node as EnemyFiringNode).ShootingPosesSupported;
      if ( alowedPoses == null || alowedPoses.Length == 0 )
      {
        return false;
      }
      selectedPose = alowedPoses[ UnityEngine.Random.Range( 0, alowedPoses.Length ) ];
      return true;
    }

    // Transitions

    private IStateHandle SelectInitialRelocation( object message )
    {
      // Default used when no free node is found in the unit's zone and frontline.
      var nextState = _undefinedSituationState;
      EnemyFiringNode relocateTo = null;
      if ( TryGettingFiringNodeForRelocation( ref relocateTo, true ) )
      {
        // The initial relocation may use open-space nodes and takes no relocation ticket.
        nextState = _relocateToFiringPointsState.SetImplementation( new War_RelocateToFiringPoints( me, relocateTo, null ) );
      }
      return nextState;
    }

    /// <summary>
    /// Returns null, keeping the current state, unless the protagonist can shoot from this unit's
    /// zone, a 50 percent roll succeeds, the node supplies a pose and a ticket is granted.
    /// </summary>
    private IStateHandle SelectWarActionBehaviour( ReadyForWarAction message )
    {
      IStateHandle nextState = null;
      if ( nextState == null )
      {
        // try shootings
        PlayerNode protagonistsNode = (GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode);
        if ( protagonistsNode.CanShootFrom( me.placingBehaviour.CurrentNode.Zone ) == true && UnityEngine.Random.Range( 0.0f, 1.0f ) < 0.5f )
        {
          ShootingPoses shootingPose = ShootingPoses.OpenSpaceCrouch;
          if ( SelectNewShootingPose( me.placingBehaviour.CurrentNode, ref shootingPose ) == true )
          {
            float freeTicketTimeToStartPickingTicketDown = me.settings.covered_state_max_delay_before_action_attempts;
            float freeTicketTimeToTotalCollapse = 2.0f * freeTicketTimeToStartPickingTicketDown;
            // Priority grows with inactivity. With a delay d of 2 s, 2 s inactive gives 0, 4 s
            // gives 0.5 and 6 s or more gives 1, which shortens the pool's global cooldown.
            float ticketPriority01 = Mathf.Clamp01( ( message.inactivityTime - freeTicketTimeToStartPickingTicketDown ) / freeTicketTimeToTotalCollapse );
            ITicket ticket = null;
            if ( me.placingBehaviour.CurrentNode.isCover )
            {
              ticket = me.ticketSystem.coveredShootingTickets.GetTicket( ticketPriority01 );
            }
            else
            {
              ticket = me.ticketSystem.openSpaceShootingTickets.GetTicket( ticketPriority01 );
            }
            if ( ticket != null )
            {
              AbilityType activeAbility;
              // An active ability replaces the shot and takes over the same ticket, which the
              // ability substate returns on Deactivate.
              if ( GameplayController.GameplayAbilityController.CanApplyActiveAbility( me, out activeAbility ) )
              {

                switch ( activeAbility )
                {
                  case AbilityType.DroneDisabler:
                    {
                      nextState = _shootingSequenceState.SetImplementation( new War_UseDroneDisabeAbilitySequence( me, ticket ) );
                      break;
                    }
                  case AbilityType.FriendsShielder:
                    {
                      nextState = _shootingSequenceState.SetImplementation( new War_UseShieldFriendsAbilitySequence( me, ticket ) );
                      break;
                    }
                  case AbilityType.FriendsHealer:
                    {
                      nextState = _shootingSequenceState.SetImplementation( new War_UseHealFriendsAbilitySequence( me, ticket ) );
                      break;
                    }
                  case AbilityType.AngryFriends:
                    {
                      nextState = _shootingSequenceState.SetImplementation( new War_UseAngryFriendsAbilitySequence( me, ticket ) );
                      break;
                    }
                }
              }
              // Also reached when the ability is none of the four cases.
              if ( nextState == null )
              {
                nextState = _shootingSequenceState.SetImplementation( NewShootingSequence( ticket, shootingPose ) );
              }
            }
          }
        }
      }
      return nextState;
    }

    private IStateHandle SelectBehaviourOnCoveredNodeAfterArrival( FirePointWithCoverReached message )
    {
      // True while at most one arrival has been counted and no shooting session has finished on
      // this node.
      bool isFirstNode = counters.relocationsCount <= 1 && counters.nodeShootingSessions == 0;
      return _hidingLoopState.SetImplementation( new War_HidingLoop( me, message.coverPoseTaken, isFirstNode ) );
    }

    /// <summary>
    /// Falls back to the undefined state if the node offers no pose.
    /// </summary>
    private IStateHandle SelectBehaviourOnOpenSpaceNodeAfterArrival( object message )
    {
      var nextState = _undefinedSituationState;
      ShootingPoses shootingPose = ShootingPoses.OpenSpaceCrouch;
      if ( SelectNewShootingPose( me.placingBehaviour.CurrentNode, ref shootingPose ) == true )
      {
        nextState = _openSpaceLoopState.SetImplementation( new War_OpenSpaceLoop( me, shootingPose ) );
      }
      return nextState;
    }

    private IStateHandle VerifySniperTarget( object message )
    {
      // A sniper whose target is in cover leaves the sequence and picks what to do next; otherwise
      // null keeps the sequence running.
      if ( GameplayController.PlayerController.Protagonist.IsCovering == true )
      {
        return SelectBehaviourAfterShooting( message );
      }
      else
      {
        return null;
      }
    }

    private IStateHandle VerifySniperDroneTarget( object message )
    {
      // Likewise, the drone-targeting sequence is left once the protagonist's drone is gone.
      if ( GameplayController.PlayerController.ProtagonistSupportDrone == null )
      {
        return SelectBehaviourAfterShooting( message );
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Candidates are unoccupied firing nodes in the unit's zone and frontline, and only covered
    /// ones unless canUseOpenSpaceNodes is set. The current node is excluded, one candidate is
    /// picked at random, and relocationNode is left unchanged on false.
    /// </summary>
    private bool TryGettingFiringNodeForRelocation( ref EnemyFiringNode relocationNode, bool canUseOpenSpaceNodes )
    {
      int myZone = me.placingBehaviour.CurrentNode.Zone;
      int myFrontline = me.placingBehaviour.CurrentNode.Frontline;
      Predicate<UnitNode> selectionFunc = ( UnitNode n ) =>
        {
          return n is EnemyFiringNode && n.Zone == myZone && n.Frontline == myFrontline && ( canUseOpenSpaceNodes == true || n.isCover == true ) && ( ( n is IOccupiedNode ) == false || (n as IOccupiedNode).IsOccupied == false );
        };
      List<UnitNode> allAppropriateNodes = me.nodes.GetAllNodes().FindAll( selectionFunc );
      if ( me.placingBehaviour.CurrentNode != null ) // safety check
      {
        allAppropriateNodes.Remove( me.placingBehaviour.CurrentNode ); // don't count current node - leave it
      }
      if ( allAppropriateNodes.Count == 0 )
      {
        return false;
      }
      relocationNode = allAppropriateNodes[ UnityEngine.Random.Range( 0, allAppropriateNodes.Count ) ] as EnemyFiringNode;
      return true;
    }

    private IStateHandle SelectBehaviourAfterShooting( object message )
    {
      // check do we need to relocate, you know
      bool needToStartRelocating = counters.nodeHadDamage && counters.hpPortionLeft < me.settings.hp_portion_left_when_start_want_to_relocate_asap;
      bool isMinTimeOnNodePassed = ( Time.time - counters.nodeArrivalTimestamp ) >= me.settings.min_time_on_node_before_relocation_allowed;
      // Random.Range with ints excludes the upper bound, so the + 1 makes the maximum reachable
      // and the - 1 lowers the result: min 2 and max 4 give 1, 2 or 3 sessions.
      int desiredShootingSessionsToRelocate = UnityEngine.Random.Range( me.settings.min_shooting_sessions_before_relocation_desired, me.settings.max_shooting_sessions_before_relocation_desired + 1 ) - 1; // second arg must be inclusive
      bool isItTimeToLeaveThisNodeYet = counters.nodeShootingSessions >= desiredShootingSessionsToRelocate;
      if ( me.settings.allow_relocation == true )
      {
        // Heavy damage on this node forces a relocation attempt regardless of time spent or
        // session count.
        if ( needToStartRelocating || ( isMinTimeOnNodePassed && isItTimeToLeaveThisNodeYet == true ) )
        {
          EnemyFiringNode relocateTo = null;
          // Relocations after shooting go only to covered nodes.
          if ( TryGettingFiringNodeForRelocation( ref relocateTo, false ) == true )
          {
            if ( me.settings.use_relocation_tickets == true )
            {
              // try gettings newNode tickets
              ITicket ticket = me.ticketSystem.relocationTickets.GetTicket();
              // Without a granted relocation ticket the unit falls through and stays on its node.
              if ( ticket != null )
              {
                return _relocateToFiringPointsState.SetImplementation( new War_RelocateToFiringPoints( me, relocateTo, ticket ) );
              }
            }
            else
            {
              return _relocateToFiringPointsState.SetImplementation( new War_RelocateToFiringPoints( me, relocateTo, null ) );
            }
          }
        }
      }

      // stay in our current position
      if ( me.placingBehaviour.CurrentNode.isCover )
      {
        // Staying uses the cover loop on cover nodes and a fresh open-space pose otherwise.
        return _hidingLoopState.SetImplementation( new War_HidingLoop( me, false ) );
      }

      ShootingPoses shootingPose = ShootingPoses.OpenSpaceCrouch;
      if ( SelectNewShootingPose( me.placingBehaviour.CurrentNode, ref shootingPose ) == true )
      {
        return _openSpaceLoopState.SetImplementation( new War_OpenSpaceLoop( me, shootingPose ) );
      }

      // there was an error, we can't do anything now
      return _undefinedSituationState;
    }
  }
}
