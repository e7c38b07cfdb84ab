/*
 * Keeps the player in a zoomed first-person view holding the LawRocketLauncher, fires it on input,
 * and leaves only after a view change it requested has finished. OnEnter subscribes to messages,
 * switches and readies the launcher, and sends view and HUD messages. Exits for third person and
 * throwing store their target states in _actionsForExit, send an immediate third-person view
 * change, and OnViewChangeFinished then passes that list to StateNeedToBeChangedTo. After a
 * throwable lands with no launcher ammo left, OnUpdate waits about a second and then exits once
 * IsStandOnShooting is true. _isLawRocketHided makes HideLawRocket run its body at most once per
 * entry and also blocks firing.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
  public class PlayerStateInLawRocketScope : PlayerState,
      Message.ISubscriber, 
      MessageHUDState.ISubscriber, 
      MessageInput.ISubscriber,  
      MessageLowAmmo.ISubscriber,
      MessagePlayerMoveToNode.ISubscriber, 
      MessageThrowableReachedDestination.ISubscriber, 
      MessageViewChangeFinished.ISubscriber,            
      PlayerStateProperty.IAbleToSwitchWeapon
  {
    /// <summary>
    /// Seconds OnUpdate counts down after a throwable lands with zero ammo before it tries the
    /// automatic exit.
    /// </summary>
    private const float TIME_BEFORE_AUTO_EXIT = 1f;
    private PlayerCrouchingBehaviour _playerCrouching;

    /// <summary>
    /// Set by HideLawRocket or by MoveToNode. While true, Fire presses do nothing and HideLawRocket
    /// returns at once. Reset in OnEnter.
    /// </summary>
    private bool _isLawRocketHided;
    /// <summary>
    /// True only between a qualifying OnThrowableReachedDestination and the automatic exit
    /// performed in OnUpdate.
    /// </summary>
    private bool _canTryExit;
    private float _timer;

    /// <summary>
    /// Non-null means an exit is pending until the next view change finishes. SwitchToThirdPerson
    /// and PrepareToThrow ignore further requests while it is set.
    /// </summary>
    private System.Type[] _actionsForExit;
    /// <summary>
    /// Written to the protagonist's BaseLayerAction on entry.
    /// </summary>
    public const int FIRE_POSITION_ACTION_ID = 500;

    protected override void OnEnter(PlayerState prevState)
    {
      // All of these subscriptions are dropped by UnsubscribeFromAll in OnExit and OnDestroy.
      GameMessenger.Get<MessageInput>().Subscribe(this);
      GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
      GameMessenger.Get<MessageLowAmmo>().Subscribe(this);
      GameMessenger.Get<MessageThrowableReachedDestination>().Subscribe(this);
      GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
      GameMessenger.Get<MessageHUDState>().Subscribe(this);

      base.OnEnter(prevState);
      GetPlayerController().PlaySound(PlayerSounds.Sound.ZoomIn);

      GetPlayerController().SetPlayerModelVisibility(false);
      GetPlayerController().WeaponController.SwitchToConsumableShootingWeapon(WeaponType.LawRocketLauncher);
      // Ends any reload on the launcher that was just switched to.
      GetPlayerController().WeaponController.CurrentWeapon.FinishReloading();

      (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.ZoomInstant(false);
      // Cached for OnUpdate, OnPlayerMoveToNode and ProcessPressed, which all gate on its
      // IsStandOnShooting.
      _playerCrouching = GetPlayerController().Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour;

      GameMessenger.Get<MessageViewChangeImmediately>().Send(ViewType.FirstPersonZooming);
      GameMessenger.Get<MessageHUDState>().Send(HUDState.LawRocketShooting);

      GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);

      GetPlayerController().Protagonist.animationBehaviour.BaseLayerAction = FIRE_POSITION_ACTION_ID;
      GetPlayerController().Protagonist.rootMotion.SetXZModeAnimation();
  
      // PlayerStateMachine keeps one reused instance per state type, so both flags must be reset
      // on every entry.
      _canTryExit = false;
      _isLawRocketHided = false;      
    }
    
    protected override void OnExit()
    {
      // Unsubscribe first so that no message handler runs during the teardown below.
      GameMessenger.UnsubscribeFromAll(this);
      // Null-checked because OnExit also runs when PlayerStateMachine is destroyed.
      if (GetPlayerController() != null)
      {
        GetPlayerController().PlaySound(PlayerSounds.Sound.ZoomOut);
      }

      // Does nothing if MoveToNode or an earlier HideLawRocket call already set _isLawRocketHided.
      HideLawRocket();
      
      base.OnExit();
    }
    
    protected override void OnDestroy()
    {
      GameMessenger.UnsubscribeFromAll(this);
      base.OnDestroy();
    }
    
    protected override void OnUpdate()
    {
      base.OnUpdate();
      if (_canTryExit)
      {
        _timer -= Time.deltaTime;
        // If the player is not standing when the timer expires, the check repeats every frame
        // until they are. The trigger is released before the view change is requested.
        if (_timer < 0 && _playerCrouching.IsStandOnShooting)
        {
          GetPlayerController().WeaponController.Fire(false);
          SwitchToThirdPerson();
          // Cleared so the automatic exit is requested once. SwitchToThirdPerson would also ignore
          // a repeat while _actionsForExit is set.
          _canTryExit = false;
        }
      }
    }

    #region MessagePlayerMoveToNode
    public void OnPlayerMoveToNode(PlayerNode node)
    {
      // Move requests are dropped while the player is not IsStandOnShooting.
      if (_playerCrouching.IsStandOnShooting)
      {
        MoveToNode(node);
      }
    }
    #endregion MessagePlayerMoveToNode
    
    #region MessageHUDState
    public void OnHUDStateChanged(HUDState state)
    {
      // On ReadyToStart the player model is shown again and the launcher is put away, without
      // leaving this state.
      if (state == HUDState.ReadyToStart)
      {
        GetPlayerController().SetPlayerModelVisibility(true);
        HideLawRocket();
      }
    }
    #endregion MessageHUDState
    
    #region MessageInput
    public void OnInput(MessageInput.Type inputType, bool pressed)
    {
      if (pressed)
      {
        ProcessPressed(inputType);
      }
      else
      {
        ProcessUnPressed(inputType);
      }
    }
    #endregion MessageInput
    
    #region MessageLowAmmo
    public void OnLowAmmo()
    {
      GetPlayerController().WeaponController.Fire(false);
    }
    #endregion MessageLowAmmo

    #region MessageThrowableReachedDestination 
    public void OnThrowableReachedDestination(Vector3 position, ThrowableWeapon weapon)
    { 
      // Only a non-null throwable landing with the launcher at 0 ammo starts the countdown. A
      // later landing resets the timer to the full second.
      if (weapon != null && GetPlayerController().WeaponController.GetCurrentWeaponAmmo() == 0)
      {
        _canTryExit = true;
        _timer = TIME_BEFORE_AUTO_EXIT;
      }
    }
    #endregion MessageThrowableReachedDestination
    
    #region MessageViewChangeFinished
    public void OnViewChangeFinished(ViewType viewType)
    {
      // Any finished view change completes a pending exit. The list is cleared afterwards so a
      // later view change does not re-request it.
      if (_actionsForExit != null)
      {
        StateNeedToBeChangedTo(_actionsForExit);
        _actionsForExit = null;
      }
    }
    #endregion MessageViewChangeFinished
    
    public void ProcessPressed(MessageInput.Type inputType)
    {      
      switch (inputType)
      {
        case MessageInput.Type.Crouch:
        case MessageInput.Type.SwitchWeapon:
        case MessageInput.Type.UseLawRocket:
          // Crouch, SwitchWeapon and UseLawRocket all leave for third person, but only while
          // standing.
          if (_playerCrouching.IsStandOnShooting)
          {
            SwitchToThirdPerson();
          }
          break;
        case MessageInput.Type.UseThrowingKnife:
          if (GetPlayerController().CanThrow(CountableItemType.knife))
          {
            PrepareToThrow(CountableItemType.knife);
          }
          break;
        case MessageInput.Type.UseStickyGrenade:
          if (GetPlayerController().CanThrow(CountableItemType.sticky_grenade))
          {
            PrepareToThrow(CountableItemType.sticky_grenade);
          }
          break;
        case MessageInput.Type.Fire:
          // A press fires only with ammo left and the launcher not hidden. MessagePlayerRocketFire
          // is sent once for each press that fires.
          if (GetPlayerController().WeaponController.GetCurrentWeaponAmmo() > 0 && !_isLawRocketHided)
          {
            GetPlayerController().WeaponController.Fire(true);
            GameMessenger.Get<MessagePlayerRocketFire>().Send();
          }
          break;
      }
    }
    
    public void ProcessUnPressed(MessageInput.Type inputType)
    {
      switch (inputType)
      {
        case MessageInput.Type.Fire:
          // Releasing Fire always releases the trigger, whatever the ammo or hide state.
          GetPlayerController().WeaponController.Fire(false);
          break;
      }
    }
    
    private void SwitchToThirdPerson()
    {
      // The target is stored here but only requested in OnViewChangeFinished, after the
      // ThirdPerson view change sent below has completed.
      if (_actionsForExit == null)
      {
        _actionsForExit = new System.Type[] { typeof(PlayerStateThirdPerson) };
        GameMessenger.Get<MessageViewChangeImmediately>().Send(ViewType.ThirdPerson);
        return;
      }
    }
    
    private void PrepareToThrow(CountableItemType type)
    {
      if (_actionsForExit == null)
      {
        // The throwable type is set on the shared PlayerStatePrepareToThrow instance before it is
        // queued behind PlayerStateTransitionTo3.
        GetState<PlayerStatePrepareToThrow>().SetThrowableType(type);
        _actionsForExit = new[] { typeof(PlayerStateTransitionTo3), typeof(PlayerStatePrepareToThrow) };
        GameMessenger.Get<MessageViewChangeImmediately>().Send(ViewType.ThirdPerson);
        return;
      }
    }
    
    private void MoveToNode(PlayerNode node)
    {
      if (_actionsForExit == null)
      {
        // Unlike the other exits, this one is requested at once without waiting for a view change.
        // The launcher is hidden by the callback that runs when the transition's view change ends.
        GetState<PlayerStateTransitionToRun>().SetTargetNode(node);
        GetState<PlayerStateTransitionToRun>().SetActionOnEndTransitionView(GetPlayerController().WeaponController.HideConsumableShootingWeapon);
        
        StateNeedToBeChangedTo(new System.Type[] { typeof(PlayerStateTransitionToRun), typeof(PlayerStateRun)});
        // Blocks further Fire presses and stops OnExit's HideLawRocket from hiding the launcher a
        // second time.
        _isLawRocketHided = true;
      }
    }
    
    private void HideLawRocket()
    {
      if (!_isLawRocketHided)
      {
        _isLawRocketHided = true;
        // Each reference is checked separately because this runs from OnExit during teardown as
        // well as from OnHUDStateChanged.
        if (GetPlayerController() != null)
        {
          if (GetPlayerController().WeaponController != null)
          {
            GetPlayerController().WeaponController.HideConsumableShootingWeapon();
            GetPlayerController().WeaponController.Fire(false);
          }

          if (GetPlayerController().Protagonist != null)
          {
            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
          }
        }
      }
    }
  }
}
