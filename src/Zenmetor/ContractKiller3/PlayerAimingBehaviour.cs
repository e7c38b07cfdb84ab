/*
 * Adds weapon sway and recoil to the player's aim by rotating the inherited look orientation. Each
 * frame, UpdateWander computes a periodic sway offset whose amplitude shrinks while the player
 * stays still and is kept low while holding breath. UpdateRecoil turns shots reported by the
 * current PlayerWeapon into a recoil offset that decays afterwards; sway is applied only in zoom
 * mode. Accuracy data, drag and hold-breath messages feed the shared state, and WeaponChanged
 * moves the ShotOccured subscription to each new weapon.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class PlayerAimingBehaviour : CharacterAimingBehaviour, Message.ISubscriber,
									     MessageAccuracyDataSetChanged.ISubscriber,
		                                 MessageDrag.ISubscriber,
		                                 MessageHoldBreath.ISubscriber
    {
		/// <summary>
		/// One pending shot: the accumulated recoil when it fired and its time since.
		/// </summary>
		class Recoil
		{
			public float startX;
			public float startY;
			public float lifeTime;

			public Recoil (float x, float y, float t)
			{
				startX = x;
				startY = y;
				lifeTime = t;
			}
		}

		private AccuracyDataSet _accuracyData;

		private List <Recoil> _recoils = new List <Recoil> ();

		/// <summary>
		/// Shared by all pending shots; each new shot re-rolls it.
		/// </summary>
		private Vector2 _recoildDirection;
		private float _recoilEndSpeed;
		private float _recoilTime;

		/// <summary>
		/// Recoil offset already applied to the look direction; only changes from it are rotated
		/// in.
		/// </summary>
		private float _recoilAccumX;
		private float _recoilAccumY;

		private Vector2 _wanderMaxDelta;
		private Vector2 _wanderMinDelta;
		private Vector2 _wanderHoldBreathDelta;
		/// <summary>
		/// Seconds per sway cycle and time into the current cycle, per axis. A counter that starts
		/// above the period makes the first update pick a sway amplitude straight away.
		/// </summary>
		private Vector2 _wanderTimeMs = new Vector2 (1.9f, 1.9f);
		private Vector2 _wanderCurDelta;
		private Vector2 _wanderCurTimeMs = new Vector2 (4.7f, 4.7f);
		private Vector2 _wanderTargetDelta;
		/// <summary>
		/// A factor of 1 gives full sway amplitude; 0 gives the minimum or hold-breath amplitude.
		/// </summary>
		private float _wanderSlowdownFactor = 1.0f;
		private float _wanderSlowdownTime = 2;
		bool _holdBreath;

		private PlayerWeapon _currentWeapon;

        public override void Init(Zenmetor.Actor.Actor actor)
        {
			base.Init(actor);
			GameMessenger.Get<MessageAccuracyDataSetChanged>().Subscribe (this);
			GameMessenger.Get<MessageDrag>().Subscribe (this);
			GameMessenger.Get<MessageHoldBreath>().Subscribe (this);
            RequireLooking();
        }

        public override void Cleanup()
        {
			GameMessenger.Get<MessageAccuracyDataSetChanged>().Unsubscribe (this);
			GameMessenger.Get<MessageDrag>().Unsubscribe (this);
			GameMessenger.Get<MessageHoldBreath>().Unsubscribe (this);
            base.Cleanup();
        }

        public override void Update()
        {
			base.Update ();

			var deltaTime = Time.deltaTime;
		
			UpdateWander (deltaTime);

			UpdateRecoil(deltaTime);

			// Sway is rotated in only when zoomed and is scaled by timeScale; recoil is applied
			// regardless.
			if (_currentWeapon != null && _currentWeapon.zoomMode)
				RotateLookDirection (_wanderCurDelta.x * Time.timeScale, _wanderCurDelta.y * Time.timeScale);
        }

        public override bool isAimed
        {
            get { return true; }
        }

        protected override void WeaponChanged(Destructible.IWeapon newWeapon, Destructible.IWeapon oldWeapon)
        {
            if(oldWeapon != null)
                (oldWeapon as PlayerWeapon).ShotOccured -= ShotOccured;

            if(newWeapon is PlayerWeapon)
            {
				_currentWeapon = newWeapon as PlayerWeapon;

				_wanderSlowdownTime = _currentWeapon.crosshairWanderSlowdown;
				_wanderMaxDelta = new Vector2(_currentWeapon.crosshairWander, _currentWeapon.crosshairWander);
				if (_wanderSlowdownTime > 0) {
					_wanderMinDelta = new Vector2(_currentWeapon.crosshairWanderMin, _currentWeapon.crosshairWanderMin);

				} else {
					_wanderMinDelta = _wanderMaxDelta;
				}

				// These fixed values replace the ones read from the weapon above, so every
				// PlayerWeapon ends up with 0.1 sway ranges and a 5-second slowdown.
				_wanderSlowdownTime = 5;
				_wanderHoldBreathDelta = new Vector2 (0.1f, 0.1f);
				_wanderMinDelta = new Vector2 (0.1f, 0.1f);
				_wanderMaxDelta = new Vector2 (0.1f, 0.1f);

				// In Sync PvP both axes use a 3.3-second period. x restarts from 0, so it has no
				// sway until its first wrap, while y, starting at 4.7, picks an amplitude on the
				// first update.
				if (PrototypeGame.Mission.IsSyncPVP) 
				{
					_wanderCurTimeMs.x = 0;
					_wanderTimeMs = new Vector2 (3.3f, 3.3f);
				}
				
				_wanderSlowdownFactor = 1.0f;
				_currentWeapon.ShotOccured += ShotOccured;
            }
        }

        private void ShotOccured()
        {
			Vector2 recoil = new Vector2 (_accuracyData.recoil_horizontal, _accuracyData.recoil_vertical);

			// Requires accuracy data to have arrived. The new shot starts from the current
			// accumulated recoil; the horizontal kick is random within ±recoil_horizontal and the
			// vertical one is -recoil_vertical scaled by 0.5 to 1.5.
			_recoils.Add (new Recoil (_recoilAccumX, _recoilAccumY, 0));

			_recoildDirection.x = recoil.x * UnityEngine.Random.Range (-1f, 1f);
			_recoildDirection.y = -recoil.y * UnityEngine.Random.Range (0.5f, 1.5f);
        }

		public void OnAccuracyDataSetChanged (AccuracyDataSet data)
		{
			_accuracyData = data;
		}

		public void OnDrag(Vector2 delta)
		{
			// Dragging restores full sway and reports AtMax, except while holding breath.
			if (!_holdBreath)
				ResetWanderSlowdown ();
		}

		public void OnHoldBreath (bool pressed)
		{
			_holdBreath = pressed;
			if (pressed)
				_wanderSlowdownFactor = 0.0f;
			else
				_wanderSlowdownFactor = 1.0f;
		}

		void ResetWanderSlowdown()
		{
			_wanderSlowdownFactor = 1.0f;
			GameMessenger.Get <MessageSwayStatus>().Send(MessageSwayStatus.Status.AtMax);
		}

		void UpdateWander(float delta)
		{
			if(_wanderSlowdownTime != 0)
			{
				if (!_holdBreath)
				{
					float last = _wanderSlowdownFactor;
					// Without holding breath, the factor falls linearly from 1 to 0 over
					// _wanderSlowdownTime seconds (0.2 per second at 5 s), and AtMin is sent once
					// when it first reaches 0. A slowdown time of 0 pins the factor at 0.
					_wanderSlowdownFactor = Mathf.Clamp01(_wanderSlowdownFactor - (delta/_wanderSlowdownTime));
					if (last != _wanderSlowdownFactor && _wanderSlowdownFactor == 0)
						GameMessenger.Get <MessageSwayStatus>().Send(MessageSwayStatus.Status.AtMin);
				}
			}
			else
			{
				_wanderSlowdownFactor = 0;
			}
				
			_wanderCurTimeMs.x += delta;
			if(_wanderCurTimeMs.x > _wanderTimeMs.x)
			{
				_wanderCurTimeMs.x = 0;
				// Each cycle wrap draws a new amplitude: the lerp from minimum (or hold-breath) to
				// maximum by the factor, times a random 0.2 to 1.1. For example, 0.1 with a roll
				// of 4 gives (4+1)*0.1/10 = 0.05.
				float delta_x = Mathf.Lerp (!_holdBreath ? _wanderMinDelta.x : _wanderHoldBreathDelta.x, _wanderMaxDelta.x, _wanderSlowdownFactor);
				_wanderTargetDelta.x = (UnityEngine.Random.Range(1.0f, 10)+1)  * delta_x / 10.0f;
			}

			// Cycle progress becomes a phase in radians, which PhaseToDelta shapes and which is
			// then scaled by 0.05.
			var curr_phase = (_wanderCurTimeMs.x/_wanderTimeMs.x) * 360.0f;
			var curr_delta = PhaseToDelta (curr_phase * Mathf.Deg2Rad);
			_wanderCurDelta.x = curr_delta * _wanderTargetDelta.x * 0.05f; 


			// The y axis repeats the same steps with its own counter and amplitude.
			_wanderCurTimeMs.y += delta;
			if (_wanderCurTimeMs.y > _wanderTimeMs.y) {
				_wanderCurTimeMs.y = 0;
				float delta_x = Mathf.Lerp (!_holdBreath ? _wanderMinDelta.y : _wanderHoldBreathDelta.y, _wanderMaxDelta.y, _wanderSlowdownFactor);
				_wanderTargetDelta.y = (UnityEngine.Random.Range (1.0f, 10) + 1) * delta_x / 10.0f;
			}

			var curr_phase_y = (_wanderCurTimeMs.y / _wanderTimeMs.y) * 360.0f;
			var curr_delta_y = PhaseToDelta (curr_phase_y * Mathf.Deg2Rad);
			_wanderCurDelta.y = curr_delta_y * _wanderTargetDelta.y * 0.05f;
		}

		float PhaseToDelta(float v)
		{
			if (PrototypeGame.Mission != null && PrototypeGame.Mission.IsSyncPVP)
			{
				// Converts the radian phase back to a 0..1 fraction of the cycle, then traces an
				// upper half-circle over the first half and a lower one over the second. At 0.25
				// it returns 1, at 0.5 it returns 0, and at 0.75 it returns -1; other modes use a
				// sine.
				v = v / 360.0f / Mathf.Deg2Rad;
				v = Mathf.Clamp01 (v);
				if (v < 0.5f) 
				{
					return Mathf.Sqrt (1 - Mathf.Pow (((v * 4) - 1), 2));
				}
				else 
				{
					v -= 0.5f;
					return -1 * Mathf.Sqrt (1 - Mathf.Pow (((v * 4) - 1), 2));
				}
			}
			else
			{
				return Mathf.Sin (v);
			}
		}

		void UpdateRecoil(float deltaTime)
		{
			if (_accuracyData == null)
				return;

			float curRecoilX = 0.0f;
			float curRecoilY = 0.0f;

			if (_recoils.Count > 0) {

				foreach (var r in _recoils) {

					// We always use lifeTime to check the magnitude, becouse of update miss
					r.lifeTime += r.lifeTime < _currentWeapon.shotInterval ? Mathf.Min (deltaTime, _currentWeapon.shotInterval - r.lifeTime) : deltaTime;

					// The curve is sampled at lifeTime/shotInterval, which stays exact during the
					// first interval because the step is capped there. Each shot contributes its
					// start offset plus the shared direction times that sample.
					curRecoilX +=
						r.startX + _recoildDirection.x * _currentWeapon.recoilCurve.Evaluate (r.lifeTime / _currentWeapon.shotInterval);
					curRecoilY += 
						r.startY + _recoildDirection.y * _currentWeapon.recoilCurve.Evaluate (r.lifeTime / _currentWeapon.shotInterval);
				}

				// Averages over the pending shots, then clamps x to ±recoil_horizontal_max and |y|
				// to recoil_vertical_max, keeping y's sign.
				curRecoilX /= _recoils.Count;
				curRecoilY /= _recoils.Count;
				
				curRecoilX = Mathf.Clamp (curRecoilX, -_accuracyData.recoil_horizontal_max, _accuracyData.recoil_horizontal_max);
				curRecoilY = Mathf.Sign (curRecoilY) * Mathf.Clamp (Mathf.Abs (curRecoilY), 0.0f, _accuracyData.recoil_vertical_max);

				// lerp to new recoil value, so we have smooth chaneges of horisontal shake
				// in case of shhoting fime enough there no need to do so
				// but in case of semiatomatic fire it looks ugly
				// UPD: i'v used exactly 0-> because we lerp during motion from recoilAccumX
				// in case if we update value from 0f -> 0f - everything would stay the same
				_recoilEndSpeed = 0f;
				// If y did not move this frame, it eases toward 0 by deltaTime.
				if (curRecoilY == _recoilAccumY)
					curRecoilY = Mathf.Lerp (_recoilAccumY, 0, deltaTime);

			} else {

				// With no pending shots, the decay speed eases from 0 toward recoil_dec_per_sec
				// times fireRateUpgradeCoeff, and both offsets lerp toward 0 at that speed.
				_recoilEndSpeed = Mathf.Lerp (_recoilEndSpeed, _accuracyData.recoil_dec_per_sec  * _currentWeapon.fireRateUpgradeCoeff, deltaTime);
				curRecoilX = Mathf.Lerp (_recoilAccumX, 0f,  deltaTime * _recoilEndSpeed);
				curRecoilY = Mathf.Lerp (_recoilAccumY, 0f,  deltaTime * _recoilEndSpeed);
			}

			// Only the change from the last applied offset is rotated in, so the recoil rotations
			// applied so far add up to the current offset.
			Vector2 dr = new Vector2 (curRecoilX - _recoilAccumX, curRecoilY - _recoilAccumY);
			if (dr.sqrMagnitude > 0) 
			{
				RotateLookDirection (dr.x, dr.y);			
			}

			_recoilAccumX = curRecoilX;
			_recoilAccumY = curRecoilY;

			// A shot is dropped once its normalized time reaches the time of the recoil curve's
			// last key.
			_recoils.RemoveAll (p => p.lifeTime / _currentWeapon.shotInterval >= _currentWeapon.recoilCurve.keys [_currentWeapon.recoilCurve.length - 1].time);
		}

		private void RotateLookDirection(float x, float y)
		{
			// x yaws around world up, and y pitches around the axis perpendicular to both up and
			// lookDirection; the result premultiplies _lookOrientation.
			var r = Quaternion.AngleAxis (x, Vector3.up) * Quaternion.AngleAxis (y, Vector3.Cross (Vector3.up, lookDirection));

			lookOrientation = r * _lookOrientation;
		}
    }
}
