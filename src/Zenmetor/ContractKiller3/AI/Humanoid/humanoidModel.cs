/*
 * Drives a humanoid's animator through a set of modes (idle, covered, shooting, motion, motion
 * shooting), and only one mode is active at a time. Each public To/Relocate call builds parameters
 * for a mode, stores a pending ready callback and swaps the active mode. Update ticks that mode,
 * then fires the callback once layer 0 settles in a state tagged with the mode's Tag. Relocations
 * chain: the motion mode's arrival delegate stores the end point as the new base and moves to the
 * follow-up mode. Hit reactions, grip layers and alternate shooting animations are tracked here
 * alongside the active mode.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{

    public class HumanoidModel : IHumanoidModel
    {
        /// <summary>
        /// Each mode receives its own typed Parameters struct boxed as object in Activate, is told
        /// to stop through Deactivate, and is ticked every frame while active. Tag must match the
        /// animator state tag the mode settles into, or the ready callback never fires.
        /// </summary>
        public interface IMode
        {
            string Tag { get; }
            void Activate( object parameters );
            void Deactivate();
            void Tick();
        }

        private IMode _activeMode;
        /// <summary>
        /// Pending ready callback, already wrapped to take the mode as object; it is cleared as
        /// soon as it fires and replaced by each new mode request.
        /// </summary>
        private Action<object> _onReady;

        // modes
        private HumanoidModel_Idle _idleMode;
        private HumanoidModel_Covered _coveredMode;
        private HumanoidModel_Shooting _shootingMode;
        private HumanoidModel_Motion _motionMode;
        private HumanoidModel_MotionShooting _motionShootingMode;

        // tools
        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        // settings
        private AIHumanoidWeaponGrip _weaponGrip;
        
        // current state
        private bool _isCrouchAiming;
        /// <summary>
        /// Remembered so Hit can tell a crouched cover apart from the other cover poses.
        /// </summary>
        private CoveredPoses _lastCoverPose;
        /// <summary>
        /// Anchor for the covered mode: set by Init and by each relocation's arrival, not by every
        /// mode change.
        /// </summary>
        private Vector3 _basePosition;
        private Vector3 _baseDirection;

        // transitional states
        private float _hitFullTimer;
        private float _hitLimitedTimer;
        /// <summary>
        /// Random 0.3 to 0.45 second cooldown during which further hits are ignored.
        /// </summary>
        private float _hitDelay;
        /// <summary>
        /// Set from the hipShooting flag; when false, shooting never enables the alternate
        /// animation layer.
        /// </summary>
        private bool _allowedAltAnimations;

        // hit layer weights and durations
        private const int HIT_FULL_LAYER = 8;
        private const float HIT_FULL_WEIGHT = 0.8f;
        private const int HIT_LIMITED_LAYER = 9;
        private const float HIT_LIMITED_WEIGHT = 0.5f;
        private const float HIT_ENTER_TIME = 0.25f;
        private const float HIT_EXIT_TIME = 0.45f;
        private const float HIT_MIN_INTERVAL_TIME = 0.3f;
        private const float HIT_MAX_INTERVAL_TIME = 0.45f;

        /// <summary>
        /// Each mode is created once here and reused on every switch, so state kept in a mode
        /// object carries over between activations.
        /// </summary>
        public HumanoidModel(IAnimatorTools animatorTools, IRootMotion rootMotion)
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;

            _idleMode = new HumanoidModel_Idle(_animatorTools, _rootMotion);
            _coveredMode = new HumanoidModel_Covered(_animatorTools, _rootMotion);
            _shootingMode = new HumanoidModel_Shooting(_animatorTools, _rootMotion);
            _motionMode = new HumanoidModel_Motion(_animatorTools, _rootMotion);
            _motionShootingMode = new HumanoidModel_MotionShooting(_animatorTools, _rootMotion);
        }

        #region IHumanoidProperties implementation
        public float HandsLevel { get; set; }

        public float StandingYawAimingCorrection { get; set; }
        public float StandingPitchAimingCorrection { get; set; }
        public float CrouchYawAimingCorrection { get; set; }
        public float CrouchPitchAimingCorrection { get; set; }

        public HumanoidModel.IMode CurrentMode { get { return _activeMode; } }

        /// <summary>
        /// The old mode is deactivated before the new one is activated, and the alternate animation
        /// layer is switched off each time, so only shooting can turn it back on.
        /// </summary>
        private void SetMode( IMode newMode, object parameters )
        {
            if ( _activeMode != null )
            {
                _activeMode.Deactivate();
            }
            
            usingAltAnimation = false;
            _activeMode = newMode;
            _activeMode.Activate( parameters );
        }

        public Vector3 position { get { return _rootMotion.position; } }
        public Vector3 direction { get { return _rootMotion.direction; } }
        #endregion

        #region IHumanoidModel implementation
        /// <summary>
        /// Places the transform directly, flattening the facing to the horizontal plane, then
        /// applies the grip and enters standing idle. The root motion object must be a
        /// MonoBehaviour for the transform casts to work. The stored base direction keeps its
        /// original y.
        /// </summary>
        public void Init( Vector3 position, Vector3 direction, AIHumanoidWeaponGrip grip, bool hipShooting )                                    
        {
            _basePosition = position;
            _baseDirection = direction;
            ( _rootMotion as MonoBehaviour ).transform.position = position;
            direction.y = 0f;
            ( _rootMotion as MonoBehaviour ).transform.forward = direction;
            SetupGrip( grip, hipShooting );
            ToIdle( IdlePoses.Standing, null );
        }

        // misc

        public void ReInit( AIHumanoidWeaponGrip grip, bool hipShooting )
        {
            // Duration zero snaps both hit layers to weight zero right away.
            _animatorTools.TweenLayerWeight( HIT_FULL_LAYER, 0f, 0f );
            _animatorTools.TweenLayerWeight( HIT_LIMITED_LAYER, 0f, 0f );
            SetupGrip( grip, hipShooting );
        }

        /// <summary>
        /// Minigun grips never react, and a hit inside the cooldown is dropped. The full layer is
        /// used only while root motion holds a fixed XZ point and the humanoid is not crouched in
        /// cover; otherwise the limited layer is used. Weight is chosen separately: 0.5 when
        /// covered or crouch shooting, else 0.8. Example: a standing cover with a fixed point uses
        /// the full layer at weight 0.5.
        /// </summary>
        public void Hit()
        {
            if ( _weaponGrip == AIHumanoidWeaponGrip.Minigun )
            {
                return;
            }
            if ( _hitDelay > float.Epsilon )
            {
                return;
            }

            int layer;
            if ( _rootMotion.ModeXZ == RootMotionModeXZ.ByFixedPoint && ( !( _activeMode is HumanoidModel_Covered ) || _lastCoverPose != CoveredPoses.Crouch ) )
            {
                layer = HIT_FULL_LAYER;
                _hitFullTimer = HIT_ENTER_TIME;
            }
            else
            {
                layer = HIT_LIMITED_LAYER;
                _hitLimitedTimer = HIT_ENTER_TIME;
            }
            float weight = HIT_FULL_WEIGHT;
            if ( _activeMode is HumanoidModel_Covered || ( _activeMode is HumanoidModel_Shooting && _isCrouchAiming ) )
            {
                weight = HIT_LIMITED_WEIGHT;
            }

            _hitDelay = UnityEngine.Random.Range( HIT_MIN_INTERVAL_TIME, HIT_MAX_INTERVAL_TIME );
            // The layer blends in over 0.25 s; Update sees its timer expire and blends it out over
            // 0.45 s.
            _animatorTools.TweenLayerWeight( layer, weight, HIT_ENTER_TIME );
        }

        /// <summary>
        /// Pistol and minigun each turn on their own layer and turn the other off, and both set
        /// FlagPistol; every other grip clears both layers and the flag.
        /// </summary>
        private void SetupGrip( AIHumanoidWeaponGrip grip, bool hipShooting )
        {
            switch ( grip )
            {
                case AIHumanoidWeaponGrip.Pistol:
                    _animatorTools.animator.SetLayerWeight( 2, 1f );
                    _animatorTools.animator.SetLayerWeight( 4, 0f );
                    _animatorTools.animator.SetBool( "FlagPistol", true );
                    break;
                case AIHumanoidWeaponGrip.Minigun:
                    _animatorTools.animator.SetLayerWeight( 4, 1f );
                    _animatorTools.animator.SetLayerWeight( 2, 0f );
                    _animatorTools.animator.SetBool( "FlagPistol", true );
                    break;
                default:
                    _animatorTools.animator.SetLayerWeight( 2, 0f );
                    _animatorTools.animator.SetLayerWeight( 4, 0f );
                    _animatorTools.animator.SetBool( "FlagPistol", false );
                    break;
            }
            _allowedAltAnimations = hipShooting;
            _weaponGrip = grip;
        }

        private void Log( string logStr )
        {
        }

        // idle

        public void ToIdle( IdlePoses pose, Action<IHumanoidIdleModel> onReady )
        {
            Log( "ToIdle " + pose );
            PrepareOnReadyDelegate( onReady );
            
            // Unlike ToCovered, idle anchors at the current root motion position and direction,
            // not at the stored base.
            HumanoidModel_Idle.Parameters parameters;
            parameters.pose = pose;
            parameters.basePosition = position;
            parameters.baseDirection = direction;
            SetMode( _idleMode, parameters );
        }

        // covers

        public void ToCovered( CoveredPoses pose, Action<IHumanoidCoveredModel> onReady )
        {
            Log( "ToCovered " + pose );
            _lastCoverPose = pose;
            PrepareOnReadyDelegate( onReady );
            
            // The covered mode blends toward the stored base, which a preceding relocation's
            // arrival delegate has just set.
            HumanoidModel_Covered.Parameters parameters;
            parameters.pose = pose;
            parameters.basePosition = _basePosition;
            parameters.baseDirection = _baseDirection;
            
            SetMode( _coveredMode, parameters );
        }

        // shooting

        public void ToShooting( ShootingPoses pose, Func<Vector3> targeter, Action<IHumanoidShootingModel> onReady )
        {
            Log( "ToShooting " + pose );

            // The crouch flag picks the crouch correction angles in CalibratedTargeter and lowers
            // the hit weight in Hit.
            switch ( pose )
            {
                case ShootingPoses.OpenSpaceCrouch:
                case ShootingPoses.CoverCrouchInPlace:
                case ShootingPoses.CoverCrouchStepOutLeft:
                case ShootingPoses.CoverCrouchStepOutRight:                
                    _isCrouchAiming = true;
                    break;
                default:
                    _isCrouchAiming = false;
                    break;
            }

            PrepareOnReadyDelegate( onReady );

            HumanoidModel_Shooting.Parameters parameters = new HumanoidModel_Shooting.Parameters();
            parameters.pose = pose;
            // Wrapped here so the correction reads the crouch flag and correction values each time
            // the targeter is called.
            parameters.targeter = CalibratedTargeter( targeter );
            parameters.grip = _weaponGrip;
            SetMode( _shootingMode, parameters );

            // Must run after SetMode, because SetMode switches the alternate layer off; a standing
            // pose then has an even chance of using it.
            if ( !_isCrouchAiming && _allowedAltAnimations )
            {
                usingAltAnimation = ( UnityEngine.Random.Range( 0, 1f ) < .5f );
            }
        }

        // motion shooting 

        public void ToMotionShooting( Vector3[] trajectory, Func<Vector3> targeter, Action<IHumanoidMotionShootingModel> onMotionStarted, Action<IHumanoidShootingModel> onArrival )
        {
            Log( "ToMotionShooting " );
            // The motion-started callback fires when the animator settles in the motion shooting
            // mode's tagged state; onArrival is handed on to ToShooting.
            PrepareOnReadyDelegate( onMotionStarted );

            HumanoidModel_MotionShooting.Parameters parameters = new HumanoidModel_MotionShooting.Parameters();
            parameters.trajectory = trajectory;
            parameters.targeter = CalibratedTargeter( targeter );
            parameters.grip = _weaponGrip;
            // On arrival the end pose becomes the new base, then shooting resumes standing with
            // the same raw targeter (ToShooting calibrates it), so onArrival becomes the next ready callback.
            parameters.onArrival = delegate
            {
                _basePosition = _rootMotion.position;
                _baseDirection = _rootMotion.direction;       
         
                // no onMotionEnded
                ToShooting( ShootingPoses.OpenSpaceStanding, targeter, onArrival );
            };

            SetMode( _motionShootingMode, parameters );
        }

        // targeting corrections calibration

        public Func<Vector3> CalibratedTargeter( Func<Vector3> targeter )
        {
            return () =>
            {
                // Minigun aim passes the raw target through with no correction.
                if ( _weaponGrip == AIHumanoidWeaponGrip.Minigun )
                {
                    return targeter();
                }

                Vector3 origin = _rootMotion.position + HandsLevel * Vector3.up;
                Vector3 offset = targeter() - origin;

                // yaw correction
                float yawAngle = !_isCrouchAiming ? StandingYawAimingCorrection : CrouchYawAimingCorrection;           
                Quaternion yawRotation = Quaternion.AngleAxis( yawAngle, Vector3.up );
                Vector3 yawOffset = yawRotation * offset;

                // pitch correction
                Vector3 relativeAxis = Vector3.Cross( yawOffset, Vector3.up ).normalized;
                float pitchAngle = !_isCrouchAiming ? StandingPitchAimingCorrection : CrouchPitchAimingCorrection;
                Quaternion pitchRotation = Quaternion.AngleAxis( pitchAngle, relativeAxis );
                Vector3 pitchOffset = pitchRotation * yawOffset;

                Vector3 calibratedTarget = origin + pitchOffset;
                return calibratedTarget;
            };
        }

        // motion

        public void RelocateToIdle( MotionPoses motionPose, Vector3[] trajectory, Vector3 newDirection, IdlePoses idlePose, Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidIdleModel> onReady )
        {
            Log( "RelocateToIdle " + motionPose + "->" + idlePose );
            PrepareOnReadyDelegate( onMotionStarted );

            // final stage 
            HumanoidModel_Motion.Parameters parameters = new HumanoidModel_Motion.Parameters();
            parameters.pose = motionPose;
            parameters.finalDirection = newDirection;
            parameters.trajectory = trajectory;
            parameters.onArrival = delegate
            {
                _basePosition = trajectory[ trajectory.Length - 1 ];
                _baseDirection = newDirection;
                ToIdle( idlePose, onReady );
            };
            SetMode( _motionMode, parameters );
        }

        /// <summary>
        /// Same chain as RelocateToIdle, except the arrival goes to covered, which blends toward
        /// the trajectory end just stored as the base.
        /// </summary>
        public void RelocateToCovered( MotionPoses motionPose, Vector3[] trajectory, Vector3 newDirection, CoveredPoses coveredPose, Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidCoveredModel> onReady )
        {
            Log( "RelocateToCovered " + motionPose + "->" + coveredPose );
            PrepareOnReadyDelegate( onMotionStarted );

            // final stage
            HumanoidModel_Motion.Parameters parameters = new HumanoidModel_Motion.Parameters();
            parameters.pose = motionPose;
            parameters.finalDirection = newDirection;
            parameters.trajectory = trajectory;
            parameters.onArrival = delegate
            {
                _basePosition = trajectory[ trajectory.Length - 1 ];
                _baseDirection = newDirection;
                ToCovered( coveredPose, onReady );
            };
            SetMode( _motionMode, parameters );
        }
        #endregion

        /// <summary>
        /// A new request always drops any earlier pending callback, even when onReady is null. The
        /// wrapper casts the mode to the caller's interface with as, so a mode that lacks that
        /// interface passes null.
        /// </summary>
        private void PrepareOnReadyDelegate<T>( Action<T> onReady ) where T : class
        {
            _onReady = null;
            if ( onReady != null )
            {
                _onReady = delegate( object obj )
                {
                    onReady( obj as T );
                };
            }
        }

        /// <summary>
        /// Order matters: the active mode ticks first, then the hit timers and cooldown count down,
        /// then the ready check runs, then the alternate layer is synced.
        /// </summary>
        public void Update()
        {
            if ( _activeMode == null )
            {
                return;
            }

            _activeMode.Tick();

            // animator layer weight tweening
            if ( _hitFullTimer > float.Epsilon )
            {
                // Example: after a hit sets 0.25 s, at 60 fps about 15 frames pass before the
                // layer starts its 0.45 s blend back to zero.
                _hitFullTimer -= Time.deltaTime;
                if ( _hitFullTimer < float.Epsilon )
                {
                    _hitFullTimer = 0f;
                    _animatorTools.TweenLayerWeight( HIT_FULL_LAYER, 0f, HIT_EXIT_TIME );
                }
            }
            if ( _hitLimitedTimer > float.Epsilon )
            {
                _hitLimitedTimer -= Time.deltaTime;
                if ( _hitLimitedTimer < float.Epsilon )
                {
                    _hitLimitedTimer = 0f;
                    _animatorTools.TweenLayerWeight( HIT_LIMITED_LAYER, 0f, HIT_EXIT_TIME );
                }
            }
            if ( _hitDelay > float.Epsilon )
            {
                _hitDelay -= Time.deltaTime;
            }

            // smart idle switch
            if ( _onReady != null && !_animatorTools.animator.IsInTransition( 0 ) )
            {
                if ( _animatorTools.animator.GetCurrentAnimatorStateInfo( 0 ).IsTag( _activeMode.Tag ) )
                {
                    // Cleared before the call so a callback that requests another mode can set its
                    // own pending callback without it being wiped.
                    Action<object> onReady = _onReady;
                    _onReady = null;
                    onReady( _activeMode );
                }
            }

            // alt animations
            SyncAltAnimations();
        }

        #region alternative animations support

        /// <summary>
        /// Write-only: setting it switches layer 6 fully on or off and records the choice for
        /// SyncAltAnimations.
        /// </summary>
        private bool usingAltAnimation
        {
            set
            {
                _animatorTools.animator.SetLayerWeight( 6, value ? 1 : 0 );
                _usingAltAnimation = value;
            }
        }
        private bool _usingAltAnimation;

        /// <summary>
        /// Layer 7 copies layer 1's weight while the alternate animation is on, and keeps copying
        /// after it is turned off until that weight reaches zero.
        /// </summary>
        private void SyncAltAnimations()
        {
            if ( _usingAltAnimation || ( _animatorTools.animator.GetLayerWeight( 7 ) > float.Epsilon ) )
            {
                _animatorTools.animator.SetLayerWeight( 7, _animatorTools.animator.GetLayerWeight( 1 ) );
            }
        }        

        #endregion
    }
}
