/*
 * Drives the field of view of the camera on this object for zooming, and copies the player camera
 * during a final sequence. Key frame callbacks toggle _animating; while it is set, LateUpdate maps
 * the current FOV into the range from _minFOV to _maxFOV. Weapon change messages set _minFOV from
 * the scope slider or from the weapon's zoom FOV. When a final sequence starts, the camera's
 * position is saved and the player camera is followed each frame until the clear-after-cutscene
 * message restores that position.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(Camera))]
	public class CameraZoomingFOVController : MonoBehaviour, MessagePlayerWeaponChangeFinished.ISubscriber, 
	MessageFinalSequence.ISubscriber, MessageClearAfterCutscene.ISubscriber
	{
		Vector3 _beforeCutscenePosition;
		
		Camera _camera;
		bool _animating;
		float _targetFOV;
		float _minFOV;
		float _maxFOV;
		bool _synchWithWorldCamera = false;
		
		/// <summary>
		/// Each call toggles _animating: turning it off snaps the FOV to _minFOV, and turning it on
		/// makes _minFOV the target.
		/// </summary>
		public void OnFirstKeyFrame()
		{			
			_animating = !_animating;
			
			if(!_animating)
			{
				_camera.fieldOfView = _minFOV;	
			}
			else
			{
				_targetFOV = _minFOV;
			}
		}
		
		/// <summary>
		/// Same toggle as OnFirstKeyFrame, but the end value is CameraFOV.Value.
		/// </summary>
		public void OnLastKeyFrame()
		{							
			_animating = !_animating;
			if(!_animating)
			{
				_camera.fieldOfView = CameraFOV.Value;	
			}
			else
			{
				_targetFOV = CameraFOV.Value;
			}
		}
		
		public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon) 
		{			
			HUDTelescopicSlider slider = null;
			
			if(weapon.HudScope != null)
			{
				// Inactive children are searched too, and only the first slider found is used.
				HUDTelescopicSlider[] sliders = weapon.HudScope.GetComponentsInChildren<HUDTelescopicSlider>(true);
				
				if(sliders.Length > 0)
				{
					slider = sliders[0];
				}
			}
			
			// Passing false moves only the lower bound and leaves the current FOV as it is.
			ChangeMinFov(slider != null ? slider.currentFOV : weapon.zoomingFov, false);			
		}

		public void OnFinalSequence (MessageFinalSequence.Type type)
		{
			switch(type)
			{	
				case MessageFinalSequence.Type.Started:	
					// Only the first Started message saves the position, so repeated messages keep
					// the first one.
					if(!_synchWithWorldCamera) {	
						_synchWithWorldCamera = true;
						_beforeCutscenePosition = this._camera.transform.position;
					}
					break;
					
				default:
					break;
			}
		}
		
		public void OnClearAfterCutscene()
		{
			if(_synchWithWorldCamera) {
				_synchWithWorldCamera = false;
				this._camera.transform.position = _beforeCutscenePosition;
			}
		}
		
		void Start()
		{
			_camera = gameObject.camera;
			_animating = false;
			// _maxFOV is read once here, so later changes to CameraFOV.Value do not move it.
			_targetFOV = _maxFOV = CameraFOV.Value;
			
			GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
			GameMessenger.Get<MessageClearAfterCutscene>().Subscribe(this);
		}
		
		void OnDestroy()
		{
			_camera = null;
			
			GameMessenger.UnsubscribeFromAll(this);
		}
		
		void LateUpdate()
		{
			// While following the player camera, the zoom logic below is skipped entirely.
			if(_synchWithWorldCamera) {
				this._camera.transform.position = GameplayController.PlayerController.PlayerCameraController.Camera.transform.position;
				this._camera.fieldOfView = GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView;
				return;
			}
			
			if(_animating)
			{
				// The current FOV value is used as the blend factor; e.g. min 20, max 60 and a
				// value of 0.5 give 40.
				_camera.fieldOfView = _minFOV + _camera.fieldOfView * (_maxFOV - _minFOV);
			}
			
			// Any FOV below _minFOV is replaced by _targetFOV.
			if(_camera.fieldOfView < _minFOV)
			{
				_camera.fieldOfView = _targetFOV;	
			}
		}
		
		public void ChangeMinFov(float newFOV, bool setCurrentFOV)
		{
			_minFOV = newFOV;
			
			// Applies at once only when asked, when not animating, and when the target is already
			// below the default FOV.
			if(setCurrentFOV && !_animating && _targetFOV < CameraFOV.Value)
			{
				_targetFOV = _minFOV;
				_camera.fieldOfView = _minFOV;
			}
		}
	}
}
