/*
 * Runs the idle mode: it sets the idle pose in the animator and pins root motion XZ to the base
 * position. Look-at is turned off whenever the mode starts or stops. Idle actions share one action
 * slot, where each new action aborts the running one. An action descriptor is either completed at
 * once when empty or mapped onto one of four generic idle animations.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{        
    public class HumanoidModel_Idle : HumanoidModel.IMode, IHumanoidIdleModel
    {
        // AI options
        private const float LOOKAT_SWITCH_TIME               = 0.4f;				// time to blend in/out lookAt action
        
        // state constants
        private static readonly int IDLE_POSE_PARAM_ID	= Animator.StringToHash( "IdlePose" );
        private static readonly int IDLE_MODE			= 0;

        private static readonly int FIRING_FLAG = Animator.StringToHash( "FlagShootingFiring" );

        // tools
        private IAnimatorTools _animatorTools;
        private    IRootMotion _rootMotion;

        // mode parameters
        private HumanoidModel_Idle.Parameters _currentParameters;

        private IHumanoidAction _currentAction;

        public HumanoidModel_Idle( IAnimatorTools animatorTools, IRootMotion rootMotion )
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;            
        }
        
        #region IMode implementation

        public string Tag { get { return "idle"; } }

        public void Activate( object parameters )
        {
            _currentParameters = (HumanoidModel_Idle.Parameters)parameters;

            // anim state
            _animatorTools.animator.SetInteger( IDLE_POSE_PARAM_ID, (int)_currentParameters.pose );
            _animatorTools.animator.SetInteger( "RequestedMode", IDLE_MODE );
            _animatorTools.animator.SetBool( FIRING_FLAG, false );

            // root motion
            _rootMotion.SetXZModeFixedPoint( _currentParameters.basePosition );
            
            // turn off looking
            DisableLookAt();
        }

        /// <summary>
        /// Unlike the covered mode, the aborted action is also cleared, so it is not ticked or
        /// aborted again.
        /// </summary>
        public void Deactivate()
        {
            if ( _currentAction != null )
            {
                _currentAction.Abort();
                _currentAction = null;
            }

            DisableLookAt();
        }

        public void Tick()
        {
            // action update
            if ( _currentAction != null )
            {
                _currentAction.Tick();
            }

            // Pressing the P key aborts the running action.
            if ( Input.GetKeyDown( KeyCode.P ) && _currentAction != null )
            {
                _currentAction.Abort();
            }
        }

        #endregion
        #region IHumanoidIdleModel implementation
        
        public void EnableLookAt( System.Func<Vector3> targeter )
        {
            _animatorTools.EnableLookAt( targeter, LOOKAT_SWITCH_TIME, false );
        }
        public void DisableLookAt()
        {
            _animatorTools.DisableLookAt( LOOKAT_SWITCH_TIME );
        }

        #endregion

        #region IHumanoidIdleModel actions

        /// <summary>
        /// Folds any non-negative id into 1 to 4, for example 6 becomes 3. onComplete is called
        /// with no null check, so it must not be null.
        /// </summary>
        private void PlayAction( int actionId, System.Action onComplete )
        {
            if ( _currentAction != null )
            {
                _currentAction.Abort();
            }
            actionId = 1 + ( actionId % 4 );
            _currentAction = new GenericIdleAction( _animatorTools, actionId, delegate
            {
                _currentAction = null;
                onComplete();
            } );
        }

        public void DoAction( IIdleActionDesc actionDesc, System.Action onComplete )
        {
            if ( actionDesc == null )
            {
                throw new System.ArgumentNullException( "actionDesc" );
            }

            // An empty descriptor completes at once, inside this call, and leaves any running
            // action alone.
            if ( actionDesc is EmptyIdleActionDesc )
            {
                onComplete();
                return;
            }            

            SimpleIdleActionDesc d = actionDesc as SimpleIdleActionDesc;
            PlayAction( d.IdleActionId, onComplete );
        }

        public void DoAlertWaving( System.Action onComplete )
        {
            if ( _currentAction != null )
            {
                _currentAction.Abort();
            }
            // Replaces any running action with an atomic action built from the alert state and
            // trigger hashes; onComplete goes straight to that action.
            _currentAction = new AtomicAction(  _animatorTools,
                                                0,
                                                Animator.StringToHash( "alert_action" ),
                                                Animator.StringToHash( "AlertActionTrigger" ),
                                                1,
                                                onComplete );
        }        

        public struct Parameters
        {
            public IdlePoses pose;
            public Vector3 basePosition;
            public Vector3 baseDirection;
        }

        #endregion
    }
}
