/*
 * Performs one throw, set up by PlayerStatePrepareToThrow, toward _unit (which may be null) along
 * the current node's forward direction. The state becomes ready either through the controller's
 * completion callback or when OnUpdate finds the throwing behaviour idle, polled as often as
 * _timer.DoEvery(1f) allows. Exit pins the protagonist back to its node and switches back to the
 * regular weapon.
 */
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class PlayerStateThrow : PlayerState
	{
		private Unit _unit;

		private bool _throwComplete;

		private DoRarely _timer = new DoRarely();

		public PlayerStateThrow()
		{
		}

		public void SetTargetUnit(Unit unit)
		{
			_unit = unit;
		}

		public override bool IsStateReadyToSwitch()
		{
			return _throwComplete;
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			_throwComplete = false;
			GetPlayerController().ConsumableWeaponController.Throw(GetPlayerController().Protagonist.travelingBehaviour.CurrentNode.transform.forward, _unit, OnThrowComplete);
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			if (_timer.DoEvery(1f) && GetPlayerController().Protagonist != null && GetPlayerController().Protagonist.throwingBehaviour.IsInIdleNow())
			{
				_throwComplete = true;
			}
		}

		protected override void OnExit()
		{
			// Cleared so that a later throw has no target unless SetTargetUnit is called again.
			_unit = null;
			if (GetPlayerController() != null && GetPlayerController().Protagonist != null)
			{
				PlayerNode playerNode = GetPlayerController().Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
				GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint(playerNode.transform.position, playerNode.NodeForwardRotation);
				(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ChangeToWeapon();
			}
			base.OnExit();
		}

		private void OnThrowComplete()
		{
			_throwComplete = true;
		}
	}
}
