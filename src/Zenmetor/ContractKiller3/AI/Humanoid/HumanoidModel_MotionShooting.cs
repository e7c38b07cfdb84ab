/*
 * Moves a humanoid along a path while it aims at, and may fire at, a target. Activate sets the
 * animator to mode 3 with a crouch shooting pose, passes the path and targeter to the root motion,
 * turns on look-at and fades in the grip's firing layer. Each Tick turns the horizontal distance
 * moved since the previous frame into sideward and forward blend values. While a shot callback is
 * set, Tick invokes it once per loop of the firing-tagged state. StartFiring and StartIdle switch
 * firing on and off, and Deactivate clears the callback and returns root motion to animation.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    public class HumanoidModel_MotionShooting : HumanoidModel.IMode, IHumanoidMotionShootingModel
    {
        private const float FIRING_LAYER_TWEEN_DURATION = 0.2f;

        private const string FIRING_STATE_TAG = "firing";
        private const int ACTUAL_SHOTS_PER_ANIMATION_STATE_LOOP = 1;
        private const float FIRING_LOOP_ANIMATION_STATE_LENGTH = 0.2f;
        /// <summary>
        /// The point within each firing loop where a shot is counted, so shots fall past normalized
        /// times 0.05, 1.05, 2.05 and so on.
        /// </summary>
        private const float ACTUAL_SHOT_NORMALIZED_TIME_OFFSET = 0.05f;

        private static readonly int MOTIONSHOOTING_MODE = 3;

        private static int MOTIONSHOOTING_TRIGGER = Animator.StringToHash("TriggerMotionShooting");
        private static int MOTIONSHOOTING_SIDEWARD_PARAM = Animator.StringToHash("MotionShootingSideward");
        private static int MOTIONSHOOTING_FORWARD_PARAM = Animator.StringToHash("MotionShootingForward");
        private static readonly int FIRING_FLAG = Animator.StringToHash("FlagShootingFiring");
        private const float LOOK_AT_TWEEN_DURATION = 0.25f;

        public struct Parameters
        {
            public Vector3[] trajectory;
            public System.Func<Vector3> targeter;
            public System.Action onArrival;
            public AIHumanoidWeaponGrip grip;
        };

        private Parameters _currentParameters;
        private IAnimatorTools _animatorTools;

        private IRootMotion _rootMotion;
        /// <summary>
        /// Root position from the previous Tick, or from Activate, used to measure the per-frame
        /// displacement.
        /// </summary>
        private Vector3 _previousFramePos;
        private System.Action _onShot;
        /// <summary>
        /// Normalized-time threshold for the next shot. It grows by one per shot because
        /// normalizedTime keeps counting up across loops of a looping state.
        /// </summary>
        private float _nextShotNormalizedTime;

        /// <summary>
        /// Animator layer holding the firing animation for the current grip: Pistol 3, Minigun 5,
        /// AssaultRifle 1, and 1 for any other grip.
        /// </summary>
        private int FIRING_LAYER_INDEX
        {
            get
            {
                switch (_currentParameters.grip)
                {
                    case AIHumanoidWeaponGrip.Pistol:
                        return 3;
                    case AIHumanoidWeaponGrip.Minigun:
                        return 5;
                    case AIHumanoidWeaponGrip.AssaultRifle:
                        return 1;
                }

                return 1;
            }
        }

        #region HumanoidModel.IMode

        public string Tag { get { return "motion_shooting"; } }

        public void Activate(object parameters)
        {
            _currentParameters = (Parameters)parameters;
            _animatorTools.animator.SetInteger("RequestedMode", MOTIONSHOOTING_MODE);
            _animatorTools.animator.SetInteger("ShootingPose", (int)ShootingPoses.OpenSpaceCrouch);
            _animatorTools.SetTrigger(MOTIONSHOOTING_TRIGGER);

            _previousFramePos = _rootMotion.position;

            _rootMotion.SetXZModeTrajectory(_currentParameters.trajectory, _currentParameters.targeter, FinishTrajectory);
            _rootMotion.SetYModePhysics();

            _animatorTools.EnableLookAt(_currentParameters.targeter, 0.1f, true);
            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);
            _animatorTools.animator.speed = 1.0f;
        }

        public void Deactivate()
        {
            // Clearing the callback stops Tick from triggering shots after this mode ends.
            _onShot = null;

            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 0.0f, FIRING_LAYER_TWEEN_DURATION);
            _animatorTools.DisableLookAt(LOOK_AT_TWEEN_DURATION);
            _animatorTools.animator.speed = 1.0f;

            _rootMotion.SetXZModeAnimation();
            _rootMotion.SetYModeAnimation();
        }

        public void Tick()
        {
            Vector3 pos = _rootMotion.position;

            Vector3 posDiff = pos - _previousFramePos;
            posDiff.y = 0;

            // Defaults for a frame with no movement: no sideways component and full forward.
            float posDiffSizeWidth = 0.0f;
            float posDiffSizeLenght = 1.0f;

            if (posDiff.sqrMagnitude > float.Epsilon)
            {
                posDiff.Normalize();

                Vector3 rootDirection = _rootMotion.direction;
                // The negated cross product points to the pawn's right. For example, when facing
                // +Z and moving +X, sideward is 1 and forward is 0.
                Vector3 rootDirectionPerpendicular = -Vector3.Cross(rootDirection, Vector3.up);

                posDiffSizeWidth = Vector3.Dot(rootDirectionPerpendicular, posDiff);       // side strafe
                posDiffSizeLenght = Vector3.Dot(rootDirection, posDiff);                   // forward strafe
            }

            _animatorTools.animator.SetFloat(MOTIONSHOOTING_SIDEWARD_PARAM, posDiffSizeWidth);
            _animatorTools.animator.SetFloat(MOTIONSHOOTING_FORWARD_PARAM, posDiffSizeLenght);
            _previousFramePos = pos;

            if (_onShot != null)
            {
                AnimatorStateInfo animationStateInfo = _animatorTools.animator.GetCurrentAnimatorStateInfo(FIRING_LAYER_INDEX);
                // A shot fires only once the firing-tagged state has passed the threshold, so at
                // most one shot happens per Tick.
                if (animationStateInfo.IsTag(FIRING_STATE_TAG) && animationStateInfo.normalizedTime > _nextShotNormalizedTime)
                {
                    _onShot();
                    _nextShotNormalizedTime++;
                }
            }
        }

        /// <summary>
        /// Called by the root motion when the path ends; onArrival runs only when the path was
        /// completed.
        /// </summary>
        private void FinishTrajectory(bool finished)
        {
            if (finished && _currentParameters.onArrival != null)
            {
                _currentParameters.onArrival();
            }
        }


        #endregion

        public HumanoidModel_MotionShooting(IAnimatorTools animatorTools, IRootMotion rootMotion)
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;
        }

        public void StartIdle()
        {
            _onShot = null;

            _animatorTools.animator.SetBool(FIRING_FLAG, false);
            _animatorTools.animator.speed = 1.0f;
        }

        public void StartFiring(float shotInterval, System.Action onShot)
        {
            _onShot = onShot;

            // The threshold is reset only when firing was off. Repeated StartFiring calls while
            // already firing therefore keep the shot count in step with the running loop.
            if (!_animatorTools.animator.GetBool(FIRING_FLAG))
            {
                _nextShotNormalizedTime = ACTUAL_SHOT_NORMALIZED_TIME_OFFSET;
                _animatorTools.animator.SetBool(FIRING_FLAG, true);
            }
        }
    }
}
