/*
 * Shows the HUD icon and ammo count for the player's equipped weapon. A weapon change hides the
 * old icon, places the new weapon's HudIcon under this object and pushes its ammo at once. Later
 * ammo messages update the count only for player weapons.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD {
public class CurrentWeaponInfo : MonoBehaviour,
	MessageAmmoChanged.ISubscriber,
	MessagePlayerWeaponChangeStarted.ISubscriber
{
	public AmmoIndicator AmmoIndicator;

	private GameObject _icon;

	void Awake() {
		GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
		GameMessenger.Get<MessageAmmoChanged>().Subscribe(this);
	}

	void OnDestroy() {
		GameMessenger.UnsubscribeFromAll(this);
	}

	public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon) {
		HideCurrentIcon();

		// A null weapon leaves the icon hidden and the ammo text unchanged.
		if(weapon == null)
			return;
		ShowIconFrom(weapon);
		// Pushes the current ammo at once, so the count is correct before any ammo message
		// arrives.
		OnAmmoChanged(weapon, weapon.ammo, weapon.ammoCapacity);
	}

	public void OnAmmoChanged(IAmmoWeapon weapon, long ammo, long ammoCapacity) {
		// Ammo messages from non-player weapons are ignored.
		if (weapon is PlayerWeapon)
			AmmoIndicator.UpdateValue(ammo, ammoCapacity);
	}

	void HideCurrentIcon() {
		if (_icon != null)
			_icon.SetActive (false);
		_icon = null;
	}

	void ShowIconFrom(PlayerWeapon weapon) {
		_icon = weapon.HudIcon;
		_icon.SetActive(true);
		Utils.PlaceUnderAndApplyLayer(_icon, this.transform);
	}
}
}
