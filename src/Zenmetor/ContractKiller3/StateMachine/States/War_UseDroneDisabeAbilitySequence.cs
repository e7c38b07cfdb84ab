/*
 * Has a sniper-rifle unit aim at the protagonist's support drone and apply the DroneDisabler
 * ability instead of shooting. Activate starts the shooting pose and a timed aim at the drone.
 * When aiming completes, the laser sight flashes and SniperReadyToShootToDrone is raised. At the
 * flash peak the ability is applied, and ShootingSequenceFinished follows 0.5 s later. Taking
 * damage aborts the sequence with a 1 s delay instead. Deactivate cancels pending delays, switches
 * the sight off and returns the ticket.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine.Events;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
  public class War_UseDroneDisabeAbilitySequence : BaseSubstate, IStateImplementation
  {

    private AISniperRifleWeapon _weapon;

    private ITicket _ticket;


    private SupportDrone.SupportDrone _drone;

    /// <summary>
    /// Throws ArgumentException unless the weapon is an AISniperRifleWeapon and the protagonist
    /// currently has a support drone.
    /// </summary>
    public War_UseDroneDisabeAbilitySequence( IAIControllable me, ITicket ticket )
      : base( me )
    {
      if ( me.weapon is AISniperRifleWeapon == false )
      {
        throw new ArgumentException( string.Format( "Weapon must be a {0} but it is a {1}.", typeof( AISniperRifleWeapon ).Name, (me.weapon != null) ? me.weapon.GetType().Name : "<null>" ) );
      }
      _weapon = (AISniperRifleWeapon)me.weapon;
      _ticket = ticket;
      _drone = GameplayController.PlayerController.ProtagonistSupportDrone;
      if ( _drone == null )
      {
        throw new ArgumentException( "Protagonist can't have SupportDrone, so can't use this ability" );
      }
    }

    // actual events
    public override void OnEvent( object triggeredEvent )
    {
      base.OnEvent( triggeredEvent );
      // Damage cancels aiming and the sight, then reports the sequence finished after 1 s.
      if ( triggeredEvent is DamageReceived )
      {
        _weapon.TechLaserSight.TargeterOverride = null;
        me.sniperAiming.StopAiming();
        _weapon.TechLaserSight.Switch( false );
        me.runner.StartCoroutine( CoroutineUtils.WaitFor( 1.0f, WeAreDoneHere ) );
      }
    }

    // IStateImplementation

    public void Activate()
    {
      me.model.ToShooting( SelectRandomShootingPose(), () => me.sniperAiming.TargetPosition, OnTookShootingPose );
      // Aiming lasts 0.2 s plus a random time between the configured minimum and maximum.
      float totalAimingTime = 0.2f + UnityEngine.Random.Range( me.settings.shooting_session_min_aiming_time, me.settings.shooting_session_max_aiming_time );
      me.sniperAiming.StartAiming( () => _drone.aimPoint, totalAimingTime, OnAimingComplete );
    }

    private void OnTookShootingPose( IHumanoidShootingModel obj )
    {
      // The sight follows the aim point only once the pose is reached.
      _weapon.TechLaserSight.TargeterOverride = () => me.sniperAiming.TargetPosition;
      _weapon.TechLaserSight.Switch( true );
    }

    private void OnAimingComplete()
    {
      _weapon.TechLaserSight.PlayBoost( UnityEngine.Random.Range( me.settings.sniper_min_flash_time, me.settings.sniper_max_flash_time ), OnFlashAtMax );
      _weapon.TechLaserSight.SwitchRay( false );
      // WarState answers this event by leaving the sequence if the drone is already gone.
      me.messaging.TriggerEvent( BaseEvent<SniperReadyToShootToDrone>.Instance );
    }

    private void OnFlashAtMax()
    {
      // The ability is cast from the weapon's position to the drone's aim point.
      GameplayController.GameplayAbilityController.ApplyAbility( AbilityType.DroneDisabler, me as BaseAIUnit, _weapon.transform.position, _drone.aimPoint );
      me.sniperAiming.StopAiming();
      _weapon.TechLaserSight.Switch( false );
      _weapon.TechLaserSight.TargeterOverride = null;
      me.runner.StartCoroutine( CoroutineUtils.WaitFor( 0.5f, WeAreDoneHere ) );
    }

    private void WeAreDoneHere()
    {
      me.messaging.TriggerEvent( BaseEvent<ShootingSequenceFinished>.Instance );
    }

    public void Deactivate()
    {
      // Cancels the WaitFor delays started on me.runner, so WeAreDoneHere cannot fire after
      // deactivation.
      me.runner.StopAllCoroutines();
      _weapon.TechLaserSight.TargeterOverride = null;
      me.sniperAiming.StopAiming();
      _weapon.TechLaserSight.Switch( false );
      // Cleared after return so that a second Deactivate does not return the ticket again.
      if ( _ticket != null )
      {
        _ticket.Return();
        _ticket = null;
      }
    }

    // other stuff

    private ShootingPoses SelectRandomShootingPose()
    {
      // Assumes the current node is a firing node with at least one pose. WarState builds this
      // sequence only after SelectNewShootingPose has succeeded on that node.
      var allPoses = ( me.placingBehaviour.CurrentNode as EnemyFiringNode ).ShootingPosesSupported;
      return allPoses[ UnityEngine.Random.Range( 0, allPoses.Length ) ];
    }
  }
}
