/*
 * Turns touch input into game messages. Drags become rotation deltas scaled by the sensitivity
 * setting and the camera's field of view. Presses and releases become touch messages. The
 * sensitivity comes from reference data when Start runs and is updated on each sensitivity-changed
 * message.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TouchInput : MonoBehaviour, MessageSensitivityChanged.ISubscriber
	{
		private MessageDrag _messageDrag;
		private MessageTouch _messageTouch;
		private Vector2 _pressLastPosition;
		private bool _pressedFirstTime;
		private float _degrees_per_dot;
		private Camera _camera;

		private void Awake()
		{
			_messageDrag = GameMessenger.Get<MessageDrag>();
			_messageTouch = GameMessenger.Get<MessageTouch>();
		}

		private void Start()
		{
			GameMessenger.Get<MessageSensitivityChanged>().Subscribe(this);
			OnSensitivityChanged(Env.play.rules.gameState.gameSettingsData.SensivityLevel);
		}

		private void OnDestroy()
		{
			_messageDrag = null;
			_messageTouch = null;
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnSensitivityChanged(int level)
		{
			// Levels 0, 1 and 2 pick the low, medium or high reference value. Any other level
			// keeps the previous value.
			switch (level)
			{
				case 0:	
					_degrees_per_dot = RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_low");
					break;
				case 1:
					_degrees_per_dot = RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_medium");
					break;
				case 2:
					_degrees_per_dot = RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_high");
					break;
			}
		}

		public void OnDrag(Vector2 delta)
		{
			// The first drag after a press or release is swallowed and clears the pending delta,
			// so no stale movement is sent.
			if( _pressedFirstTime )
			{
				_pressedFirstTime = false;
				_pressLastPosition = Vector2.zero;
				return;
			}
			
			if( _camera == null )
			{
				_camera = Utils.FindObjectOfType<PlayerCameraController>().Camera;
			}

			// The delta computed on the previous drag is sent, so each message lags one drag
			// behind.
			_messageDrag.Send(_pressLastPosition);
			// For example, a drag of 10 with 0.1 degrees per dot, a 30° camera FOV and a
			// CameraFOV.Value of 60 gives 10 × 0.1 × 30 / 60 = 0.5.
			_pressLastPosition = delta * _degrees_per_dot * _camera.fieldOfView / CameraFOV.Value;

		}

		public void OnPress(bool pressed)
		{
			// Both pressing and releasing arm the first-drag skip in OnDrag.
			_pressedFirstTime = true;
			if (pressed)
			{
				// A press sends Clicked and then Pressed at the same touch position.
				_messageTouch.Send(MessageTouch.Type.Clicked, UICamera.lastTouchPosition);
				_messageTouch.Send(MessageTouch.Type.Pressed, UICamera.lastTouchPosition);
			}
			else
			{
				_messageTouch.Send(MessageTouch.Type.Released, UICamera.lastTouchPosition);
			}
		}
	}
}
