/*
 * On each weapon change, deactivates the previous HUD scope, then moves the new weapon's HudScope
 * under this transform and activates it. A null weapon leaves no scope shown.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ScopesHandler : MonoBehaviour, MessagePlayerWeaponChangeStarted.ISubscriber
	{

		private UnityEngine.GameObject _scope;

		private void Start()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon)
		{
			HideCurrentScope();
			if (weapon != null)
			{
				ShowScopeFrom(weapon);
			}
		}

		private void HideCurrentScope()
		{
			if (_scope != null)
			{
				_scope.SetActive(false);
			}
			// Forgetting the reference keeps a later change from deactivating a scope this handler
			// no longer shows.
			_scope = null;
		}

		private void ShowScopeFrom(PlayerWeapon weapon)
		{
			_scope = weapon.HudScope;
			Utils.PlaceUnderAndApplyLayer(_scope, transform);
			_scope.SetActive(true);
		}
	}
}
