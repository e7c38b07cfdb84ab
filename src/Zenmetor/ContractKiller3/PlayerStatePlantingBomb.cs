/*
 * Holds the player in place while a bomb is planted. On entry it releases Fire and takes camera
 * control away. It also stops the camera animation and then eases the camera each frame toward a
 * placement from a PlantingBombProcessor under the current node, or the node's
 * CameraObjectPlacement. The base state given to SetBaseState decides how the current weapon is
 * put away. The bomb animation finishing, the interrupt input and a move to a node all run
 * FinishPlantBomb first. It restores the camera pose recorded at entry, returns control and calls
 * HideInCover(true) before the next states are requested.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStatePlantingBomb : PlayerState,
      Message.ISubscriber,
			MessageBombAnimationFinished.ISubscriber,
			MessageInput.ISubscriber,
			MessagePlayerMoveToNode.ISubscriber
	{
		private PlayerCameraController _cameraController;
		
		/// <summary>
		/// Set by the caller before entry and cleared in OnExit. Null falls through to the
		/// HideInCover(false) branch.
		/// </summary>
		private System.Type _baseState;
		
		/// <summary>
		/// Camera pose saved on entry by StartPlantBomb and put back by FinishPlantBomb.
		/// </summary>
		private Vector3 _baseCameraPosition;
		private Quaternion _baseCameraRotation;
		
		/// <summary>
		/// Used as Lerp factors scaled by deltaTime. At 60 fps, t = 3/60 = 0.05, so each frame
		/// closes 5% of the remaining gap and the camera eases toward the target.
		/// </summary>
		private const float CAMERA_ROTATION_SPEED = 3f;
		private const float CAMERA_MOVING_SPEED = 3f;

		private Transform _cameraDestinationPlacement;
		
		public void SetBaseState(System.Type baseState)
		{
			_baseState = baseState;
		}
		
		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			
			_cameraController = GetPlayerController().PlayerCameraController;
			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<MessageBombAnimationFinished>().Subscribe(this);
			GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);

			// Sent after subscribing, so this state receives its own release, but OnInput ignores
			// releases.
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
			_cameraController.SetControl(false);
			
			_cameraController.Camera.animation.Stop();
			_cameraController.Camera.animation.enabled = false;

			PlayerNode playerNode = GetPlayerController().Protagonist.travelingBehaviour.CurrentNode as PlayerNode;

			PlantingBombProcessor plantProcessor = playerNode.GetComponentInChildren<PlantingBombProcessor>();

			// The processor's CameraPlacement wins when both the processor and its placement
			// exist.
			_cameraDestinationPlacement = (plantProcessor != null && plantProcessor.CameraPlacement != null) ? plantProcessor.CameraPlacement : playerNode.CameraObjectPlacement;

			// Base states listed here make the first-person weapon disappear, then send
			// MessageStopWeaponDisappearance when it is done.
			if(_baseState == typeof(Zenmetor.ContractKiller3.PlayerStateFirstPerson) || _baseState == typeof(PlayerStateChangeWeapon1) || _baseState == typeof(PlayerStateFire))
			{
				GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.ThirdPerson);
				var firstPersonBehaviour = (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour;
				firstPersonBehaviour.DissapearWeapon(() => GameMessenger.Get<MessageStopWeaponDisappearance>().Send());
			}
			else
			{
				if(_baseState == typeof(PlayerStatePrepareToThrow))
				{
					// onHideComplete runs once the consumable is hidden.
					GetPlayerController().ConsumableWeaponController.HideCurrent(onHideComplete);
				}
				else
				{
					GetPlayerController().HideInCover(false);
				}
			}
			
			// The camera pose is recorded before the first OnUpdate starts moving the camera.
			StartPlantBomb();
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			_cameraController.Camera.transform.forward = Vector3.Lerp(_cameraController.Camera.transform.forward, _cameraDestinationPlacement.forward, Time.deltaTime * CAMERA_ROTATION_SPEED);
			_cameraController.Camera.transform.position = Vector3.Lerp(_cameraController.Camera.transform.position, _cameraDestinationPlacement.position, Time.deltaTime * CAMERA_MOVING_SPEED);
		}

		protected override void OnExit()
		{
			// The camera animation disabled on entry is re-enabled but not restarted.
			_cameraController.Camera.animation.enabled = true;
			_baseState = null;
			GameMessenger.UnsubscribeFromAll(this);
			base.OnExit();
		}
		
		protected override void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
			base.OnDestroy();
		}

		private void onHideComplete()
		{
			// Pins root motion at the node's position and NodeForwardRotation, reactivates the
			// current weapon and calls HideInCover(false).
			PlayerNode playerNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
			
			GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint(playerNode.transform.position, playerNode.NodeForwardRotation);
			
			GetPlayerController().WeaponController.CurrentWeapon.gameObject.SetActive(true);
			
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ChangeToWeapon();
			GetPlayerController().HideInCover(false);
		}

    #region MessagePlayerMoveToNode
    public void OnPlayerMoveToNode(PlayerNode node)
		{
			// Moves are ignored unless the player is IsStandOnShooting.
			if (!(GameplayController.PlayerController.Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
			{
				return;
			}
		
			FinishPlantBomb();
			MoveToNode(node);
		}
		#endregion
	
    #region MessageInput
    public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (pressed)
			{
				ProcessPressed(inputType);
			}
		}
		#endregion
    
    #region MessageBombAnimationFinished
    	public void OnBombAnimationFinished()
    	{
    		// The camera is restored before the third-person sequence is requested.
    		FinishPlantBomb();
    		SwitchToThirdPerson();
    	}
    #endregion

		public void ProcessPressed(MessageInput.Type inputType)
		{
			switch (inputType)
			{
				case MessageInput.Type.InterruptBombPlanting:
					// Interruption is accepted only while standing, and it also sends
					// MessageBombPlantingInterrupted.
					if ((GetPlayerController().Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
					{
						InterruptBombPlanting();
					}
					break;
			}
		}

		
		private void MoveToNode(PlayerNode node)
		{
			GetState<PlayerStateTransitionToRun>().SetTargetNode(node);
			StateNeedToBeChangedTo(new [] { typeof(PlayerStateTransitionToRun), typeof(PlayerStateRun) });
		}

		private void SwitchToThirdPerson()
		{
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo3), typeof(PlayerStateThirdPerson) });
		}
		
		private void InterruptBombPlanting() 
		{
			FinishPlantBomb();
			GameMessenger.Get<MessageBombPlantingInterrupted>().Send();
			SwitchToThirdPerson();
		}

		private void StartPlantBomb()
		{
			_baseCameraPosition = _cameraController.lastUpdatedCameraPosition;
			_baseCameraRotation = _cameraController.Camera.transform.rotation;
		}

		private void FinishPlantBomb()
		{
			// The position comes from lastUpdatedCameraPosition as read on entry, not from the
			// transform position at that time.
			_cameraController.Camera.transform.position = _baseCameraPosition;
			_cameraController.Camera.transform.rotation = _baseCameraRotation;
			_cameraController.SetControl(true);
			GetPlayerController().HideInCover(true);
		}
	}
}
