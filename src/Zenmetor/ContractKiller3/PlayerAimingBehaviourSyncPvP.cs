/*
 * Moves the local player's PvP aim each frame by composing two offsets onto the pivot orientation:
 * a figure-eight sway whose amplitude is tweened, and a recoil kick added on each shot. Messages
 * drive it. Accuracy data sets recoil strength and limits. Drags and shots push the sway back
 * toward its maximum, after which it decays toward a minimum. Holding breath shrinks it. Init
 * subscribes and Cleanup unsubscribes. WeaponChanged moves the shot handler to the new weapon, and
 * UpdateRecoil does nothing until accuracy data has arrived.
 */
using System.Collections.Generic;
using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class PlayerAimingBehaviourSyncPvP : CharacterAimingBehaviour, Message.ISubscriber, MessageAccuracyDataSetChanged.ISubscriber, MessageDrag.ISubscriber, MessageHoldBreath.ISubscriber
	{
		/// <summary>
		/// These durations are in seconds and are measured against Time.time in TweenAmp.
		/// </summary>
		private const float HOLD_BREATH_FOCUS_TIME = 1.5f;

		private const float HOLD_BREATH_RELEASE_TIME = 2f;

		private const float WANDER_RESET_TIME = 1.5f;

		private bool _tweenAmp;

		private float _sourceAmp;

		private float _targetAmp;

		private float _ampTweenStarted;

		private float _ampTweenTime;

		private UnityEngine.Vector3 _lookDirectionPivot;

		private UnityEngine.Quaternion _lookOrientationPivot;

		private AccuracyDataSet _accuracyData;

		private UnityEngine.Vector2 _recoildDirection;

		private float _recoilEndSpeed;

		private float _recoilAccumX;

		private float _recoilAccumY;

		/// <summary>
		/// -1 marks that there is no amplitude yet; UpdateWander then starts a tween toward the
		/// maximum.
		/// </summary>
		private float _currentAmp = -1f;

		private float _wanderMaxDelta;

		private float _wanderMinDelta;

		private float _wanderHoldBreathDelta;

		private bool _holdBreath;

		/// <summary>
		/// Active kicks; each is dropped once its lifetime passes the end of the weapon's recoil
		/// curve.
		/// </summary>
		private List<Recoil> _recoils = new List<Recoil>();

		private PlayerWeapon _currentWeapon;

		/// <summary>
		/// Holds the summed recoil rotation; UpdateRecoil multiplies in only the change for each
		/// frame.
		/// </summary>
		private UnityEngine.Quaternion _lookOrientationShift = UnityEngine.Quaternion.identity;

		private UnityEngine.Quaternion _lookOrientationWander = UnityEngine.Quaternion.identity;

		private float _wanderSlowdownTime = 2f;

		/// <summary>
		/// One shot's kick: the accumulated offset when it was fired and the seconds since then.
		/// </summary>
		private class Recoil
		{
			public float startX;

			public float startY;

			public float lifeTime;

			public Recoil(float x, float y, float t)
			{
				startX = x;
				startY = y;
				lifeTime = t;
			}
		}

		public override void Init(Actor.Actor actor)
		{
			base.Init(actor);
			GameMessenger.Get<MessageAccuracyDataSetChanged>().Subscribe(this);
			GameMessenger.Get<MessageDrag>().Subscribe(this);
			GameMessenger.Get<MessageHoldBreath>().Subscribe(this);
			RequireLooking();
		}

		public override void Cleanup()
		{
			GameMessenger.Get<MessageAccuracyDataSetChanged>().Unsubscribe(this);
			GameMessenger.Get<MessageDrag>().Unsubscribe(this);
			GameMessenger.Get<MessageHoldBreath>().Unsubscribe(this);
			base.Cleanup();
		}

		public override void Update()
		{
			base.Update();
			float deltaTime = UnityEngine.Time.deltaTime;
			UpdateWander(deltaTime);
			UpdateRecoil(deltaTime);
			// The recoil shift and the sway are recomposed onto the pivot every frame, so the
			// pivot itself never carries either offset.
			lookOrientation = lookOrientationPivot * _lookOrientationShift * _lookOrientationWander;
		}

		public override bool isAimed
		{
			get
			{
				return true;
			}
		}

		protected override void WeaponChanged(IWeapon newWeapon, IWeapon oldWeapon)
		{
			// Detaches from the previous weapon so its shots stop adding recoil.
			if (oldWeapon != null)
			{
				(oldWeapon as PlayerWeapon).ShotOccured -= new System.Action(ShotOccured);
			}
			if (newWeapon is PlayerWeapon)
			{
				_currentWeapon = (newWeapon as PlayerWeapon);
				_wanderSlowdownTime = _currentWeapon.crosshairWanderSlowdown;
				_wanderMaxDelta = _currentWeapon.crosshairWander;
				if (_wanderSlowdownTime > 0f)
				{
					_wanderMinDelta = _currentWeapon.crosshairWanderMin;
				}
				else
				{
					_wanderMinDelta = _wanderMaxDelta;
				}
				_wanderSlowdownTime = 5f;
				_wanderHoldBreathDelta = 0.03f;
				_wanderMinDelta = 0.15f;
				_wanderMaxDelta = 0.4f;
				_currentWeapon.ShotOccured += new System.Action(ShotOccured);
			}
		}

		private void ShotOccured()
		{

			UnityEngine.Vector2 recoilStrength = new UnityEngine.Vector2(_accuracyData.recoil_horizontal, _accuracyData.recoil_vertical);
			// The new kick starts from the current accumulated offset, so quick successive shots
			// stack.
			_recoils.Add(new Recoil(_recoilAccumX, _recoilAccumY, 0f));
			// All active kicks share one direction, and each shot replaces it. The horizontal part
			// has a random sign; the vertical part is 0.5 to 1.5 times the strength with its sign
			// flipped.
			_recoildDirection.x = recoilStrength.x * UnityEngine.Random.Range(-1f, 1f);
			_recoildDirection.y = (0f - recoilStrength.y) * UnityEngine.Random.Range(0.5f, 1.5f);
			ResetWanderSlowdown();
		}

		public void OnAccuracyDataSetChanged(AccuracyDataSet data)
		{
			_accuracyData = data;
		}

		public void OnDrag(UnityEngine.Vector2 delta)
		{
			// While the breath is held, drags do not restart the sway.
			if (!_holdBreath)
			{
				ResetWanderSlowdown();
			}
		}

		public void OnHoldBreath(bool pressed)
		{
			_holdBreath = pressed;
			if (pressed)
			{
				TweenAmp(_wanderHoldBreathDelta, HOLD_BREATH_FOCUS_TIME);
			}
			else
			{
				TweenAmp(_wanderMaxDelta, HOLD_BREATH_RELEASE_TIME);
			}
		}

		private void ResetWanderSlowdown()
		{
			TweenAmp(_wanderMaxDelta, WANDER_RESET_TIME);
		}

		/// <summary>
		/// The tween starts from the current amplitude, so a new target set mid-tween causes no
		/// jump.
		/// </summary>
		private void TweenAmp(float target, float time)
		{
			_tweenAmp = true;
			_sourceAmp = _currentAmp;
			_targetAmp = target;
			_ampTweenTime = time;
			_ampTweenStarted = UnityEngine.Time.time;
		}

		private void UpdateWander(float delta)
		{
			if (_tweenAmp)
			{
				float progress = UnityEngine.Mathf.Clamp01((UnityEngine.Time.time - _ampTweenStarted) / _ampTweenTime);
				_currentAmp = UnityEngine.Mathf.Lerp(_sourceAmp, _targetAmp, progress);
				if (progress == 1f)
				{
					_tweenAmp = false;
				}
				// Once the sway reaches its maximum, AtMax is reported and a slow decay to the
				// minimum starts over _wanderSlowdownTime.
				if (_targetAmp == _wanderMaxDelta && _currentAmp >= _wanderMaxDelta)
				{
					GameMessenger.Get<MessageSwayStatus>().Send(MessageSwayStatus.Status.AtMax);
					TweenAmp(_wanderMinDelta, _wanderSlowdownTime);
				}
				if (_targetAmp == _wanderMinDelta && _currentAmp <= _wanderMinDelta)
				{
					GameMessenger.Get<MessageSwayStatus>().Send(MessageSwayStatus.Status.AtMin);
				}
			}
			if (_currentAmp == -1f)
			{
				TweenAmp(_wanderMaxDelta, WANDER_RESET_TIME);
			}
			// Pitch runs at twice the yaw frequency, which traces a figure-eight. The angles are
			// in degrees, so an amplitude of 0.4 gives a pitch of ±0.4° and a yaw of ±0.68°.
			_lookOrientationWander.eulerAngles = new UnityEngine.Vector3(0f - UnityEngine.Mathf.Sin(2f * UnityEngine.Time.time) * _currentAmp, (0f - UnityEngine.Mathf.Sin(UnityEngine.Time.time)) * _currentAmp * 1.7f, 0f);
		}

		private void UpdateRecoil(float deltaTime)
		{
			float x = 0f;
			float y = 0f;
			if (_accuracyData == null)
			{
				return;
			}
			if (_recoils.Count > 0)
			{
				foreach (Recoil recoil in _recoils)
				{
					// While a kick is younger than shotInterval, its lifetime stops at
					// shotInterval: with an interval of 0.1, a lifetime of 0.08 and a delta of
					// 0.05, it gains only 0.02. After that it gains the full deltaTime.
					recoil.lifeTime += ((!(recoil.lifeTime < _currentWeapon.shotInterval)) ? deltaTime : UnityEngine.Mathf.Min(deltaTime, _currentWeapon.shotInterval - recoil.lifeTime));
					x += recoil.startX + _recoildDirection.x * _currentWeapon.recoilCurve.Evaluate(recoil.lifeTime / _currentWeapon.shotInterval);
					y += recoil.startY + _recoildDirection.y * _currentWeapon.recoilCurve.Evaluate(recoil.lifeTime / _currentWeapon.shotInterval);
				}
				// The offset is the average over all active kicks.
				x /= (float)_recoils.Count;
				y /= (float)_recoils.Count;
				// Horizontal offset is clamped to ±max, so a max of 2 turns 3 into 2. Vertical
				// offset keeps its sign while its magnitude is clamped.
				x = UnityEngine.Mathf.Clamp(x, 0f - _accuracyData.recoil_horizontal_max, _accuracyData.recoil_horizontal_max);
				y = UnityEngine.Mathf.Sign(y) * UnityEngine.Mathf.Clamp(UnityEngine.Mathf.Abs(y), 0f, _accuracyData.recoil_vertical_max);
				_recoilEndSpeed = 0f;
				// If the vertical offset did not change this frame, it eases toward zero by
				// deltaTime.
				if (y == _recoilAccumY)
				{
					y = UnityEngine.Mathf.Lerp(_recoilAccumY, 0f, deltaTime);
				}
			}
			else
			{
				// With no kicks left, the return speed eases toward recoil_dec_per_sec scaled by
				// the fire-rate coefficient, and both offsets decay toward zero at that speed.
				_recoilEndSpeed = UnityEngine.Mathf.Lerp(_recoilEndSpeed, _accuracyData.recoil_dec_per_sec * _currentWeapon.fireRateUpgradeCoeff, deltaTime);
				x = UnityEngine.Mathf.Lerp(_recoilAccumX, 0f, deltaTime * _recoilEndSpeed);
				y = UnityEngine.Mathf.Lerp(_recoilAccumY, 0f, deltaTime * _recoilEndSpeed);
			}
			// Only the change since the last frame is rotated in, because _lookOrientationShift
			// keeps the running sum.
			UnityEngine.Vector2 shiftDelta = new UnityEngine.Vector2(x - _recoilAccumX, y - _recoilAccumY);
			if (shiftDelta.sqrMagnitude > 0f)
			{
				RotateLookDirectionShift(shiftDelta.x, shiftDelta.y);
			}
			_recoilAccumX = x;
			_recoilAccumY = y;
			// A kick ends when its lifetime divided by shotInterval reaches the time of the recoil
			// curve's last key.
			_recoils.RemoveAll((Recoil p) => p.lifeTime / _currentWeapon.shotInterval >= _currentWeapon.recoilCurve.keys[_currentWeapon.recoilCurve.length - 1].time);
		}

		private void RotateLookDirectionShift(float x, float y)
		{
			// Yaws about world up, then pitches about the horizontal axis perpendicular to the
			// look direction, and premultiplies the result onto the existing shift.
			_lookOrientationShift = UnityEngine.Quaternion.AngleAxis(x, UnityEngine.Vector3.up) * UnityEngine.Quaternion.AngleAxis(y, UnityEngine.Vector3.Cross(UnityEngine.Vector3.up, lookDirection)) * _lookOrientationShift;
		}

		public override UnityEngine.Vector3 lookDirectionPivot
		{
			get
			{
				return _lookDirectionPivot;
			}
		}

		public override UnityEngine.Quaternion lookOrientationPivot
		{
			get
			{
				return _lookOrientationPivot;
			}
			set
			{
				// Keeps the pivot direction in step with the pivot orientation.
				_lookOrientationPivot = value;
				_lookDirectionPivot = value * UnityEngine.Vector3.forward;
			}
		}
	}
}
