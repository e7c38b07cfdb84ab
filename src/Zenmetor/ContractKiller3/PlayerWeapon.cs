/*
 * Sets up and runs the player's first-person weapon. SetDescriptor copies a descriptor's stats
 * into this class and the AmmoWeapon fields, builds the HUD icon and scope objects, hooks the
 * scope behaviour to ShotOccured and SetShooting, and can recolour the model with an
 * evolved-weapon effect. Every frame, Update ticks a critical-hit cooldown and a heat model that
 * SetShootingState drives. Each hit goes through Damage, which calls ModifyDamage (per-pellet
 * split, random spread, range cutoff, crit roll), adds a robot shield roll and hands the result to
 * the target's destructible. View-change messages, subscribed in Awake and released in OnDestroy,
 * switch between the hip and zoom accuracy sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Destructible;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using static Zenmetor.ContractKiller3.PrototypeGame;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// SetDescriptor has to run before shooting checks, because _ammoProvider, shotInterval, the
	/// damage values and the firing dummy are only set there.
	/// </summary>
	public class PlayerWeapon : AmmoWeapon, Message.ISubscriber, MessageViewChangeFinished.ISubscriber, MessageViewChangeStarted.ISubscriber
	{
		public string lid { get; private set; }
		public WeaponType type { get; private set; }
		public GameObject Model { get; private set; }
		public GameObject HudIcon { get; private set; }
		public GameObject HudScope { get; private set; }
		public float timeBeforeReloadOnScope { get; private set; }
		public FireType fireType { get; private set; }
		public float zoomingFov { get; private set; }
		public float headshot_damage_multiplier { get; private set; }
		public float crosshairWander { get; private set; }
		public float crosshairWanderMin { get; private set; }
		public float crosshairWanderSlowdown { get; private set; }
		public AccuracyDataSet Accuracy { get; private set; }
		public float overheat_time { get; private set; }
		public float cooling_time { get; private set; }
		/// <summary>
		/// UpdateHeat keeps this between 0 and overheat_time.
		/// </summary>
		public float currentHeatTime { get { return _currentHeatTime; } }
		/// <summary>
		/// Ratio of the descriptor's fire rate to the reference profile's rate, for example 12 / 10
		/// = 1.2.
		/// </summary>
		public float fireRateUpgradeCoeff { get; private set; }
		public float fireRate { get; private set; }
		
		/// <summary>
		/// Base damage split evenly across the pellets of one shot, before spread and crits: 90
		/// damage with 6 bullets per shot gives 15.
		/// </summary>
		public new float singleBulletDamage { get { return _damageValue / bulletsPerShot; } }
		
		/// <summary>
		/// Turns true only when a change into FirstPersonZooming finishes, and false as soon as a
		/// change to any other view starts.
		/// </summary>
		public bool zoomMode { get; private set; }
		
		public Transform bulletDummyTransform { get { return _firingDummy; } }

		public bool have_scope { get; private set; }
		public bool break_scope_on_shot { get; private set; }

		public GameObject bulletCameraProjectileEffect;
		public GameObject bulletCameraTrailEffect;
		public Animation weaponAnimatedObject;
		public AnimationCurve recoilCurve;

		/// <summary>
		/// Invoked from OccureShot after every shot; SetDescriptor adds the scope handler to it.
		/// </summary>
		public Action ShotOccured;
		/// <summary>
		/// Invoked from SetShootingState with the new shooting flag.
		/// </summary>
		public Action<bool> SetShooting;

		/// <summary>
		/// The scope handlers are kept so that a later SetDescriptor can remove them before it adds
		/// new ones. Without this, handlers bound to a destroyed scope would stack up.
		/// </summary>
		private Action _scopeShotHandler;
		private Action<bool> _scopeShootingHandler;

		/// <summary>
		/// Seconds between a shot and its shell-case sound.
		/// </summary>
		private float _shellCaseDelay = 0.5f;

		protected float _lastUpdateTime = 0;
		protected float _damageValue;
		protected float _damageDelta;
		
		/// <summary>
		/// Child names that FindDummyInTransform searches for in the model.
		/// </summary>
		private string FIRST_PERSON_FIRING_DUMMY_NAME = "fire";
		private string SILENCER_DUMMY_NAME = "silencer";

		private ISoundEffect _shellCaseEffect;
		/// <summary>
		/// Compared against Random.Range(0, 100), so this is a percentage.
		/// </summary>
		private float _criticalHitChance;
		private float _criticalHitDamageMultiplier;
		/// <summary>
		/// Counts down in Update; crits are only rolled while it is at or below zero.
		/// </summary>
		private float _criticalHitCooldown;
		private float _criticalHitCooldownTimer;
		
		// ANIMATIONS
		private IWeaponAnimationPlayer _weaponAnimationPlayer;

		// DISPERSION
		private AccuracyDataSet _accuracyHip;
		private AccuracyDataSet _accuracyZoom;

		// ROBOT SHIELD DAMAGE
		private float _robotShieldDamage;
		/// <summary>
		/// Also a percentage, rolled on every hit with no cooldown.
		/// </summary>
		private float _robotShieldCriticalChance;
		private float _robotShieldCriticalDamage;
		private float _robotShieldDistortion;
		private float _robotShieldBleedThrough;

		protected float _currentHeatTime;
		/// <summary>
		/// Set when heat passes overheat_time and cleared only after the heat has fully cooled.
		/// </summary>
		protected bool _isOverheated;
		protected bool _isShootingStarted;

		protected override void Awake()
		{
			base.Awake();
			// Matching Unsubscribe calls are in OnDestroy.
			GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
			GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
		}

		protected override void Start()
		{
			base.Start();
			if (muzzleEffect != null)
			{
				// Puts the muzzle effect on the same "Ally" layer that SetDescriptor gives the
				// model.
				muzzleEffect.SetLayer(LayerMask.NameToLayer("Ally"));
			}
		}

		protected override void OnDestroy()
		{
			GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
			GameMessenger.Get<MessageViewChangeStarted>().Unsubscribe(this);
			base.OnDestroy();
		}
		
		/// <summary>
		/// Can be called more than once: it destroys the old HUD icon and scope and detaches the
		/// old scope handlers before building new ones.
		/// </summary>
		public virtual void SetDescriptor(PlayerWeaponDescriptor descriptor)
		{
			_accuracyHip = descriptor.accuracy_data_set_hip;
			_accuracyZoom = descriptor.accuracy_data_set_zoom;
			// A weapon starts in hip accuracy until the view changes.
			Accuracy = _accuracyHip;
			
			_robotShieldDamage = descriptor.robot_shield_damage;
			_robotShieldCriticalChance = descriptor.robot_shield_critical_chance;
			_robotShieldCriticalDamage = descriptor.robot_shield_critical_damage;
			_robotShieldDistortion = descriptor.robot_shield_distortion;
			_robotShieldBleedThrough = descriptor.robot_shield_bleed_through;
			
			lid = descriptor.lid;
			fireRate = descriptor.fire_rate;
			var profileFireRate = (descriptor.Ref as PlayerWeaponRef).Get_fire_rate();
			fireRateUpgradeCoeff = fireRate / profileFireRate;
			
			if (HudIcon != null)
			{
				// DestroyImmediate removes the old icon at once, so it is gone before the
				// replacement is built.
				GameObject.DestroyImmediate(HudIcon);
			}
			
			// An empty icon path gives an empty GameObject named id + "_hud", so HudIcon is never
			// null after this line.
			HudIcon = string.IsNullOrEmpty(descriptor.icon_hud) ? new GameObject(descriptor.id + "_hud") : Utils.LoadAndInstantiate(descriptor.icon_hud);
			var shouldApplyEvolvedIconEffect = Env.play.rules.IsWeaponEvolved(descriptor.WeaponRef.id);
			var evolvedEffect = Env.play.GetEvolvedWeaponEffect();
			if (shouldApplyEvolvedIconEffect && evolvedEffect != null)
			{
				var effectColor = NGUIText.ParseColor(evolvedEffect.effectColor);
				UIUtil.ApplyStoreIconShaderEffect(evolvedEffect, effectColor, HudIcon);
				if (!string.IsNullOrEmpty(evolvedEffect.hiBGColoredPrefab))
				{
					var bg = Utils.LoadAndInstantiate(evolvedEffect.hiBGColoredPrefab);
					Utils.PlaceUnder(bg, HudIcon.transform);
					var widgets = bg.GetComponentsInChildren<UIWidget>(true);
					foreach (var wgt in widgets)
					{
						// Takes the effect's RGB but keeps each widget's own alpha.
						wgt.color = new Color(effectColor.r, effectColor.g , effectColor.b , wgt.color.a);
					}
				}
				if (!string.IsNullOrEmpty(evolvedEffect.hiBGPrefab))
				{
					var bg = Utils.LoadAndInstantiate(evolvedEffect.hiBGPrefab);
					Utils.PlaceUnder(bg, HudIcon.transform);
				}
			}
			HudIcon.SetActive(false);
			
			if (HudScope != null)
			{
				GameObject.DestroyImmediate(HudScope);
			}

			// The scope HUD is loaded whatever have_scope says.
			HudScope = Utils.LoadAndInstantiate(descriptor.hud_scope);

			// The zoom slider is only added when the zoom has a range (zooming_fov differs from
			// zooming_fov_max) and a slider prefab is given.
			if (descriptor.zooming_fov != descriptor.zooming_fov_max && !string.IsNullOrEmpty(descriptor.prefab_slider))
			{
				var slider = Utils.LoadAndInstantiate(descriptor.prefab_slider);
				Utils.PlaceUnder(slider, HudScope.transform);
				slider.transform.localPosition = Vector3.zero;
				slider.transform.localRotation = Quaternion.identity;
				slider.transform.localScale = Vector3.one;

				var hudTelescopSlider = HudScope.GetComponentInChildren<HUDTelescopicSlider>();

				if (hudTelescopSlider != null)
				{
					hudTelescopSlider.Init(descriptor.zooming_fov, descriptor.zooming_fov_max, descriptor.fake_zooming_fov_min_multiplier, descriptor.fake_zooming_fov_max_multiplier);
				}
			}
			HudScope.SetActive(false);

			// Removes the previous scope's handlers before the new scope replaces them.
			ShotOccured -= _scopeShotHandler;
			SetShooting -= _scopeShootingHandler;
			_scopeShotHandler = null;
			_scopeShootingHandler = null;

			ShootingScopeBehaviour scopeShooting = HudScope.GetComponent<ShootingScopeBehaviour>();
			if (scopeShooting != null)
			{
				// Start delay is the larger of delay_before_start_shooting and the full-charge
				// time. With a delay of 0.2, 3 max charges and 2 charges per second, it is
				// max(0.2, 1.5) = 1.5. A charge rate of 0 or less drops the charge term to 0.
				float startScopeDelay = Mathf.Max(descriptor.delay_before_start_shooting, descriptor.charges_per_second <= 0 ? 0 : descriptor.max_charges / descriptor.charges_per_second);
				scopeShooting.Init(descriptor.fire_type, fireRate, startScopeDelay);
				// The lambdas read zoomMode when they are invoked, so the scope sees the current
				// zoom state.
				_scopeShotHandler = () => { scopeShooting.ShotOccured(zoomMode); };
				_scopeShootingHandler = (isShooting) =>
				{
					scopeShooting.SetShooting(isShooting, zoomMode);
				};
				ShotOccured += _scopeShotHandler;
				SetShooting += _scopeShootingHandler;
			}
			have_scope = descriptor.have_scope;
			break_scope_on_shot = descriptor.break_scope_on_shot;

			// The weapon's own GameObject is the model. It is moved under the player controller at
			// local origin with no rotation.
			Model = gameObject;
			Model.layer = LayerMask.NameToLayer("Ally");
			Model.transform.parent = GameplayController.PlayerController.transform;
			Model.transform.localPosition = Vector3.zero;
			Model.transform.localRotation = Quaternion.identity;

			shotInterval = Utils.GetShotInterval(fireRate);
			reloadTime = descriptor.reload_time;
			dispersion = Accuracy.dispersion;
			// The clip size also feeds the derived ammo, clip and capacity values used by
			// CheckShotAbility and the ammo message.
			_ammoProvider = new AmmoDurableProvider(descriptor.clip_size, descriptor.clip_size == 0);
			bulletsPerShot = descriptor.bullets_per_shot;
			bulletsInBurst = descriptor.bullets_in_burst;
			fireType = descriptor.fire_type;
			silenced = descriptor.silenced;
			type = descriptor.type;
			crosshairWander = descriptor.crosshair_wander;
			crosshairWanderMin = descriptor.crosshair_wander_min;
			crosshairWanderSlowdown = descriptor.crosshair_wander_slowdown;

			// Only burst weapons keep the descriptor's bullets_in_burst; every other fire type
			// fires one.
			if (fireType != FireType.burst)
			{
				bulletsInBurst = 1;
			}

			_damageDelta = descriptor.damage_delta;
			_damageValue = descriptor.damage_value;
			// Built once here. ModifyDamage rewrites its damage and critical fields on every hit
			// and reuses it.
			_damage = new DamageDescription(descriptor.damage_value, descriptor.human_multiplier, descriptor.turrets_multiplier, descriptor.explosives_multiplier, descriptor.damage_value, descriptor.is_stun, false, null);
			zoomingFov = descriptor.zooming_fov;
			projectileSpeed = descriptor.bullet_speed;
			timeBeforeReloadOnScope = descriptor.timeBeforeReloadOnScope;
			overheat_time = descriptor.overheat_time;
			cooling_time = descriptor.cooling_time;
			_currentHeatTime = 0;
			_isOverheated = false;
			// Resets the heat clock so the first UpdateHeat delta does not include the time before
			// setup.
			_lastUpdateTime = Time.timeSinceLevelLoad;
			
			_criticalHitChance = descriptor.crit_chance;
			_criticalHitDamageMultiplier = descriptor.crit_damage_multiplier;
			_criticalHitCooldown = descriptor.crit_cooldown;
			_criticalHitCooldownTimer = 0;
			headshot_damage_multiplier = descriptor.headshot_damage_multiplier;

			_firingDummy = FindDummyInTransform(Model.transform, FIRST_PERSON_FIRING_DUMMY_NAME);
			// A silencer model needs both the silenced flag and a prefab. The choice of shot sound
			// depends on the flag alone.
			if (silenced && !string.IsNullOrEmpty(descriptor.prefab_silencer))
			{
				AssingSilencer(descriptor.prefab_silencer);
			}
			
			if (descriptor.silenced)
			{
				InitSound(descriptor.silenced_shoot_sound_id);
			}
			else
			{
				InitSound(descriptor.shoot_sound_id);
			}
			InitReloadSound(descriptor.reload_sound_id);

			if (weaponAnimatedObject != null)
			{
				// In sync PVP an in-hands animation player is used, and it is not given the
				// Animation component.
				if (Mission.IsSyncPVP)
				{
					_weaponAnimationPlayer = new WeaponInHandsAnimationPlayer();
				}
				else
				{
					_weaponAnimationPlayer = new WeaponAnimationPlayer(weaponAnimatedObject);
				}
			}
			
			if (!string.IsNullOrEmpty(descriptor.WeaponRef.shot_effect_prefab))
			{
				ShotEffect = Utils.LoadAndInstantiate(descriptor.WeaponRef.shot_effect_prefab).GetComponent<WeaponShotEffect>();
			}

			if (!string.IsNullOrEmpty(descriptor.WeaponRef.Get_shell_case_sound_id()))
			{
				_shellCaseEffect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(descriptor.WeaponRef.Get_shell_case_sound_id());
			}

			#region Get Gun Fx From Effects Descriptor
			{
				// Renderers whose first material has a Queue tag containing "Transparent" are
				// skipped. Renderers with "scope" in their name (in any letter case) get the scope
				// shader; all others get the model shader.
				if (shouldApplyEvolvedIconEffect && evolvedEffect != null)
				{
					var effectColor = NGUIText.ParseColor(evolvedEffect.effectColor);
					var allRenderers = base.gameObject.GetComponentsInChildren<Renderer>(true);
					var scopeRens = new List<Renderer>();
					var modelRens = new List<Renderer>();
					for (int i = 0; i < allRenderers.Length; i++)
					{
						var queueTag = allRenderers[i].materials[0].GetTag("Queue", false);
						if (queueTag.Contains("Transparent"))
						{
							continue;
						}
						if (allRenderers[i].name.ToLower().Contains("scope"))
						{
							scopeRens.Add(allRenderers[i]);
						}
						else
						{
							modelRens.Add(allRenderers[i]);
						}
					}
					if (!string.IsNullOrEmpty(evolvedEffect.scopeModelShader))
					{
						for (int i = 0; i < scopeRens.Count; i++)
						{
							// Each material is copied from sharedMaterial before the shader
							// change, so the shared asset is not edited.
							var newScopeMat = new Material(scopeRens[i].sharedMaterial);
							newScopeMat.shader = Shader.Find(evolvedEffect.scopeModelShader);
							newScopeMat.SetColor("_EffectColor", effectColor);
							foreach (var floatParameter in evolvedEffect.smShaderFloatParametersAndValues)
							{
								newScopeMat.SetFloat(floatParameter.Key, floatParameter.Value);
							}
							scopeRens[i].material = newScopeMat;
						}
					}
					if (!string.IsNullOrEmpty(evolvedEffect.modelShader))
					{
						var realLightSetups = base.gameObject.GetComponentsInChildren<RealLightSetup>(true);
						for (int i = 0; i < modelRens.Count; i++)
						{
							var newModelMat = new Material(modelRens[i].sharedMaterial);
							newModelMat.shader = Shader.Find(evolvedEffect.modelShader);
							newModelMat.SetColor("_EffectColor", effectColor);
							foreach (var floatParameter in evolvedEffect.mShaderFloatParametersAndValues)
							{
								newModelMat.SetFloat(floatParameter.Key, floatParameter.Value);
							}
							modelRens[i].material = newModelMat;
						}

						// RealLightSetup.Reinit runs after all model materials have been replaced.
						for (int i = 0; i < realLightSetups.Length; i++)
						{
							realLightSetups[i].Reinit();
						}
					}
				}
				var transparencyController = base.gameObject.AddComponent<PlayerWeaponTransparencyController>();
				transparencyController.Init();
			}
			#endregion Get Gun Fx From Effects Descriptor
		}

		/// <summary>
		/// The silencer is placed under the "silencer" dummy at zero local position and rotation;
		/// its local scale is left as instantiated.
		/// </summary>
		private void AssingSilencer(string prefabPath)
		{
			var silencerPrefab = Utils.Load(prefabPath);
			GameObject silencerModel = Utils.Instantiate(silencerPrefab);
			Transform silencerDummy = FindDummyInTransform(Model.transform, SILENCER_DUMMY_NAME);
			silencerModel.transform.parent = silencerDummy;
			silencerModel.transform.localPosition = Vector3.zero;
			silencerModel.transform.localRotation = Quaternion.identity;
		}

		protected override void Update()
		{
			base.Update();
			UpdateCriticalHitTimer();
			UpdateHeat();
		}
		
		/// <summary>
		/// The timer can end slightly below zero, and that still counts as ready.
		/// </summary>
		protected void UpdateCriticalHitTimer()
		{
			if (_criticalHitCooldownTimer > 0f)
			{
				_criticalHitCooldownTimer -= Time.deltaTime;
			}
		}

		/// <summary>
		/// An overheat_time of 0 or less turns heat off. Elapsed time comes from
		/// timeSinceLevelLoad. While shooting and not overheated, heat grows by elapsed seconds;
		/// going past overheat_time clamps it and sets overheated. Otherwise, including while still
		/// shooting after overheating, heat falls at overheat_time / cooling_time per second: with
		/// 4 and 2 that is 2 per second, so a full heat bar clears in 2 s.
		/// </summary>
		protected virtual void UpdateHeat()
		{
			if (overheat_time <= 0)
			{
				return;
			}
			
			var deltaTime = Time.timeSinceLevelLoad - _lastUpdateTime;

			if (!_isOverheated && _isShootingStarted)
			{
				_currentHeatTime += deltaTime;
				if (_currentHeatTime > overheat_time)
				{
					_currentHeatTime = overheat_time;
					_isOverheated = true;
				}
			}
			else
			{
				_currentHeatTime -= deltaTime * (overheat_time / cooling_time);
				if (_currentHeatTime < 0)
				{
					_currentHeatTime = 0;
					_isOverheated = false;
				}
			}
			_lastUpdateTime = Time.timeSinceLevelLoad;
		}

		public virtual void StopFiring()
		{
		}
		
		public virtual void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}

		public void CorrectDispersion(float newDispersion)
		{
			// Adds the change, then clamps between the set's base and max: base 1, max 5, current
			// 4.5 plus 1 gives 5.
			dispersion = Mathf.Clamp(dispersion + newDispersion, Accuracy.dispersion, Accuracy.maxDispersion);
		}
		
		public bool IsOverheated()
		{
			return _isOverheated;
		}

		public virtual void SetShootingState(bool shooting)
		{
			// Handlers are notified first; the stored flag then drives heating in UpdateHeat.
			if (SetShooting != null)
			{
				SetShooting.Invoke(shooting);
			}
			_isShootingStarted = shooting;
		}

		public virtual bool CheckPossibilityForStartShot()
		{
			return _ammoProvider.AnyAmmoLeft() && !IsOverheated();
		}

		protected override Vector3 firingPosition
		{
			get
			{
				// Shots are traced from the main camera; Damage also uses this point for the hit
				// direction.
				return Camera.main.transform.position;
			}
		}

		protected override Vector3 visualPosition
		{
			get
			{
				var camera = Camera.main;
				if (zoomMode)
				{
					// In zoom, the screen point is half the width across, minus half the height,
					// at the near clip plane.
					Vector3 centerOfTube = new Vector3(Screen.width * 0.5f, -Screen.height * 0.5f, camera.nearClipPlane);
					return camera.ScreenToWorldPoint(centerOfTube);
				}
				return base.visualPosition;
			}
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			base.MakeShot(dir, damageMultiplier);
			
			// Unity cannot start a coroutine on an inactive GameObject, so inactive weapons skip
			// the shell-case sound.
			if (_shellCaseEffect != null && gameObject.activeSelf)
			{
				StartCoroutine(PlayShellCaseEffect(dir));
			}
		}

		private IEnumerator PlayShellCaseEffect(Vector3 direction)
		{
			yield return new WaitForSeconds(_shellCaseDelay);
			// Plays at the visual position, offset by a random fraction of Cross(up, direction)
			// and up to 1 unit downward.
			_shellCaseEffect.Play(visualPosition + Vector3.Cross(Vector3.up, direction) * UnityEngine.Random.Range(0f, 1f) + Vector3.down * UnityEngine.Random.Range(0f, 1f));
		}

		/// <summary>
		/// Ignores its argument and rewrites the shared _damage. With 90 damage, 6 pellets and a
		/// delta of 0.1, each pellet does 15 × [0.9, 1.1]. A roll under a crit chance of 10
		/// multiplies that amount and starts the cooldown. The crit roll runs even when range has
		/// set the damage to 0.
		/// </summary>
		protected override DamageDescription ModifyDamage(DamageDescription damageDescription, float distance)
		{
			_damage.critical = false;

			_damage.damage = _damageValue / bulletsPerShot;

			float damageCoefficient = 1f + UnityEngine.Random.Range(-_damageDelta, _damageDelta);

			_damage.damage *= damageCoefficient;

			if (distance > Config.WEAPON_MAX_RANGE)
			{
				//Это должно быть потолок дистанции для ваншотов
				_damage.damage = 0;
			}

			if (_criticalHitCooldownTimer <= 0f)
			{
				float randomValue = UnityEngine.Random.Range(0f, 100f);

				if (randomValue < _criticalHitChance)
				{
					_damage.critical = true;
					_damage.damage *= _criticalHitDamageMultiplier;
					_criticalHitCooldownTimer = _criticalHitCooldown;
				}
			}

			return _damage;
		}

		protected override DamageResult Damage(Hitable hitable, float distance, Vector3 hitPoint)
		{
			// Damage is rerolled for every hit, so each pellet gets its own spread and crit roll.
			_damage = ModifyDamage(_damage, distance);

			DamageDescription.RobotShieldDesc robotShieldData = new DamageDescription.RobotShieldDesc();
			robotShieldData.damage = _robotShieldDamage;
			robotShieldData.bleedThrough = _robotShieldBleedThrough;
			robotShieldData.isCritical = false;
			robotShieldData.distortion = _robotShieldDistortion;

			// The shield crit uses its own percentage roll, separate from the body crit and its
			// cooldown.
			float randomValue = UnityEngine.Random.Range(0f, 100f);

			if (randomValue < _robotShieldCriticalChance)
			{
				robotShieldData.damage = robotShieldData.damage * _robotShieldCriticalDamage;
				robotShieldData.isCritical = true;
			}

			// _globalDamageMultiplier is applied only here, after ModifyDamage.
			ProjectileDamageDescription projectileDamageDescription = new ProjectileDamageDescription(
					_damage.damage * _globalDamageMultiplier,
					_damage.human_multiplier,
					_damage.turrets_multiplier,
					_damage.explosives_multiplier,
					_damage.stun,
					_damage.critical,
					hitPoint - firingPosition,
					hitPoint,
					impactForceFactor,
					robotShieldData
			);

			return hitable.destructible.ReceiveDamage(this, projectileDamageDescription, hitable);
		}

		protected override void OccureShot()
		{
			base.OccureShot();
			// Announces the ammo count after the base shot has been handled.
			GameMessenger.Get<MessageAmmoChanged>().Send(this, ammo, ammoCapacity);
			if (_weaponAnimationPlayer != null)
			{
				// The shot animation runs for one shot interval.
				_weaponAnimationPlayer.Play(WeaponAnimationState.Shoot, shotInterval);
			}
			if (ShotOccured != null)
			{
				ShotOccured.Invoke();
			}
		}
		
		/// <summary>
		/// Zoom accuracy is applied only once the change into the zooming view has finished.
		/// </summary>
		public virtual void OnViewChangeFinished(ViewType viewType)
		{
			if (viewType == ViewType.FirstPersonZooming)
			{
				zoomMode = true;
				ChangeAccuracySet(_accuracyZoom);
			}
		}

		/// <summary>
		/// Hip accuracy returns as soon as a change toward any non-zooming view begins.
		/// </summary>
		public virtual void OnViewChangeStarted(ViewType viewType)
		{
			if (viewType != ViewType.FirstPersonZooming)
			{
				zoomMode = false;
				ChangeAccuracySet(_accuracyHip);
			}
		}

		private void ChangeAccuracySet(AccuracyDataSet accuracy)
		{
			Accuracy = accuracy;
			// Accuracy is always swapped. Dispersion is reset and the message sent only when this
			// weapon is the owner's current weapon.
			if (this.owner != null && ReferenceEquals(this, (this.owner as PlayerUnit).weaponBehaviour.weapon))
			{
				dispersion = Accuracy.dispersion;
				GameMessenger.Get<MessageAccuracyDataSetChanged>().Send(Accuracy);
			}
		}
		
		/// <summary>
		/// Plays the muzzle flash once more at the given point and direction (the bullet camera's
		/// shot), whatever the zoom.
		/// </summary>
		public void ReplayMuzzleEffect(Vector3 position, Vector3 direction)
		{
			if (muzzleEffect != null)
				muzzleEffect.Play(position, direction);
		}

		protected override bool CanPlayMuzzleEffect()
		{
			// Muzzle flashes are hidden while zoomed; ReplayMuzzleEffect does not go through this
			// check.
			return !zoomMode;
		}

		public override bool CheckShotAbility()
		{
			// Same test as CheckPossibilityForStartShot: there is ammo left and the weapon is not
			// overheated.
			return _ammoProvider.AnyAmmoLeft() && !IsOverheated();
		}
	}
}
