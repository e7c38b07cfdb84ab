/*
 * Makes the idle player react to threats: random special idles, an on-fire-line pose while enemies
 * shoot, and a panic animation when a missile's path passes near. Message handlers record each
 * flying missile's ray and each enemy shot. Update runs only between StartCheckReaction and
 * StopCheckReaction; it counts down the special-idle timer and a one-second peace timer and writes
 * animator parameters. Transition-end events restart the idle timer, clear the panic flag and drop
 * a temporary animator speed-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.CharacterActor;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Zenmetor.Actor
{
    public class PlayerReactionBehaviour : Actor.UpdatableBehaviour, 
            Zenmetor.ContractKiller3.Message.ISubscriber, Zenmetor.ContractKiller3.MessageEnemyShootToPlayer.ISubscriber,
            Zenmetor.ContractKiller3.MessageMissileFinishedFlight.ISubscriber, Zenmetor.ContractKiller3.MessageMissileStartedFlight.ISubscriber
    {
        /// <summary>
        /// Special idles are picked with integer Random.Range(0, 2), so the value is only 0 or 1.
        /// </summary>
        private const int COUNT_SPECIAL_IDLES          = 2;
        
        /// <summary>
        /// idle_special_action value for the on-fire-line pose; -1 clears any special idle.
        /// </summary>
        private const int PLAYER_ON_FIRE_LINE_ACTION   = 100;
        /// <summary>
        /// Seconds the on-fire-line pose is held after the last enemy shot before it is cleared.
        /// </summary>
        private const float WAITING_TIME_AFTER_STOP_SHOOTING = 1f;

        /// <summary>
        /// False until the first Update after StartCheckReaction. While it is false, the threat
        /// handlers set the fire-line flag but change no animation.
        /// </summary>
        private bool _reactEnabled;
        /// <summary>
        /// Peace countdown; a positive value means the on-fire-line pose is in effect.
        /// </summary>
        private float _timeBeforePeace;
        private bool _playerOnFireLine;

        private AnimationBehaviour _animationBehaviour;
        /// <summary>
        /// Each flying missile, keyed by its object, with its flight ray; filled and emptied by the
        /// missile messages.
        /// </summary>
        private Dictionary<object, Ray> _rocketsThreats = new Dictionary<object, Ray>(); 
        /// <summary>
        /// Ensures each PushAnimatorSpeed is matched by a single PopAnimatorSpeed.
        /// </summary>
        private bool _fastAnimatorSpeed;
        
        private PlayerCrouchingBehaviour _crouchingBehaviour;
        private IRootMotion _rootMotion;
        private ITravelingBehaviour _travelingBehaviour;
        /// <summary>
        /// Seconds left until the next special idle or panic. The action fires only when the value
        /// drops below zero.
        /// </summary>
        private float _currentTimeToRotate;

        private static int IDLE_SPECIAL_ACTION_PARAM_ID = Animator.StringToHash("idle_special_action");
        private static int PANIC_ACTION_PARAM_ID = Animator.StringToHash("panic");
        
        private static int TAG_FINISH_SPECIAL_IDLE = Animator.StringToHash("crouch_idle");
        private static int TAG_PANIC_START = Animator.StringToHash("panic_state");
        private static int TAG_PANIC_END = Animator.StringToHash("stable_state");

        public override void Init(Actor actor)
        {
            base.Init(actor);
            _animationBehaviour = ((ICharacterAnimation) actor).animationBehaviour;
            _animationBehaviour.baseLayerTransitionTagEventEnd += OnTransitionEnded;
            _rootMotion = ((IActorMotion) actor).rootMotion;
            _crouchingBehaviour = ((ICharacterCrouching)actor).crouchingBehaviour as PlayerCrouchingBehaviour;
			_travelingBehaviour = ((IActorTraveler)actor).travelingBehaviour;
			
            GameMessenger.Get<MessageMissileStartedFlight>().Subscribe(this);
            GameMessenger.Get<MessageMissileFinishedFlight>().Subscribe(this);
            GameMessenger.Get<MessageEnemyShootToPlayer>().Subscribe(this);
        }
        
        private MatchTargetCurve GetReactionCurveByName(string curveName)
        {
            return Utils.Load("MatchTargeting/RocketHitReactionAnimationCurves/" + curveName) as MatchTargetCurve;
        }

        public override void Cleanup()
        {
            GameMessenger.UnsubscribeFromAll(this);

            _animationBehaviour.baseLayerTransitionTagEventEnd -= OnTransitionEnded;
            _animationBehaviour = null;
            _rocketsThreats.Clear();
            _rocketsThreats = null;

            base.Cleanup();
        }

        public override void Update()
        {
            // While standing to shoot, nothing here runs, and the timers do not advance either.
            if (_crouchingBehaviour.IsStandOnShooting)
                return;

            // First frame after StartCheckReaction: react to a missile that is already near, or
            // otherwise start with no fire-line state.
            if (!_reactEnabled)
            {
                _reactEnabled = true;
                if (IsNearExplosion())
                {
                    SetPlayerOnFireLine();
                    ActivateExplosionPanic();
                }
                else
                {
                    _playerOnFireLine = false;
                    _timeBeforePeace = 0;
                }
            }

            if (_currentTimeToRotate > 0)
            {
                _currentTimeToRotate -= Time.deltaTime;
                // On expiry the player panics if on the fire line, or otherwise plays special idle
                // 0 or 1. In both cases XZ root motion follows the animation and Y uses physics.
                if(_currentTimeToRotate < 0)
                {
                    if (_playerOnFireLine)
                    {
                        _animationBehaviour.animator.SetBool(PANIC_ACTION_PARAM_ID, true);
                    }
                    else
                    {
                        _animationBehaviour.animator.SetInteger(IDLE_SPECIAL_ACTION_PARAM_ID, UnityEngine.Random.Range(0, COUNT_SPECIAL_IDLES));
                    }
                    
                    _rootMotion.SetXZModeAnimation();
                    _rootMotion.SetYModePhysics();
                }
            }

            // A near missile keeps the flag set. Once none is near, the flag clears and later
            // frames run down the peace timer. Example: one enemy shot sets the timer to 1; the
            // next frame clears the flag, and about 1 second later the pose is cleared.
            if (_playerOnFireLine && !IsNearExplosion())
            {
                _playerOnFireLine = false;
            }
            else if(!_playerOnFireLine && _timeBeforePeace > 0)
            {
                _timeBeforePeace -= Time.deltaTime;
                if (_timeBeforePeace <= 0)
                {
					_timeBeforePeace = 0;
                    PlayerOnFireLine(false);
                }
            }
        }

        public void StartCheckReaction()
        {
            AddToUpdateQue();
            _animationBehaviour.animator.SetInteger(IDLE_SPECIAL_ACTION_PARAM_ID, -1);
            // Float Random.Range includes both bounds, which come from the player controller
            // settings.
            _currentTimeToRotate = UnityEngine.Random.Range(GameplayController.PlayerController.TimeToSpecialIdleMin, GameplayController.PlayerController.TimeToSpecialIdleMax);
        }

        public void StopCheckReaction()
        {
            _animationBehaviour.animator.SetInteger(IDLE_SPECIAL_ACTION_PARAM_ID, -1);
            // Must run before _timeBeforePeace is zeroed, because the speed-up to 5 applies only
            // while the peace timer is still positive.
            TryDoSpeedUp();
            RemoveFromUpdateQue();
            _reactEnabled = false;
            _timeBeforePeace = 0;
            _playerOnFireLine = false;
        }

        public void OnEnemyShootToPlayer(Unit unit)
        {
            SetPlayerOnFireLine();
        }

        /// <summary>
        /// Proximity is checked before and after adding, so panic starts only when this missile
        /// turns "not near" into "near". Dictionary.Add throws if the same missile object is added
        /// again before it finishes.
        /// </summary>
        public void OnMissileStartedFlight(object missile, Ray ray, bool massive)
        {
            bool wasNear = IsNearExplosion();
            _rocketsThreats.Add(missile, ray);
            if(!wasNear && IsNearExplosion())
            {
                SetPlayerOnFireLine();
                ActivateExplosionPanic();
            }
        }

        public void OnMissileFinishedFlight(object missile, bool massive)
        {
            // Removing a missile that is not recorded does nothing.
            _rocketsThreats.Remove(missile);
        }

        /// <summary>
        /// The end of crouch_idle restarts the special-idle timer and moves the player back onto
        /// its node. The end of panic_state or stable_state clears the panic flag. Any tag except
        /// stable_state drops the speed-up.
        /// </summary>
        void OnTransitionEnded(int tagID)
        {
            if (tagID == TAG_FINISH_SPECIAL_IDLE)
            {
                _currentTimeToRotate = UnityEngine.Random.Range(GameplayController.PlayerController.TimeToSpecialIdleMin, GameplayController.PlayerController.TimeToSpecialIdleMax);
                PlaceToCurrentNode();
            }
            else if (tagID == TAG_PANIC_START || tagID == TAG_PANIC_END)
            {
                _animationBehaviour.animator.SetBool(PANIC_ACTION_PARAM_ID, false);
            }

            if (tagID != TAG_PANIC_END)
            {
                TryStopSpeedUP();
            }
        }

        private void TryDoSpeedUp()
        {
            // The flag keeps at most one push in effect at a time.
            if (_timeBeforePeace > 0 && !_fastAnimatorSpeed)
            {
                _fastAnimatorSpeed = true;
                _animationBehaviour.PushAnimatorSpeed(5);
            }
        }

        private void TryStopSpeedUP()
        {
            if (_fastAnimatorSpeed)
            {
                _fastAnimatorSpeed = false;
                _animationBehaviour.PopAnimatorSpeed();
            }
        }

        /// <summary>
        /// Does nothing until reactions are enabled.
        /// </summary>
        private void ActivateExplosionPanic()
        {
            if (!_reactEnabled)
                return;

            _animationBehaviour.animator.SetBool(PANIC_ACTION_PARAM_ID, true);
        }

        /// <summary>
        /// The flag is set even while reactions are disabled; the timer and the animation apply
        /// only once enabled. The pose is triggered only if the timer had run out, and each call
        /// restarts the timer at 1 second.
        /// </summary>
        private void SetPlayerOnFireLine()
        {
            _playerOnFireLine = true;
            
            if (!_reactEnabled)
                return;
			
			if(_timeBeforePeace <= 0)
				PlayerOnFireLine(true);
			
			_timeBeforePeace = WAITING_TIME_AFTER_STOP_SHOOTING;
        }
		
		private void PlayerOnFireLine(bool onFire)
		{
			if (onFire)
			{
				_animationBehaviour.animator.SetInteger(IDLE_SPECIAL_ACTION_PARAM_ID, PLAYER_ON_FIRE_LINE_ACTION);
				_rootMotion.SetXZModeAnimation();
                _rootMotion.SetYModePhysics();
			}
            else
                _animationBehaviour.animator.SetInteger(IDLE_SPECIAL_ACTION_PARAM_ID, -1);
		}
		
		/// <summary>
		/// Clears the special idle. Then, if the player is at its target node, it glides from the
		/// current position to the node over the length of the current base-layer state in seconds,
		/// facing the node's forward direction. Y uses physics except in sync PvP missions.
		/// </summary>
		private void PlaceToCurrentNode()
		{
            _animationBehaviour.animator.SetInteger(IDLE_SPECIAL_ACTION_PARAM_ID, -1);
            if (_travelingBehaviour.TargetNode == _travelingBehaviour.CurrentNode)
            {
                float animDurationTime = _animationBehaviour.animator.GetCurrentAnimatorStateInfo(0).length;
                var playerNode = _travelingBehaviour.TargetNode as PlayerNode;
                _rootMotion.SetXZModeTrajectory(new []{ actor.transform.position, playerNode.transform.position }, null, playerNode.NodeForward, animDurationTime);
                
				if (!PrototypeGame.Mission.IsSyncPVP) _rootMotion.SetYModePhysics();
            }
		}

        /// <summary>
        /// Near means any missile's ray line passes within 2 units of the actor, compared as a
        /// squared distance against 4.
        /// </summary>
        private bool IsNearExplosion()
        {
            return _rocketsThreats != null && _rocketsThreats.Count > 0 && _rocketsThreats.Any(threat => SqrDistanceBetween(threat.Value, actor.transform.position) <= 2 * 2);
        }

        /// <summary>
        /// |(origin - point) × direction| is the distance from the point to the infinite line
        /// through the ray, because Ray keeps its direction normalized; points behind the origin
        /// count too. Example: origin (0,0,0), direction (1,0,0) and point (5,1.5,0) give 2.25.
        /// </summary>
        private float SqrDistanceBetween(Ray ray, Vector3 point)
        {
            return Vector3.Cross(ray.origin - point, ray.direction).sqrMagnitude;
        }
    }

}
