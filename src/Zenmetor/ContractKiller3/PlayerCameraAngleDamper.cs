/*
 * Turns a look vector into a camera rotation. While the player controls the camera it snaps at
 * once; otherwise it turns toward the target at a speed shaped by RotationSpeedCurve, and
 * MessagePlayerControllCamera sets which mode applies.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerCameraAngleDamper : MonoBehaviour, MessagePlayerControllCamera.ISubscriber
	{
		Transform _transform;
		public float AngleSpeed = 10;
		public AnimationCurve RotationSpeedCurve;
		
		bool _controllCamera = true;
		
		public Quaternion GetRotation(Vector3 lookVector)
		{
			if(_controllCamera)
			{
				return Quaternion.LookRotation(lookVector);
			}
			
			Quaternion oldRotation = this._transform.rotation;
			Quaternion lookRotation = Quaternion.LookRotation(lookVector);
			
			float angle = Quaternion.Angle(oldRotation, lookRotation);		
			
			// Degrees to turn this frame are the curve's value at the remaining angle, times
			// AngleSpeed, times the frame time.
			float angleToRotate = RotationSpeedCurve.Evaluate(angle) * AngleSpeed * Time.deltaTime;
			
			float alpha = 1.0f;
			
			// Below 0.01 degrees the rotation snaps to the target; otherwise, e.g., 30 degrees
			// remaining and 6 to rotate give an alpha of 0.2.
			if(angle > 0.01f)
			{
				alpha = Mathf.Clamp01(angleToRotate / angle);
			}
					
			Quaternion newRotation = Quaternion.Lerp(oldRotation, lookRotation, alpha);
			
			return newRotation;					
		}
		
		void Awake()
		{
			_transform = transform;
			
			GameMessenger.Get<MessagePlayerControllCamera>().Subscribe(this);
		}
		
		void OnDestroy()
		{
			_transform = null;
			
			GameMessenger.Get<MessagePlayerControllCamera>().Unsubscribe(this);
		}
		
		public void OnPlayerCameraControllStateChanged(bool controlling)
		{
			_controllCamera = controlling;
		}
	}
}
