/*
 * Builds the player's weapon set and controls which weapon is held. Init creates every equipped
 * weapon: one PvP weapon, or else a trial or inventory set plus a rocket launcher. It hooks room,
 * weapon-behaviour and low-ammo events, parks each weapon on the back mount, and picks the usable
 * subset for the first room; each room change picks that subset again. Switching, hiding and
 * restoring hand a weapon to the player's weapon behaviour and store a one-shot callback, which
 * OnWeaponChangeFinished runs when the behaviour reports the change. Reload completion is relayed
 * the same way, through a subscription held only during the reload.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using static Zenmetor.ContractKiller3.Message;
using Zenmetor.Destructible;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Zenmetor.ContractKiller3
{
	public class PlayerWeaponController : MonoBehaviour, ISubscriber, MessagePlayerChangedRoom.ISubscriber, IPlayerWeaponController
    {
        #region Private members

        private const string RESERVE_WEAPON_HOLDER_NAME = "weaponBackPos";
        private PlayerUnit _player;
        /// <summary>
        /// The weapon held before the last switch to a new weapon; HideConsumableShootingWeapon
        /// returns to it.
        /// </summary>
        private PlayerWeapon _previousWeapon;
		private Transform _reserveWeaponMountTransform;
        /// <summary>
        /// One-shot callbacks, each cleared after it runs. A new request overwrites one that has
        /// not finished yet.
        /// </summary>
        private Action _onReloadFinished;
		private Action _onWeaponChangeFinished;
        /// <summary>
        /// Every weapon created by InitWeapons, whether or not the current room allows it; Weapons
        /// is the room's subset of this list.
        /// </summary>
        private List<PlayerWeapon> _allEquippedWeapons;
        private MessagePlayerAccuracyChanged _messageAccuracy;
        #endregion Private members

        #region public members
        /// <summary>
        /// Usable weapons for the current room, in the order of the room's weapon types;
        /// AssignAvailableWeapon rebuilds this list.
        /// </summary>
        public List<PlayerWeapon> Weapons
        {
            get;
            private set;
        }
        
        public PlayerWeapon CurrentWeapon
        {
            get;
            private set;
        }

        #endregion public members

        #region IPlayerWeaponController

        public void Init(PlayerUnit player)
        {
            _player = player;
            // Order matters. InitWeapons must fill _allEquippedWeapons before SubscribeToMessages
            // hooks each weapon's low-ammo event. InitMountPoints must find the back mount before
            // InitWeapon parents weapons to it.
            InitWeapons(player);
            SubscribeToMessages();
    		InitMountPoints();
            foreach (PlayerWeapon w in _allEquippedWeapons)
            {
                InitWeapon(w);
            }
            // The mission's first wave set supplies the starting room's weapon types.
            AssignAvailableWeapon(PrototypeGame.Mission.Ref.room_wave_sets[0].GetAvailableWeapons());
        }

        public void Cleanup()
        {
            // Unsubscribing comes before _player is nulled, because both unsubscribe helpers read
            // _player.
            UnsubscribeFromMessages();
            UnsubscribeReloadEvent();

            CurrentWeapon = null;
            _player = null;
            _previousWeapon = null;
            _reserveWeaponMountTransform = null;
            _onReloadFinished = null;
            _onWeaponChangeFinished = null;
        }

        public long GetCurrentWeaponAmmo()
        {
            return CurrentWeapon.ammo;
        }

        public bool CanReload()
        {
            // True while the magazine is not full; for example, 3 of 10 allows a reload and 10 of
            // 10 does not.
            return (CurrentWeapon.ammo < CurrentWeapon.ammoCapacity);
        }

        public void Fire(bool pressed)
        {
			// Shooting continues while pressed is true and stops when a release passes false.
			_player.shootingBehaviour.isShooting = pressed;
        }

        public void SwitchWeapon(Action onWeaponChangeFinished)
        {
            _previousWeapon = CurrentWeapon;
            // _previousWeapon is taken before the advance, so it names the weapon being put away.
            CurrentWeapon = GetNextWeapon();
			_onWeaponChangeFinished = onWeaponChangeFinished;
            StartSwitchingToCurrentWeapon();
        }

        public void StartReloading(Action onReloadFinished)
        {
            _onReloadFinished = onReloadFinished;
            // This subscription lasts only for one reload; OnReloadFinished removes the handler
            // before invoking the callback.
            _player.shootingBehaviour.reloadedEvent += OnReloadFinished;
            _player.shootingBehaviour.StartReloading();
        }

        public void AbortReloading()
        {
            UnsubscribeReloadEvent();
            _player.shootingBehaviour.AbortReloading();
        }
        public void HideCurrent(Action onHideFinished)
        {
            _onWeaponChangeFinished = onHideFinished;
            // Clearing the behaviour's weapon leaves CurrentWeapon unchanged. The stored callback
            // runs from OnWeaponChangeFinished when the behaviour raises weaponChangedEvent.
            _player.weaponBehaviour.weapon = null;
        }

        public void RestoreCurrent(Action onRestoreFinished)
        {
            // Because HideCurrent left CurrentWeapon in place, this hands the same weapon back to
            // the behaviour.
            _player.weaponBehaviour.weapon = CurrentWeapon;
            _onWeaponChangeFinished = onRestoreFinished;
        }

        #endregion IPlayerWeaponController

        #region MessagePlayerChangedRoom.ISubscriber

        public void OnPlayerChangedRoom(Room newRoom)
        {
            // The new room's weapon types rebuild the usable list, and the held weapon may be
            // replaced.
            AssignAvailableWeapon(newRoom.GetAvailableWeapons());
        }

        #endregion MessagePlayerChangedRoom.ISubscriber

        private void OnReloadFinished()
        {
            UnsubscribeReloadEvent();
            if (_onReloadFinished != null)
            {
                // The callback is cleared after it runs, so it fires once per StartReloading.
                _onReloadFinished();
                _onReloadFinished = null;
            }
        }

        private void UnsubscribeReloadEvent()
        {
            _player.shootingBehaviour.reloadedEvent -= OnReloadFinished;
        }

        private void OnLowAmmo()
        {
            GameMessenger.Get<MessageLowAmmo>().Send();
        }

        private void OnWeaponChangeMoment(IWeapon toWeapon, IWeapon fromWeapon)
        {
            if (fromWeapon != null)
            {
                // Only a weapon being put away is moved to the back mount; switching from no
                // weapon mounts nothing.
                MountReservedWeapon(fromWeapon);
            }
        }

        private void OnWeaponChangeFinished(IWeapon toWeapon, IWeapon fromWeapon)
        {
            // The finish message goes out before the one-shot callback, which is then cleared.
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Send(CurrentWeapon);
            if (_onWeaponChangeFinished != null)
            {
                _onWeaponChangeFinished();
                _onWeaponChangeFinished = null;
            }
        }

        private PlayerWeapon GetNextWeapon()
        {
            int currentWeaponIndex = Weapons.IndexOf(CurrentWeapon);
            // Wraps around: with 3 weapons, index 2 goes to 0. If CurrentWeapon is not in Weapons,
            // IndexOf gives -1, and (-1 + 1) % 3 picks the first weapon.
            int nextIndex = (currentWeaponIndex + 1) % Weapons.Count;
            return Weapons[nextIndex];
        }

        void Awake()
        {
            // Cached once. Update sends the current weapon's dispersion every frame, so
            // CurrentWeapon must be set before the first Update.
            _messageAccuracy = GameMessenger.Get<MessagePlayerAccuracyChanged>();  
        }
        public void Update()
        {
            _messageAccuracy.Send(CurrentWeapon.dispersion);
        }

        #region Init weapons        
        void InitWeapons(Unit player)
        {
            Weapons = new List<PlayerWeapon>();
            _allEquippedWeapons = new List<PlayerWeapon>();
            if (PrototypeGame.Mission.IsSyncPVP)
            {
                // In synchronous PvP, the mission's PvP weapon with its upgrades is the only
                // weapon, and no rocket launcher is added.
                var pvpWeaponDescriptor = new PlayerWeaponDescriptor(PrototypeGame.Mission.syncPvPWeapon, PrototypeGame.Mission.syncPvPWeaponUpgrades);
                var w = WeaponConfigurator.CreatePlayerWeaponInstance(pvpWeaponDescriptor, player);
                _allEquippedWeapons.Add(w);
            }
            else
            {
                string consumableShootingWeaponTrial = null;
                MissionRef mission = null;
                string activeMissionId = Env.play.rules.gameState.ActiveMissionID;
                if (!string.IsNullOrEmpty(activeMissionId))
                {
                    mission = Env.play.reference.Get<MissionRef>(activeMissionId);
                    // A trial mission replaces the inventory weapons with the mission's trial
                    // item, which is created without upgrades.
                    if (mission.mission_type == MissionType.trial)
                    {
                        consumableShootingWeaponTrial = mission.weapon_trial_item.item.id;
                    }
                }
                

                if (string.IsNullOrEmpty(consumableShootingWeaponTrial))
                {
                    foreach (string weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
                    {
                        var descriptor = Env.player.GetWeapon(weaponId);
                        // With an active mission, equipped weapons that fail that mission's tier
                        // check are skipped.
                        if (mission != null && !Env.play.rules.IsWeaponAvailableOnMissionByTier(mission, descriptor.WeaponRef))
                        {
                            continue;
                        }

                        // Don't add weapons that are not available in missions
                        if (!PrototypeGame.Mission.Ref.room_wave_sets.Any(ws => ws.Weapon1 == descriptor.WeaponRef.Get_type() || ws.Weapon2 == descriptor.WeaponRef.Get_type()))
                        {
                            continue;
                        }

                        var weapon = WeaponConfigurator.CreatePlayerWeaponInstance(descriptor, player);
                        _allEquippedWeapons.Add(weapon);
                    }
                }
                else
                {
                    var descriptor = new PlayerWeaponDescriptor(consumableShootingWeaponTrial, new List<WeaponUpgradeRef>());
                    var weapon = WeaponConfigurator.CreatePlayerWeaponInstance(descriptor, player);
                    _allEquippedWeapons.Add(weapon);
                }

                // add rocket launcher
                if (_allEquippedWeapons.Find(w => w.type == WeaponType.LawRocketLauncher) == null)
                {
                    // Added only when no weapon created above is already a LawRocketLauncher, so
                    // an equipped one is not duplicated.
                    var weapon = WeaponConfigurator.CreatePlayerWeaponInstance(new PlayerWeaponDescriptor(ROCKET_LAUNCHER_ID, new List<WeaponUpgradeRef>()), player);
                    _allEquippedWeapons.Add(weapon);
                }
            }
        }

		void InitMountPoints()
		{
			// Finds the back-mount holder by name under the animation's spine transform.
			_reserveWeaponMountTransform = Utils.FindChildTransform(_player.animationBehaviour.spineTransform, RESERVE_WEAPON_HOLDER_NAME);
		}

		void InitWeapon(PlayerWeapon weapon)
        {
			// Each weapon starts with its model inactive and parked on the back mount.
			weapon.Model.SetActive(false);
			MountReservedWeapon(weapon);
        }
        #endregion Init weapons

        private void AssignAvailableWeapon(WeaponType[] weaponTypes)
        {
            Weapons = new List<PlayerWeapon>();
            
            // The rocket launcher stays shown whether or not the room lists it. Every other weapon
            // is hidden until the room's types show it again.
            foreach (PlayerWeapon w in _allEquippedWeapons)
            {
                if(w.type != WeaponType.LawRocketLauncher)
                {
                    w.Hide();
                }
                else
                {
                    w.Show();
                }
                
            }
            
            foreach (WeaponType type in weaponTypes)
            {
                // A type with no matching weapon is skipped. Find returns the first weapon of a
                // type, so only that one can be added.
                PlayerWeapon w = _allEquippedWeapons.Find(w1 => w1.type == type);
                if (w != null)
                {
                    Weapons.Add(w);
                    w.Show();
                }
            }

            // The switch button is shown only when two or more weapons are usable.
            bool switchButtonActive = Weapons.Count > 1;
            GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Send(switchButtonActive);

            // If the held weapon is still usable, the room change keeps it and sends no change
            // messages.
            if (Weapons.Contains(CurrentWeapon))
            {
                return;
            }

            // An empty Weapons list makes this index throw. Otherwise the first usable weapon is
            // equipped instantly, and both the start and finish messages go out together.
            CurrentWeapon = Weapons[0];
            _player.weaponBehaviour.weapon = CurrentWeapon;
            (_player.weaponBehaviour as PlayerWeaponBehaviour).InstantChangeWeapon();

			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(CurrentWeapon);
			GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Send(CurrentWeapon);
        }

        private void StartSwitchingToCurrentWeapon()
        {
			_player.weaponBehaviour.weapon = CurrentWeapon;
            // This only starts the change; the finish message and callback follow from
            // weaponChangedEvent.
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(CurrentWeapon);
        }

        private void MountReservedWeapon(IWeapon weapon)
        {
            var mountTransform = _reserveWeaponMountTransform;
            // Parents the weapon to the back mount and snaps it to the mount's position and
            // rotation, with unit scale.
            weapon.transform.parent = mountTransform;
            weapon.transform.position = mountTransform.position;
            weapon.transform.rotation = mountTransform.rotation;
            weapon.transform.localScale = Vector3.one;
        }

        void SubscribeToMessages()
        {
            GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
            var weaponBehavior = _player.weaponBehaviour as PlayerWeaponBehaviour;
            // Both behaviour events are routed back into this controller: the moment event mounts
            // the old weapon, and the finished event completes the switch.
            weaponBehavior.weaponChangedEvent += OnWeaponChangeFinished;
            weaponBehavior.weaponChangeMomentEvent += OnWeaponChangeMoment;

            foreach(PlayerWeapon w in _allEquippedWeapons)
            {
                w.ammoProvider.lowAmmoEvent += OnLowAmmo;
            }
        }

        void UnsubscribeFromMessages()
        {
            GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
            var weaponBehavior = _player.weaponBehaviour as PlayerWeaponBehaviour;
            // The null check keeps Cleanup working when the behaviour is not a
            // PlayerWeaponBehaviour.
            if(weaponBehavior != null)
            {
                weaponBehavior.weaponChangedEvent -= OnWeaponChangeFinished;
                weaponBehavior.weaponChangeMomentEvent -= OnWeaponChangeMoment;
            }

            foreach(PlayerWeapon w in _allEquippedWeapons)
            {
                w.ammoProvider.lowAmmoEvent -= OnLowAmmo;
            }
        }

        public void InstantSwitchWeapon()
        {
            (_player.weaponBehaviour as PlayerWeaponBehaviour).InstantChangeWeapon();
        }

        private const string ROCKET_LAUNCHER_ID = "LawRocketLauncher";
        public void SwitchToConsumableShootingWeapon(WeaponType type)
        {
            // Searches every equipped weapon, not only the room's usable ones; a type with no
            // match leaves everything unchanged.
            PlayerWeapon w = _allEquippedWeapons.Find(wp => wp.type == type);
            if(w != null)
            {
                // Remembering the held weapon lets HideConsumableShootingWeapon return to it.
                _previousWeapon = CurrentWeapon;
                CurrentWeapon = w;
                StartSwitchingToCurrentWeapon();
                (_player.weaponBehaviour as PlayerWeaponBehaviour).InstantChangeWeapon();
                // BaseLayerAction is reset to 0 after the instant change, as
                // HideConsumableShootingWeapon also does.
                _player.animationBehaviour.BaseLayerAction = 0;
            }          
        }

        public void HideConsumableShootingWeapon()
        {
            // Returns to the weapon stored by the last SwitchWeapon or
            // SwitchToConsumableShootingWeapon call, then swaps to it instantly.
            CurrentWeapon = _previousWeapon;
            StartSwitchingToCurrentWeapon();
            (_player.weaponBehaviour as PlayerWeaponBehaviour).InstantChangeWeapon();
            _player.animationBehaviour.BaseLayerAction = 0;
        }
    }
}
