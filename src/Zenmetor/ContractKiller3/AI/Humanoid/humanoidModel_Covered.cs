/*
 * Runs the covered mode: it puts the animator into the covered pose and lets animation drive root
 * motion. While layer 0 is still transitioning into a covered-tagged state, Tick slides the XZ
 * anchor from where the transition began toward the base position. Idle, reload and weapon switch
 * actions go through one action slot, where each new action aborts the running one. The weapon
 * switch callback runs on its own 0.5 second timer, separate from the action's completion.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{    
    public class HumanoidModel_Covered : HumanoidModel.IMode, IHumanoidCoveredModel
    {
        // state constants
        private static readonly int COVERED_POSE_PARAM_ID = Animator.StringToHash( "CoveredPose" );
        private static readonly int COVERED_MODE = 1;

        // idle counter
        private const int IDLE_ANIMATIONS_COUNT = 4;
        /// <summary>
        /// Starts at a random value from 0 to 3, so the first idle animation is chosen at random.
        /// </summary>
        private int _lastIdleActionId = Random.Range( 0, IDLE_ANIMATIONS_COUNT );

        private static readonly int FIRING_FLAG = Animator.StringToHash( "FlagShootingFiring" );

        private const int RELOAD_ACTION_ID = 99;
        private const int WEAPON_SWITCH_ID = 98;

        // parameters
        public HumanoidModel_Covered.Parameters _currentParameters;

        // tools
        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        public HumanoidModel_Covered( IAnimatorTools animatorTools, IRootMotion rootMotion )
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;
        }

        #region IMode implementation

        public string Tag { get { return "covered"; } }

        public void Activate( object parameters )
        {
            _currentParameters = (HumanoidModel_Covered.Parameters)parameters;

            // anim state
            _animatorTools.animator.SetInteger( COVERED_POSE_PARAM_ID, (int)_currentParameters.pose );
            _animatorTools.animator.SetInteger( "RequestedMode", COVERED_MODE );
            _animatorTools.animator.SetBool( FIRING_FLAG, false );

            // root motion
            _rootMotion.SetXZModeAnimation();
            _rootMotion.SetYModeAnimation();
            // Vector3.zero marks the start point as not yet captured, so the next covered
            // transition records a fresh one.
            transitionStartPosition = Vector3.zero;
        }

        public void Deactivate()
        {
            if ( _currentAction != null )
            {
                _currentAction.Abort();
            }
        }
        
        public void Tick()
        {
            if ( _currentAction != null )
            {
                _currentAction.Tick();
            }

            if ( _waitForWeaponSwitch > float.Epsilon )
            {
                _waitForWeaponSwitch -= Time.deltaTime;
                // The callback is taken and cleared before it runs, so it fires once per switch
                // request.
                if ( _waitForWeaponSwitch <= float.Epsilon )
                {
                    if ( _onWeaponSwitch != null )
                    {
                        var onSwitch = _onWeaponSwitch;
                        _onWeaponSwitch = null;
                        onSwitch();
                    }
                }
            }
            
            // smart motion interpolation while entering
            AnimatorStateInfo mainLayerInfo;
            if ( _animatorTools.animator.IsInTransition( 0 ) )
            {
                mainLayerInfo = _animatorTools.animator.GetNextAnimatorStateInfo( 0 );
                if ( mainLayerInfo.IsTag( Tag ) )
                {
                    AnimatorTransitionInfo transitionInfo = _animatorTools.animator.GetAnimatorTransitionInfo( 0 );
                    // remember transition start point and store it till end of transition or until idle action
                    if ( transitionStartPosition == Vector3.zero )
                    {
                        transitionStartPosition = _rootMotion.position;
                    }
                    // mixing fixed point and trajectory basis
                    _rootMotion.SetXZModeFixedPoint( Vector3.Lerp( transitionStartPosition, _currentParameters.basePosition, transitionInfo.normalizedTime ) );
                    _rootMotion.SetYModeTrajectory();
                }
            }

        }        
    
        #endregion

        #region HumanoidModel_Covered implementation

        /// <summary>
        /// Cycles the ids 1 to 4 in order. Example: from 3 it plays 4, and the next call goes to 5,
        /// which wraps to 1.
        /// </summary>
        public void DoIdleAnim( System.Action onComplete )
        {
            _lastIdleActionId++;
            if ( _lastIdleActionId > IDLE_ANIMATIONS_COUNT )
            {
                _lastIdleActionId = 1;
            }

            DoAction( _lastIdleActionId, onComplete );

        }

        public void DoReload( System.Action onComplete )
        {
            DoAction( RELOAD_ACTION_ID, onComplete );
        }

        /// <summary>
        /// Aborts any running action and resets the blend start point. The completion delegate
        /// clears the slot before calling onComplete, and onComplete may be null.
        /// </summary>
        private void DoAction( int id, System.Action onComplete )
        {
            if ( _currentAction != null )
            {
                _currentAction.Abort();
            }

            transitionStartPosition = Vector3.zero;
            _currentAction = new GenericIdleAction( _animatorTools, id, delegate
            {
                _currentAction = null;
                if ( onComplete != null )
                {
                    onComplete();
                }
            } );
        }

        /// <summary>
        /// Calling again within 0.5 seconds restarts the timer and replaces the pending switch
        /// callback.
        /// </summary>
        public void DoSwitchWeapon( System.Action onSwitch, System.Action onComplete )
        {
            _waitForWeaponSwitch = 0.5f;
            _onWeaponSwitch = onSwitch;
            DoAction( WEAPON_SWITCH_ID, onComplete );
        }

        private IHumanoidAction _currentAction;
        private Vector3 transitionStartPosition;
        
        private float _waitForWeaponSwitch;
        private System.Action _onWeaponSwitch;

        #endregion



        public struct Parameters
        {
            public CoveredPoses pose;
            public Vector3 basePosition;
            public Vector3 baseDirection;
        }
    }

}
