/*
 * Drives a sentry gun's animated body. An Animator integer parameter selects sleep, idle, shoot or
 * death, while code aims the yaw and pitch hinges every LateUpdate. Rotate stores a target, and
 * LateUpdate starts the turn once the animator sits in a rotation- or shooting-tagged state. It
 * then interpolates yaw and pitch over the given duration and calls onTargeted. While shooting,
 * Update rescales animator speed to match the shot interval and calls onShot each time the do_shot
 * curve rises past a threshold. StartDeath shows sparks and then an explosion, and every other
 * Start method reverses this through ReanimateIfDead.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SentryGun
{
	[RequireComponent(typeof(Animator))]
	public class SentryGunModel : MonoBehaviour, ISentryGunModel
	{
		private const string ROTATION_STATE_TAG = "rotation";
		private const string SHOOTING_STATE_TAG = "shooting";
		private const string PREPARE_SHOT_STATE_TAG = "prepare_shot";
		/// <summary>
		/// These floors keep the speed divisions in Update finite.
		/// </summary>
		private const float MINIMAL_SHOT_INTERVAL_SUPPORTED = 0.05f;
		private const float MINIMAL_PREPARE_SHOT_DURATION = 0.1f;
		/// <summary>
		/// Update uses this value as the do_shot curve threshold that triggers a shot.
		/// </summary>
		private const float MINIMAL_TARGETING_DURATION = 0.3f;
		/// <summary>
		/// Hashing once avoids a string lookup on each Animator call.
		/// </summary>
		private int CONTROLLER_STATE_PARAMETER = Animator.StringToHash("requiredState");
		private int DO_SHOT_CURVE_PARAMETER = Animator.StringToHash("do_shot");

		public Transform WeaponTransform;
		public Transform YawHingeTransform;
		public Transform PitchHingeTransform;
		public Transform RotationFrame;
		public float WeaponVerticalOffset = 1f;
		/// <summary>
		/// One shooting animation loop stands for this many shots when Update sets the playback
		/// speed.
		/// </summary>
		public int ActualShotsPerAnimationShotLoop = 2;
		public float SparksEffectTime = 3f;
		public ComplexExplosion ExplosionController;

		private float _shotInterval = 1f;

		private bool _isDead = false;
		public event System.Action hideOnDieEvent;
		private Animator _animator;

		private bool _isRotating;
		private bool _needToStartRotatingToNewTarget;
		private Vector3 _targetPosition;
		private float _rotationFixedTime;
		private float _prepareShotFixedTime;
		private System.Action _onBeginRotation;
		private System.Action _onTargeted;
		private	System.Action	_onShot;

		private float _currentYaw;
		private float _currentPitch;
		
		private float _initialRotationHorizontal;
		private float _initialRotationVertical;
		private float _targetYaw;
		private float _targetPitch;
		
		private float _timeRequiredRotateHorizontal;
		private float _timeRequiredRotateVerical;
		private float _timerRotateHorizontal;
		private float _timerRotateVertical;

		private float _lastDoShotValue;
		
		private SentryGunSparks _sparksEffect;

		/// <summary>
		/// Restores the hidden body and explosion, re-enables the animator at normal speed and
		/// stops sparks.
		/// </summary>
		private void ReanimateIfDead()
		{
			if (_isDead)
			{
				_animator.gameObject.SetActive(true);
				ExplosionController.Rewind();
				_isDead = false;
			}
			if (!this._animator.enabled)
			{
				this._animator.enabled = true;
			}
			this._animator.speed = 1f;
			if(_sparksEffect != null && _sparksEffect.effectsEnabled)
			{
				_sparksEffect.DisableEffects();
			}
		}

		public void StartSleep()
		{
			ReanimateIfDead();
			_onShot = null;
			_onTargeted = null;
			_onBeginRotation = null;
			// requiredState values set here: 0 sleep, 1 idle, 2 shoot, -1 death.
			_animator.SetInteger(CONTROLLER_STATE_PARAMETER, 0);
		}

		public void StartIdle()
		{
			ReanimateIfDead();
			_onShot = null;
			_animator.SetInteger(CONTROLLER_STATE_PARAMETER, 1);
		}

		public void StartShoot(float shotInterval, System.Action onShot)
		{
			ReanimateIfDead();
			_onShot = onShot;
			// Example: a requested 0.01 s interval is raised to 0.05 s.
			_shotInterval = Mathf.Max(shotInterval, MINIMAL_SHOT_INTERVAL_SUPPORTED);
			_animator.SetInteger(CONTROLLER_STATE_PARAMETER, 2);
		}
		
		public void StartDeath()
		{
			_onShot = null;
			_onTargeted = null;
			_onBeginRotation = null;
			_animator.SetInteger(CONTROLLER_STATE_PARAMETER, -1);

			// Explode runs when the sparks finish, or at once when there is no sparks component or
			// no sparks time.
			if (_sparksEffect != null && SparksEffectTime > float.Epsilon)
			{
				_sparksEffect.EnableEffects(SparksEffectTime, Explode);
			}
			else
			{
				Explode();
			}
		}

		void Explode()
		{
			if (ExplosionController != null)
			{	
				_animator.gameObject.SetActive(false);
				// Corpse disappearance time comes from the first GuardRef's template;
				// hideOnDieEvent is handed to the explosion so the gun can return to its pool.
				GuardRef gref = Env.play.reference.GetAll<GuardRef>()[ 0 ];
				GuardTemplateRef gTempRef = PrototypeGame.Mission.GetTemplateRef(gref) as GuardTemplateRef;
				ExplosionController.Explode(gTempRef.corpse_disappearance_time, hideOnDieEvent);
				GameMessenger.Get<GameplaySoundMessage>().Send(GameplaySoundManager.Sound.SGExplosion, this.transform.position);
				// The flag lets ReanimateIfDead undo the explosion when the unit is reused.
				_isDead = true;
			}
			else
			{
				_animator.SetInteger(CONTROLLER_STATE_PARAMETER, -1);
			}
		}

		public void Rotate(Vector3 targetPosition, float duration, System.Action onBeginRotation, System.Action onTargeted)
		{
			// The aim point is lowered by WeaponVerticalOffset along the gun's up axis.
			_targetPosition = targetPosition - WeaponVerticalOffset * transform.up;
			_rotationFixedTime = duration;
			_onTargeted = onTargeted;
			_onBeginRotation = onBeginRotation;
			_isRotating = false;
			// This only records a request. Clearing _isRotating lets LateUpdate restart from the
			// current angles even in the middle of a turn.
			_needToStartRotatingToNewTarget = true;
		}

		public string DebugStatus()
		{
			if (_animator == null)
			{
				return "is destroyed";
			}
			return	"animator parameter: " + ((SentryGunModelStates)_animator.GetInteger(CONTROLLER_STATE_PARAMETER)) +
					"  isRotating: " + _isRotating +
					"  animator.speed: " + _animator.speed +
					" rotation timer: " + _timerRotateHorizontal.ToString("0.000") +
					" target yaw: " + _targetYaw.ToString("0.000") +
					" target pitch: " + _targetPitch.ToString("0.000");
		}

		public void SetParameters(float prepareShotFixedTime)
		{
			_prepareShotFixedTime = Mathf.Max(prepareShotFixedTime, MINIMAL_PREPARE_SHOT_DURATION);
		}

		void Awake()
		{
			_animator = GetComponent<Animator>();
			SetParameters(MINIMAL_PREPARE_SHOT_DURATION);
			_sparksEffect = gameObject.GetComponent<SentryGunSparks>();
		}

		void Update()
		{
			//FSM shot:
			if (_onShot != null)
			{
				// This fires once per upward crossing: previous 0.2 and now 0.5 gives a shot,
				// while 0.5 then 0.8 gives none.
				float doShotAnimCurveParameter = _animator.GetFloat(DO_SHOT_CURVE_PARAMETER);
				if ( _lastDoShotValue < MINIMAL_TARGETING_DURATION && doShotAnimCurveParameter > MINIMAL_TARGETING_DURATION)
				{
					_onShot();
				}
				_lastDoShotValue = doShotAnimCurveParameter;
			}
			else
			{
				// Resetting to zero lets the first crossing after StartShoot count.
				_lastDoShotValue = 0f;
			}

			//shot interval
			AnimatorStateInfo currentState = _animator.GetCurrentAnimatorStateInfo(0);
			if (currentState.IsTag(SHOOTING_STATE_TAG))
			{
				// Example: a 0.2 s interval with 2 shots per loop needs a 0.4 s loop, so a 1 s
				// clip plays at speed 2.5.
				float actualShotLoopRequired = _shotInterval * ActualShotsPerAnimationShotLoop;
				_animator.speed = currentState.length / actualShotLoopRequired;
			}
			else if (currentState.IsTag(PREPARE_SHOT_STATE_TAG))
			{
				// The prepare clip is stretched to last exactly _prepareShotFixedTime.
				_animator.speed = currentState.length / _prepareShotFixedTime;
			}
			else
			{
				_animator.speed = 1f;
			}
		}

		void LateUpdate()
		{
			//skip late update if animator is not active
			if(_animator.enabled == false) return;

			// A new turn may start only outside transitions, in a rotation- or shooting-tagged
			// state.
			bool waitingForNextRotation = !_animator.IsInTransition(0) &&
											(_animator.GetCurrentAnimatorStateInfo(0).IsTag(ROTATION_STATE_TAG) ||
											_animator.GetCurrentAnimatorStateInfo(0).IsTag(SHOOTING_STATE_TAG));
			if (waitingForNextRotation && _needToStartRotatingToNewTarget && !_isRotating)
			{
				_needToStartRotatingToNewTarget = false;
				SetupAndStartRotation();
				_isRotating = true;
				if (_onBeginRotation != null)
				{
					_onBeginRotation();
				}
			}

			//rotation:
			if (_timerRotateHorizontal < float.Epsilon && _timerRotateHorizontal < float.Epsilon)
			{
				if (_isRotating)
				{
					_isRotating = false;
					_currentYaw = _targetYaw;
					_currentPitch = _targetPitch;
					if (_onTargeted != null)
					{
						_onTargeted();
					}
				}
			}
			else if (_isRotating)
			{
				_timerRotateHorizontal = Mathf.Max(0f, _timerRotateHorizontal - Time.deltaTime);
				_timerRotateVertical = Mathf.Max(0f, _timerRotateVertical - Time.deltaTime);
				// The fraction runs from 1 down to 0, so the angle moves from the start toward the
				// target by the shorter arc; with 0.25 s of 0.5 s left it sits halfway.
				_currentYaw = Mathf.LerpAngle(_targetYaw, _initialRotationHorizontal, _timerRotateHorizontal / _timeRequiredRotateHorizontal);
				_currentPitch = Mathf.LerpAngle(_targetPitch, _initialRotationVertical, _timerRotateVertical / _timeRequiredRotateVerical);
			}

			// Both hinges are reset to a base pose every frame and then turned by absolute angles,
			// so the rotations never accumulate.
			YawHingeTransform.localRotation = Quaternion.Euler(0, 0, -180); // if hinge object is crooked the rotation is incorrect
			PitchHingeTransform.localRotation = Quaternion.identity;

			Vector3 yawAxis = RotationFrame.transform.up;
			// The world axis is converted to hinge-local space because Transform.Rotate with an
			// axis and angle works in Self space.
			YawHingeTransform.Rotate(YawHingeTransform.worldToLocalMatrix * yawAxis, _currentYaw);

			// The pitch axis is the frame's right vector turned by the current yaw, so pitch
			// follows the barrel's heading.
			Vector3 pitchAxis = Quaternion.AngleAxis(_currentYaw, RotationFrame.transform.up) * RotationFrame.transform.right;
			PitchHingeTransform.Rotate(PitchHingeTransform.worldToLocalMatrix * pitchAxis, _currentPitch);

		}

		void SetupAndStartRotation()
		{
			// The turn starts from the current angles, so an interrupted turn continues smoothly.
			_initialRotationHorizontal = _currentYaw;
			_initialRotationVertical = _currentPitch;

			_timeRequiredRotateHorizontal = _timerRotateHorizontal = _rotationFixedTime;
			_timeRequiredRotateVerical = _timerRotateVertical = _rotationFixedTime;

			Vector3 yawAxis = RotationFrame.transform.up;
			_targetYaw = CalculateRequiredRotationAngle(YawHingeTransform.position, yawAxis, _targetPosition, transform.forward);

			Quaternion newYawRotation = Quaternion.AngleAxis(_targetYaw, RotationFrame.transform.up);
			Vector3 pitchAxis = newYawRotation * RotationFrame.transform.right;
			// Pitch is measured in the frame after the new yaw, using the forward vector turned by
			// that yaw.
			_targetPitch = CalculateRequiredRotationAngle(PitchHingeTransform.position, pitchAxis, _targetPosition, newYawRotation * transform.forward);
		}

		/// <summary>
		/// Builds two vectors perpendicular to the axis and projects the weapon's forward and the
		/// target direction onto that plane. It returns the negated Y Euler angle between the two
		/// projections, a value in (-360, 0] that LerpAngle wraps.
		/// </summary>
		float CalculateRequiredRotationAngle (Vector3 rotationOrigin, Vector3 worldRotationAxis, Vector3 targetPoint, Vector3 weaponForward)
		{
			Vector3 worldPointToRotatePosition = targetPoint - rotationOrigin;

			Vector3 normalizedPointToRotatePosition = worldPointToRotatePosition.normalized;
			
			Vector3 vector1 = Vector3.Cross (worldRotationAxis, Vector3.one);
			Vector3 normalizedvector1 = vector1.normalized;
			
			Vector3 vector2 = Vector3.Cross (worldRotationAxis, normalizedvector1);

			// Plane coordinates go into x and z with y set to zero, so FromToRotation turns only
			// about Y.
			Vector3 projectedForwardVector = new Vector3(Vector3.Dot(weaponForward, normalizedvector1), 0f, Vector3.Dot(weaponForward, vector2));
			Vector3 projectedPointToRotate = new Vector3(Vector3.Dot(normalizedPointToRotatePosition, normalizedvector1), 0f, Vector3.Dot(normalizedPointToRotatePosition, vector2)); // 1st and 3rd coords from vector projections

			Quaternion angleBetweenDirections = Quaternion.FromToRotation(projectedForwardVector, projectedPointToRotate);
			return -angleBetweenDirections.eulerAngles.y;
		}
	}
}
