/*
 * Extends detection for units watching the player. Besides reported sightings, it builds a motion
 * level from how far the player travels and an action level from first-person or scope view and
 * from camera turning. Coefficients come from reference data, in Awake and per type in Init, and
 * the reaction level defaults to 3. Each frame the three levels are summed: reaching the reaction
 * level sends an alerting shout, and the ratio is broadcast as detection progress. Shots,
 * explosions and alerting shouts max out detection and stop it, while a player room change resets
 * it to zero.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class UnitDetectionController : DetectionController, Message.ISubscriber, MessageAllertingShout.ISubscriber, MessageExplosionOccured.ISubscriber, MessagePlayerChangedRoom.ISubscriber, MessageShotOccured.ISubscriber
	{
        private const string DETECTION_COEFF_POSTFIX = "_detectionCoeff";

		private float _motionDetectLevel;

		private float _actionDetectLevel;

		private Vector3 _prevViewDirection;

		private Vector3 _prevPosition;

		/// <summary>
		/// Motion and action levels are each capped at these fractions of the reaction level; for
		/// example, 0.3 and 0.5 of 3 give caps of 0.9 and 1.5.
		/// </summary>
		public float motionDetectLevelPercentage = 0.3f;

		public float actionDetectLevelPercentage = 0.5f;

		public float firstPersonDetectCoefficient = 1f;

		public float moveDetectCoefficient = 0.3f;

		public float cameraDirectionDetectCoefficient = 0.01f;

		public float detectFalloffCoefficient = 10f;

		private void Awake()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
			GameMessenger.Get<MessageAllertingShout>().Subscribe(this);
			GameMessenger.Get<MessageShotOccured>().Subscribe(this);
			GameMessenger.Get<MessageExplosionOccured>().Subscribe(this);
			motionDetectLevelPercentage = RefUtils.GetFloat(Env.play.reference, "stealth_motion_detect_level_percentage");
			actionDetectLevelPercentage = RefUtils.GetFloat(Env.play.reference, "stealth_action_detect_level_percentage");
			firstPersonDetectCoefficient = RefUtils.GetFloat(Env.play.reference, "stealth_first_person_detect_coefficient");
			moveDetectCoefficient = RefUtils.GetFloat(Env.play.reference, "stealth_move_detect_coefficient");
			cameraDirectionDetectCoefficient = RefUtils.GetFloat(Env.play.reference, "stealth_camera_direction_detect_coefficient");
			detectFalloffCoefficient = RefUtils.GetFloat(Env.play.reference, "stealth_detect_falloff_coefficient");
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnPlayerChangedRoom(Room newRoom)
		{
			ClearDetectionLevel();
			// Stores the current look direction so the turn measured on the next Update starts
			// from the new room.
			_prevViewDirection = GameplayController.PlayerController.Protagonist.lookingBehaviour.lookDirection;
		}

		public void OnAlertingShout()
		{
			Stop();
		}

		public void OnShotOccured(Weapon weapon)
		{
			Stop();
		}

		public void OnExplosionOccured()
		{
			Stop();
		}

		public override void Init(List<Type> objectsTypes)
		{
			_motionDetectLevel = 0f;
			_actionDetectLevel = 0f;
			_detectionParameters = new Dictionary<Type, float>();
			foreach (Type objectsType in objectsTypes)
			{
                var refName = GetRefIdByType(objectsType);
				// Each type's coefficient is read from a key built from its short type name, with
				// 1 when the key is absent.
				float detectionCoeff = RefUtils.GetFloatOrDefault(Env.play.reference, refName, 1f);
				_detectionParameters.Add(objectsType, detectionCoeff);
			}
			_reactionLevel = RefUtils.GetFloatOrDefault(Env.play.reference, "delayBeforeUnitReact", 3f);
			ClearDetectionLevel();
		}

		protected override void DetectionProgressChanged(float progress)
		{
			base.DetectionProgressChanged(progress);
			GameMessenger.Get<MessageDetectionProgress>().Send(progress);
		}

		protected override void FinishDetection()
		{
			base.FinishDetection();
			GameMessenger.Get<MessageAllertingShout>().Send();
		}

        private string GetRefIdByType(Type oType)
        {
            string typeName = oType.ToString();
            // Example: a type printed as A.B.Door gives Door_detectionCoeff; only the part up to
            // the last dot is cut.
            typeName = typeName.Substring(typeName.LastIndexOf(".") + 1);
            return typeName + DETECTION_COEFF_POSTFIX;
        }

		private void Stop()
		{
			if (_detectionEnabled)
			{
				// Runs only while detection is enabled: it sets full detection, reports progress 1
				// and disables detection, so later events do nothing.
				_currentDetectionLevel = _reactionLevel;
				DetectionProgressChanged(1f);
				StopDetection();
			}
		}

		protected override void ClearDetectionLevel()
		{
			base.ClearDetectionLevel();
			DetectionProgressChanged(0f);
		}

		protected override void Update()
		{
			// Returning early also skips base.Update, so the sighting sum and detector map are not
			// reset while detection is stopped.
			if (!GameplayController.Present || !_detectionEnabled || GameplayController.PlayerController.isPlayerRunToStartNode)
			{
				return;
			}
			PlayerController playerController = GameplayController.PlayerController;
			float turnAngle = Vector3.Angle(playerController.Protagonist.lookingBehaviour.lookDirection, _prevViewDirection);
			if (playerController.IsPlayerInFirstPersonView() || playerController.IsPlayerInScope())
			{
				_actionDetectLevel += Env.realTime.Delta * firstPersonDetectCoefficient;
			}
			else if (playerController.IsPlayerMoving() || turnAngle < 0.1f)
			{
				if (!(_actionDetectLevel <= Single.Epsilon))
				{
					// Falloff is a base 0.5 per second plus the current level times a random
					// factor up to detectFalloffCoefficient, so higher levels drop faster.
					_actionDetectLevel -= Env.realTime.Delta * (0.5f + _actionDetectLevel * UnityEngine.Random.Range(0f, detectFalloffCoefficient));
				}
			}
			if (!playerController.IsPlayerMoving())
			{
				// While the player stands still, the camera turn in degrees since last frame feeds
				// the action level.
				_actionDetectLevel += turnAngle * cameraDirectionDetectCoefficient;
			}
			else if (playerController.Protagonist.travelingBehaviour.TargetNode != playerController.Protagonist.travelingBehaviour.CurrentNode)
			{
				// Motion counts only while travelling toward a different node, by the distance
				// moved since last frame.
				_motionDetectLevel += (_prevPosition - playerController.Protagonist.transform.position).magnitude * moveDetectCoefficient;
			}
			if (!playerController.IsPlayerMoving() && !(_motionDetectLevel <= Single.Epsilon))
			{
				_motionDetectLevel -= Env.realTime.Delta * (0.5f + _motionDetectLevel * UnityEngine.Random.Range(0f, detectFalloffCoefficient));
			}
			_motionDetectLevel = Mathf.Clamp(_motionDetectLevel, 0f, motionDetectLevelPercentage * _reactionLevel);
			_actionDetectLevel = Mathf.Clamp(_actionDetectLevel, 0f, actionDetectLevelPercentage * _reactionLevel);
			// Example: with reaction level 3, current 1.2, motion 0.9 and action 0.9, the sum is
			// 3, which calls FinishDetection and reports progress 1.
			if (_currentDetectionLevel + _motionDetectLevel + _actionDetectLevel >= _reactionLevel)
			{
				FinishDetection();
			}
			DetectionProgressChanged((_currentDetectionLevel + _motionDetectLevel + _actionDetectLevel) / _reactionLevel);
			_prevViewDirection = playerController.Protagonist.lookingBehaviour.lookDirection;
			_prevPosition = playerController.Protagonist.transform.position;
			base.Update();
		}
	}
}
