/*
 * Drives one enemy unit from configuration to combat: it reads guard configs into parallel lists,
 * builds one weapon and one behaviour per config, and lets a boss cycle between them as separate
 * "minds". Activation builds the navigation, vision, targeting and a state machine, then
 * subscribes to game messages that become state machine events. Deactivation tears all of that
 * down so the pooled unit can be set up again. InitByRef must run before Activate, because
 * Activate reads the lists and weapons it fills. Damage, node placement and drone placement are
 * handled through overrides of the Unit base.
 */
namespace Zenmetor.ContractKiller3 {
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.SoundManager;
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine;
using Events = Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.SyncPvP;
using Zenmetor.ContractKiller3.SupportDrone;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

public class BaseAIUnit : Unit, Message.ISubscriber, MessageAllertingShout.ISubscriber, MessageExplosionOccured.ISubscriber, MessageShotOccured.ISubscriber,
                        MessageFinalSequence.ISubscriber, MessageUnitBorn.ISubscriber, MessageUnitSpottedObject.ISubscriber,
						IActorWithName, INodePlacingBehaviour, IActorPlaceable, IAIControllable, ICoroutineRunner {
	public static bool ShowDebugInfo = false; // ShowDebugInfo as FALSE DO NOT DELETE THIS COMMETN

	/// <summary>
	/// Each Awake takes the next value, so units are tagged "A", "B", "C" and so on in creation
	/// order.
	/// </summary>
	private static int _nextDebugID = 0; //Debug data
	private string _myDebugID = "?"; //Debug data
	private static BaseAIUnit _whoDrawnTicketsThisFrame = null; //Debug data
	/// <summary>
	/// Shared by every instance: each unit with more than one config appends its ids here, and
	/// OnDestroy of such a unit clears it.
	/// </summary>
	private static string _debugBossConfigurations = null;
	public static string DebugBossMindsString() { return _debugBossConfigurations; }

    public Transform Mount;
    public VisionCone VisionConeDefault;
    public VisionCone VisionConePlayerMoving;
    public SniperAiming SniperAiming;
	public CutSceneObject cutSceneObject { get; private set; }
    private List<AIWeapon> _weapon;
	private LaserSight _laserSight;
	private List<AIBehaviourRef> _settings;
	private int _schizophrenia_index;
	public string debugID { get { return _myDebugID; } }
	
	public IHumanoidModel model { get; private set; }
	/// <summary>
	/// Valid only after Activate has called SwitchSchizofrenia, since InitByRef leaves the index at
	/// -1.
	/// </summary>
	public AIBehaviourRef settings { get { return _settings[_schizophrenia_index]; } }
	public RoomNodes nodes { get { return roomBehaviour.CurrentRoom.Nodes; } }
	public RoomFrontlineController frontlineController { get { return roomBehaviour.CurrentRoom.FrontlineController; } }
	public ICoroutineRunner runner { get { return this; } }
	public IStateMachineEventTriggerer messaging { get { return _stateMachine; } }
	public INavigation navigation { get; private set; }
	public Func<Vector3> protagonistTargeter { get; private set; }
    public Func<Vector3> protagonistLookAtTargeter { get; private set; }
	public TicketSystem ticketSystem { get { return roomBehaviour.CurrentRoom.TicketSystem; } }
	public AIWeapon weapon { get { return _weapon[_schizophrenia_index]; } }
    public SniperAiming sniperAiming { get { return this.SniperAiming; } }

	public Unit unit { get { return this; } }
    public Destructible destructible { get { return base.destructible; } }
	
	public bool isSchizophreniaAvailable { get { return _settings.Count > 1; } }
	/// <summary>
	/// Cycles through the minds, wrapping at the end: with three configs, index 2 goes back to 0.
	/// _configRefs and _settings get one entry per config, so their counts match.
	/// </summary>
	public bool TrySwitchingSchizophrenia() {
		if (isSchizophreniaAvailable) {
			var newIndex = (_schizophrenia_index + 1) % _configRefs.Count;
			SwitchSchizofrenia(newIndex);
			return true;
		}
		return false;
	}
	
	private IStateMachine _stateMachine;
	private AIVision _visionDefault = null;
	private AIVision _visionPlayerMoving = null;
	private AITargeter _targeter;
	private ISoundEffect _hitSound;
	private RemoteSyncPvPPlayer _remotePlayer;
	
	private List<GuardRef> _configRefs;
	private List<GuardTemplateRef> _templateRefs;
	
	private DestructionBehaviour _destructionBehaviour;
	private ShadowingBehaviour _shadowingBehaviour;
	private string _nameLid;
	private SupportDrone.SupportDrone _drone = null;
	private int _initialLevel;
	
	public override void InitByRef(DefensiveUnitRef unitRef, bool elite) {
        // A null prefab means each weapon uses its configured prefab.
        InitByRef(unitRef, elite, null);
    }

	public void InitByRef(DefensiveUnitRef unitRef, bool elite, string overrideWeaponPrefab) {
        base.InitByRef(unitRef, elite);

		// boss-specific init
		_configRefs = new List<GuardRef>();
		_templateRefs = new List<GuardTemplateRef>();

		_configRefs.Add(unitRef as GuardRef);
		_templateRefs.Add(GetConfigTemplateRef() as GuardTemplateRef);

        var guardInitialData = PrototypeGame.Mission.GetGuardInitialData(_configRefs[0], _templateRefs[0], elite );
		
		_initialLevel = guardInitialData.Level;
		ActiveAbilityRef = _templateRefs[0].ability_ref;
		_hitSound = SoundManager.Instance.GetEffect(Env.play.reference.GetString("hit_enemy_sound_id"));
		
		if (_templateRefs[0].type.Equals("Boss")) {
			var bossMinds = PrototypeGame.Mission.Ref.boss_minds;
			// Starts at 1 because slot 0 is already the unit's own config; names that resolve to
			// no GuardRef are skipped, so the lists can be shorter than boss_minds.
			for (var i = 1; i < bossMinds.Count; i++) {
				var configRef = unitRef.reference.Find<GuardRef>(bossMinds[i]);
				if (configRef != null) {
					_configRefs.Add(configRef);
					var templateRef = PrototypeGame.Mission.GetTemplateRef(configRef, elite) as GuardTemplateRef;
					
					_templateRefs.Add(templateRef);
				}
			}
		}
        if (_templateRefs[0].type.Equals("BossPVP"))
        {
            // BOSS PVP
            string[] bossPvPMinds;
            if ( (PrototypeGame.Mission != null) && (PrototypeGame.Mission.pvpBossData != null))
            {
                // bosses sync
                bossPvPMinds = PrototypeGame.Mission.pvpBossData.boss_minds;
            } 
            else 
            {
                // error, default
                bossPvPMinds = new string[]{ "boss_pvp_sniper_1", "boss_pvp_assault_1" };
            }
            Debug.LogWarning("PVP BOSS: " + bossPvPMinds.Length + " minds");
            foreach (var mind in bossPvPMinds)
            {
                Debug.LogWarning("bossMind: " + mind);    
            }

            // As with ordinary bosses, the first name is skipped, because the unit's own config
            // fills slot 0.
            for (var i = 1; i < bossPvPMinds.Length; i++)
            {
                var configRef = unitRef.reference.Find<GuardRef>(bossPvPMinds[i]);
                if (configRef != null) {
                    _configRefs.Add(configRef);
                    var templateRef = PrototypeGame.Mission.GetTemplateRef(configRef, elite) as GuardTemplateRef;
					
                    _templateRefs.Add(templateRef);
                }
            }
        }
		
		if (_configRefs.Count > 1) {
			foreach (var configRef in _configRefs) {
				_debugBossConfigurations += (string)configRef.id + "; ";
			}
		}
		
		// Weapons are rebuilt only when the count of minds changed; otherwise the existing
		// instances are reconfigured in place, which avoids destroying and recreating them when a
		// pooled unit is set up again.
		if (_weapon == null || _weapon.Count != _configRefs.Count) {
			if (_weapon != null) {
				foreach (var weapon in _weapon) {
					DestroyImmediate(weapon.gameObject);
				}
			}
			_weapon = new List<AIWeapon>();
			foreach (var configRef in _configRefs) {
				var templateIndex = _configRefs.IndexOf(configRef);
				// Falls back to template 0 when there are fewer templates than configs.
				var templateRef = _templateRefs[_templateRefs.Count > templateIndex ? templateIndex : 0];
				AIWeapon aiWeapon = ( overrideWeaponPrefab == null ) ? 
                    WeaponConfigurator.CreateAIWeaponInstance(configRef, templateRef, guardInitialData) :
                    WeaponConfigurator.CreateAIWeaponInstance(configRef, templateRef, guardInitialData, overrideWeaponPrefab);
				_weapon.Add(aiWeapon);
				aiWeapon.MountTo(Mount);
				aiWeapon.owner = this;
				// Every weapon starts hidden; SwitchSchizofrenia shows only the current mind's
				// weapon.
				aiWeapon.gameObject.SetActive(false);
			}
		} else {
			for (var i = 0; i < _weapon.Count; ++i) {
				var aiWeapon = _weapon[i];
				var weaponProperties = WeaponConfigurator.CreateAIWeaponProperties(aiWeapon, guardInitialData, _templateRefs[i]);
				aiWeapon.Init(weaponProperties);
			}
		}
		
		if (guardInitialData.RobotShieldCapacity > 0 && guardInitialData.WithShield) {
			unit.destructible.InitRobotShield(guardInitialData.RobotShieldCapacity, guardInitialData.RobotShieldRecoveryDelaySec, guardInitialData.RobotShieldRecoveryBaseN);
		}
		// hp for unit
		unit.destructible.totalHP = guardInitialData.Health;
		// Reset is needed after changing totalHP so the current HP takes the new total.
		unit.destructible.Reset();

		//psy modification
		_settings = new List<AIBehaviourRef>();
		foreach (var configRef in _configRefs) {
			GuardTemplateRef templateRef = _templateRefs[_configRefs.IndexOf(configRef)];
			// One behaviour variant is picked at random for each mind, so two units with the same
			// template can behave differently.
			var settingsName = templateRef.behaviour[UnityEngine.Random.Range(0, templateRef.behaviour.Count)];
			if (templateRef.type.Equals("BossPVP"))
			{
				Debug.LogWarning("selected " + settingsName + " from " + templateRef.behaviour.Count + " variants");
            }
            _settings.Add(configRef.reference.Get<AIBehaviourRef>(settingsName));
		}
		// Marks that no mind is active yet; SwitchSchizofrenia then skips hiding a previous weapon
		// on the first switch.
		_schizophrenia_index = -1;

		if (_configRefs[0].template_ref.type.Equals("BossPVP"))
		{
			// Runs after the health set above, so for PvP bosses the health from the mission's PvP
			// data replaces the template health.
			CorrectPvPBossSettingsByPlayerStats();
			AddBossSupportDroneByPlayerStats();
		}

		Color normalColor = Color.red;
		Color movingColor = Color.blue;
		// Both cone colours are drawn half transparent.
		normalColor.a = movingColor.a = 0.5f;

		if (VisionConeDefault != null)
			VisionConeDefault.SetVisibleParameters(_templateRefs[0].vision_cone_length,
                                                   _templateRefs[0].vision_cone_base_width,
                                                   _templateRefs[0].vision_cone_angle,
                                                   normalColor);
		if (VisionConePlayerMoving)
			VisionConePlayerMoving.SetVisibleParameters(_templateRefs[0].vision_cone_player_moving_length,
                                                        _templateRefs[0].vision_cone_player_moving_base_width,
                                                        _templateRefs[0].vision_cone_player_moving_angle,
                                                        movingColor);
		// Clearing the head hitable takes away the separate head hit target for units marked
		// headshot immune.
		if (_templateRefs[0].headshot_immune) (unit.destructible as AIDestructible).HeadHitable = null;
		UpdateSurfaceType(_templateRefs[0]);
	}
	
	/// <summary>
	/// Applies the template's surface type to every Hitable child, inactive ones included; an empty
	/// name does nothing, and a name that does not parse as a SurfaceType is ignored by the empty
	/// catch, leaving the children as they were.
	/// </summary>
	private void UpdateSurfaceType(DefensiveUnitTemplateRef template) {		
		if (string.IsNullOrEmpty(template.surface_type)) return;

		try {
			// parse suface type
			var surface = (Hitable.SurfaceType)Enum.Parse(typeof(Hitable.SurfaceType), template.surface_type);
			
			// apply surface type for all 'Hitable' children
			var hitables = GetComponentsInChildren<Hitable>(true);
			foreach (var hitable in hitables) {
				hitable.OverrideSurfaceType(surface);
			}
		} 
		catch {}
	}
	
	public override void ModifyWeaponsDamage(float multiplier) {
		foreach (var weapon in _weapon) {
			weapon.SetupGlobalDamageMultiplier(multiplier);
		}
    }

    public override void ModifyWeaponsEffects(string newEffectPath) {
        for (int i = 0; i < _weapon.Count; i++) {
            _weapon[i].OverrideEffect(newEffectPath);
        }
    }

    /// <summary>
    /// Expects at least one path. Weapons beyond the list's end reuse its last entry: with three
    /// weapons and two paths, weapon 2 gets path 1.
    /// </summary>
    public override void ModifyWeaponsEffects(List<string> newEffectsPathes) {
        for (int i = 0; i < _weapon.Count; i++) {
            _weapon[i].OverrideEffect(i >= newEffectsPathes.Count ? newEffectsPathes[newEffectsPathes.Count - 1] : newEffectsPathes[i]);
        }
    }

    public override void UpdateAbility() {
		base.UpdateAbility();
		// Replaces the ability that InitByRef set from template 0 with the one the mission finds
		// for this unit.
		ActiveAbilityRef = PrototypeGame.Mission.FindAbilityForUnit(GetConfigRef(), GetConfigTemplateRef());
	}

	public override void InitMetadata(UnitMetaData meta) {
		base.InitMetadata(meta);
		// With no metadata, the stats from InitByRef stay as they are.
		if (_meta == null) {
			return;
		}
		foreach (var weapon in _weapon) {
			weapon.ModifyWeaponDamage(weapon.CurrentDamage * meta.DamageFactor);
		}
		// Scales the current total: 200 HP with a HealthFactor of 1.5 becomes 300, and Reset then
		// refills HP to it.
		destructible.totalHP = destructible.totalHP * meta.HealthFactor;
		destructible.Reset();
	}

	public override int Level {
		// Metadata level wins only when positive; otherwise the level from the guard's initial
		// data is used.
		get { return (_meta == null || _meta.Level <= 0) ? _initialLevel : _meta.Level; }
	}
	
    protected override void Awake() {
        // Adds 65 to the counter to get the letter, so counter 0 gives "A"; the letter is also
        // appended to the GameObject name.
        _myDebugID = string.Format("{0}", (char)(65 + _nextDebugID++)); //Debug data
        name = name + "_" + _myDebugID;

		_destructionBehaviour = new AIUnitDestructionBehaviour();
		_shadowingBehaviour = new ShadowingBehaviour();
		_shadowingBehaviour.Init(this);
	   
        _stateMachine = null;
        
		// Subscribed once here rather than in Activate, so hits are also noticed while inactive;
		// OnUnitGotHit checks the state machine before use.
		destructible.receiveDamageEvent += OnUnitGotHit;
		cutSceneObject = this.GetComponent<CutSceneObject>();
		if (cutSceneObject != null) {
			cutSceneObject.Init(
				null,
				target => {
					if (target.HasValue) {
						weapon.MakeShotToTarget(target.Value, 0f);
					} else {
						weapon.MakeStraightShot(0f);
					}
				},
				() => {
					Deactivate();
					GameplayController.GameplayAbilityController.RemoveAbility(this);
					Zenmetor.ContractKiller3.Level.Instance.UnitsPool.ReturnUnit(this);
				}
			);
		}
		
		base.Awake();
		// Preloading waits one frame so the other script that initialises during Awake has
		// finished first.
		Env.coroutineStarter.StartCoroutine(PreloadCoroutine());
		
    }

    bool _preloaded;
	private System.Collections.IEnumerator PreloadCoroutine() {
		// wait for initialization, executed from another script at Awake
		yield return null;
		Preload();
	}
	
	/// <summary>
	/// Called from both the coroutine and Start, whichever runs first; the flag makes the second
	/// call do nothing.
	/// </summary>
	private void Preload() {
		if (_preloaded) return;
        _destructionBehaviour.Preload(this);
		
		_preloaded = true;
	}

	private void Start() {
		Preload();
        // Start preloads first so Init never runs on a behaviour that was not preloaded.
        _destructionBehaviour.Init(this);
	}

	/// <summary>
	/// Hides and finishes reloading the old mind's weapon, then shows and mounts the new one,
	/// points it at the protagonist, and re-initialises the model's grip for the new behaviour.
	/// </summary>
	private void SwitchSchizofrenia(int newIndex) {
		if (_schizophrenia_index >= 0) {
			_weapon[_schizophrenia_index].gameObject.SetActive(false);
			_weapon[_schizophrenia_index].FinishReloading();
		}
		_schizophrenia_index = newIndex;
		_weapon[_schizophrenia_index].gameObject.SetActive(true);
		_weapon[_schizophrenia_index].MountTo(Mount);
        _weapon[_schizophrenia_index].TargetDestructible = GameplayController.PlayerController.Protagonist.destructible;
		_weapon[_schizophrenia_index].FinishReloading();

		var assaultRifle = (settings.behaviour_type == AIBehaviourType.humanoid &&
							settings.weapon_grip == AIHumanoidWeaponGrip.AssaultRifle);
		if (model != null) {
			model.ReInit(settings.weapon_grip, assaultRifle);
		}
	}
	
	public override void Activate() {
        // A live state machine means the unit is already active, so a repeated call does nothing.
        if (_stateMachine != null) {
            return;
        }
		
		GameMessenger.Get<UnitSpawnedMessage>().Send(_templateRefs[0].type.Equals("BossPVP") ? UnitSpawnedMessage.Type.Boss : 
			UnitSpawnedMessage.Type.Enemy, this);
		
		base.Activate();
		
        destructible.ReInit();
		
		GameMessenger.Get<MessageShotOccured>().Subscribe(this);
		GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
		GameMessenger.Get<MessageExplosionOccured>().Subscribe(this);
		GameMessenger.Get<MessageAllertingShout>().Subscribe(this);
		GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
		GameMessenger.Get<MessageUnitSpottedObject>().Subscribe(this);
		navigation = new Zenmetor.Actor.Navigation(roomBehaviour.CurrentRoom.RoomToNav, roomBehaviour.CurrentRoom.NavToRoom);
		// The unit snaps to its current node, so it must be placed on a node before activation.
		transform.position = CurrentNode.transform.position;
		transform.forward = CurrentNode.transform.forward;
		
	    var modelMB = GetComponent<HumanoidModelMB>();
		
        model = (modelMB != null) ? modelMB.HumanoidModel : null;
		// Must run before the scale line and the targeter lambdas, which read settings and
		// therefore need a valid mind index.
		SwitchSchizofrenia(0);
		// Each activation gets a random uniform scale between the behaviour's min and max.
		transform.localScale = UnityEngine.Random.Range(settings.model_scale_min, settings.model_scale_max) * Vector3.one;

        _targeter = new AITargeter();
		_targeter.Update(GameplayController.PlayerController.AimpointTargeter(), model == null ? Vector3.zero : model.position);
		// Snipers aim straight at the player's aim point; other behaviours go through the
		// AITargeter, which Update refreshes each frame from the model position.
		protagonistTargeter = () => {
			if (settings.behaviour_type == AIBehaviourType.sniper) {
				return GameplayController.PlayerController.AimpointTargeter();
			} else if (_targeter != null) {
				return _targeter.targeterFunc();
			} else {
				return Vector3.zero;
			}
		};
		// While the player moves, the unit looks where it aims; while the player stands still, it
		// looks at the node the protagonist occupies.
		protagonistLookAtTargeter = () => {
			if (GameplayController.PlayerController.IsPlayerMoving()) {
				return protagonistTargeter();
			} else {
				var previousNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
				if (previousNode != null) {
					return previousNode.transform.position;
				} else {
					return Vector3.zero;
				}
			}
		};

		if (VisionConeDefault != null) {
			_visionDefault = new AIVision(VisionConeDefault, roomBehaviour.CurrentRoom.UnitController, this);
		}
		
		if (VisionConePlayerMoving) {
			_visionPlayerMoving = new AIVision(VisionConePlayerMoving, roomBehaviour.CurrentRoom.UnitController, this);
		}
				
		// In sync PvP a RemoteSyncPvPPlayer component is added if not already there and a syncing
		// state machine is used; otherwise the local AI state machine runs.
		if (PrototypeGame.Mission.IsSyncPVP)
		{
			_remotePlayer = NGUITools.AddMissingComponent<RemoteSyncPvPPlayer>(gameObject);
			_stateMachine = new SyncingUnitStateMachine(this);
		}
		else
		{
			_stateMachine = new AIUnitStateMachine(this);
		}


        _stateMachine.Start();
		_shadowingBehaviour.OnUnitActivate();
		
		if (_drone != null)
        {
            _drone.Activate();
            // The boss drone is registered with the room's units so it takes part alongside them.
            roomBehaviour.CurrentRoom.UnitController.Units.Add(_drone);
        }
		
		AssignName();

	}
	
	public Vector3 lastPlayerCoverPosition
	{
		get
		{
			// Assumes the protagonist currently stands on a PlayerNode; the cast throws otherwise.
			PlayerNode node = (PlayerNode) GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
			// Offsets the node by three quarters of its camera forward and horizontal shifts: with
			// a forward shift of 2 and a horizontal shift of 1, the point is 1.5 forward and 0.75
			// right of the node.
			return node.transform.position + (node.transform.forward*node.CameraForwardShift*0.75f) + (node.transform.right*node.CameraHorizontalShift*0.75f);
		}
	}
	
	public void OnUnitSpottedObject(UnityEngine.Object unit, GameObject obj) {
		// The message goes to every subscribed unit, so each one ignores sightings made by others.
		if (unit != this) return;
		
		if (obj.GetComponent<PlayerUnit>() != null) { // on player spotted
			_stateMachine.TriggerEvent(BaseEvent<Events.SpottedEnemy>.Instance);
		} else if (obj.GetComponent<CorpseActor>() != null) {
			_stateMachine.TriggerEvent(BaseEvent<Events.SpottedCorpse>.Instance);
		}
	}
	
	/// <summary>
	/// Puts every weapon back on the mount, hidden; the active one is shown again on the next
	/// SwitchSchizofrenia.
	/// </summary>
	public void RemountWeapons() {
		foreach (var weapon in _weapon) {
			weapon.MountTo(Mount);
			weapon.owner = this;
			weapon.gameObject.SetActive(false);
		}
	}

	public override void Deactivate() {
        // A null state machine means the unit is already inactive, which makes repeated calls do
        // nothing.
        if (_stateMachine == null) {
            return;
        }
        
		// Restores the template's ability, undoing any change made by UpdateAbility.
		ActiveAbilityRef = _templateRefs[0].ability_ref;

        _stateMachine.Stop();
        // Frees the occupied flag of the node the unit stood on.
        PlaceOnNode(null);
		
		_stateMachine = null;
        navigation = null;

		_visionDefault = null;
		_visionPlayerMoving = null;
        _targeter = null;
		model = null;
        // Drops all message subscriptions that Activate set up.
        GameMessenger.UnsubscribeFromAll(this);
		
		if (_drone != null)
        {
            _drone.Deactivate();
            _drone = null;
        }
	
		base.Deactivate();
	}

	protected override void OnDestroy() {
		if (_stateMachine != null) {
			Deactivate();
		}

		// Only a unit that had several minds wrote into the shared debug string, so only such a
		// unit clears it.
		if (_configRefs != null && _configRefs.Count > 1) {
			_debugBossConfigurations = null;
		}
		_destructionBehaviour.Cleanup();

		base.OnDestroy();
	}
	
	protected override void Update() {
		base.Update();

		// Only one vision cone is checked per frame, chosen by whether the player is moving.
		if (GameplayController.PlayerController.IsPlayerMoving()) {
			if (_visionPlayerMoving != null) {
				_visionPlayerMoving.UpdateVision();
			}
		} else {
			if (_visionDefault != null) {
				_visionDefault.UpdateVision();
			}
		}
		if (_targeter != null && model != null) {
			_targeter.Update(GameplayController.PlayerController.AimpointTargeter(), model.position);
		}
	}

	protected override void UnitRecievedDamage(Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable) {
        // Damage without a description is ignored.
        if (damage == null) {
            return;
        }
		
		base.UnitRecievedDamage(destructible, weapon, damage, hitable);

		var tookDamage = new Events.TookDamage();
		// Portion of HP left: 30 HP out of 120 gives 0.25.
		tookDamage.hpPortionLeft = destructible.hp / destructible.maxHP;
		_stateMachine.TriggerEvent(tookDamage);
		
		if (hitable != null) {
			_hitSound.Play(hitable.transform.position);
		} else {
			_hitSound.Play(destructible.transform.position);
		}
	}

	public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable) {
		base.Destruct(weapon, damage, hitable);
		
		// The hit sound plays on death only when the base Destruct left the unit ready to die.
		if (_isReadyToDie) {
			if (hitable != null) {
				_hitSound.Play(hitable.transform.position);
			} else {
				_hitSound.Play(destructible.transform.position);
			}
		}
		
		// The death is counted under the primary template's enemy class.
		GameplayController.CurrentMissionStats.OnDied(_templateRefs[0].enemyClass);
	}
	
	private void OnUnitGotHit(Destructible ent, IWeapon weapon, DamageDescription damageDescr, Hitable hitable) {
        if (damageDescr == null) {
            return;
        }
        
        if ( model !=null )
        {
            model.Hit();
        }
        
		if (_stateMachine != null) {
			_stateMachine.TriggerEvent(BaseEvent<Events.DamageReceived>.Instance);
		}
	}

    public UnitNode CurrentNode { get; private set; }
    public UnitNode TargetNode { get { return CurrentNode; } }

    public void PlaceOnNode( UnitNode node ) 
    {
		// Releases the old node before taking the new one, so a unit holds at most one occupied
		// node; passing null just frees the current one.
		if (CurrentNode != null && CurrentNode is IOccupiedNode) {
			((IOccupiedNode) CurrentNode).IsOccupied = false;
		}
		CurrentNode = node;
        if (CurrentNode != null && CurrentNode is IOccupiedNode) {
			((IOccupiedNode) CurrentNode).IsOccupied = true;
		}
		// Raised on every call, even when the node is null.
		RiseNodeChangeStartedEvent();
    }

    public INodePlacingBehaviour placingBehaviour { get { return this; } }

    public override Vector3 GetDroneTargetPosition() 
    {
        // Without a target node, the drone is sent to the world origin.
        Vector3 result = Vector3.zero;
        if (TargetNode != null)
        {
            Vector3 nodePos = TargetNode.transform.position;
            // Keeps the drone at the same height and offset from the node as the mount point has
            // from the unit.
            Vector3 mountPointOffset = SupportDroneMountPoint.position - transform.position;
            Vector3 sidesOffset = Vector3.zero;
            EnemyFiringNode firingNode = TargetNode as EnemyFiringNode;
            if (firingNode != null)
            {
                // Bit 4 of the node's cover types moves the drone one unit to the node's left and
                // bit 2 moves it one unit right; when both are set the two moves cancel out.
                if ((firingNode.CoverTypes & 4) != 0)
                {
                    sidesOffset = sidesOffset - firingNode.transform.right;
                }
                if ((firingNode.CoverTypes & 2) != 0)
                {
                    sidesOffset = sidesOffset + firingNode.transform.right;
                }
            }
            result = nodePos + mountPointOffset + sidesOffset;
        }
        return result;
    }

    public override Quaternion GetDroneTargetRotation() 
    {
        Quaternion result = Quaternion.identity;
        if (TargetNode != null)
        {
            result = TargetNode.transform.rotation;
        }
        return result;
    }

	public void OnShotOccured(Weapon weapon) {
		// Shots heard outside active gameplay are ignored.
		if (_stateMachine != null && GameplayController.isGameplayActive) {
			_stateMachine.TriggerEvent(BaseEvent<Events.HeardLoudSound>.Instance);
		}
	}

	public void OnFinalSequence(MessageFinalSequence.Type messageType)
    {
        // While the objective has no result yet, the final sequence message is ignored.
        if (GameplayController.ObjectiveController.Objective.Result == ObjectiveResult.None)
        {
            return;
        }

        if (messageType == MessageFinalSequence.Type.Started && _stateMachine != null)
        {
            _stateMachine.TriggerEvent(BaseEvent<Events.FinalSequenceStared>.Instance);
        }
	}

	public void OnAlertingShout() {
		if (_stateMachine != null) {
			_stateMachine.TriggerEvent(BaseEvent<Events.HeardLoudSound>.Instance);
		}
	}

	public void OnExplosionOccured() {
		if (_stateMachine != null && GameplayController.isGameplayActive) {
			_stateMachine.TriggerEvent(BaseEvent<Events.HeardLoudSound>.Instance);
		}
	}

	/// <summary>
	/// Born messages are broadcast, so only the one naming this unit is handled, and its war state
	/// request is passed on with the event.
	/// </summary>
	public void OnUnitBorn(Unit unit, bool isWarState) {
		if (_stateMachine != null && unit == this) {
			var justBorn = new Events.JustBorn();
			justBorn.warStateRequested = isWarState;
			_stateMachine.TriggerEvent(justBorn);
		}
	}
	
	private void AssignName() {
		// Bosses are named after the invasion key, the PvP opponent's name or the mission's boss
		// name key; other units use the mission's name for their config id, or else their enemy
		// class name.
		if (IsBoss) {
			if (PrototypeGame.Mission.IsInvasionMission) {
				_nameLid = "LID_BOSS";
			} else if (PrototypeGame.Mission.IsPVPDuel) {
				_nameLid = Env.staticData.OpponentName;
			} else {
				_nameLid = PrototypeGame.Mission.Ref.lid_boss_name;
			}
		} else {
			var lidName = PrototypeGame.Mission.GetLidName((string)GetConfigRef().id);
			if (lidName != null) {
				_nameLid = lidName;
			} else {
				var classNamesList = Env.play.reference.GetAll<EnemyClassNameRef>();
				// Scans the whole list, so if several entries match the class the last one wins;
				// with no match the name stays null.
				foreach (var className in classNamesList) {
					if (className.enemy_class == GetConfigRef().template_ref.enemyClass) {
						_nameLid = className.lid;
					}
				}
			}
		}
	}
	
	#region IActorWithName implementation
	public string NameLid { get { return _nameLid; } }
	#endregion
	
	private void CorrectPvPBossSettingsByPlayerStats()
	{
		if (PrototypeGame.Mission.pvpBossData != null)
		{
			var data = _configRefs[0].reference.Get<AIBossPVPRef>("boss_pvp");
			var health = PrototypeGame.Mission.pvpBossData.health;
		
			// PvP boss health is the player-based health times the multiplier from the "boss_pvp"
			// config, for example 1000 times 1.5 gives 1500.
			unit.destructible.totalHP = health * data.health_multiplier;
			unit.destructible.Reset();
		}
	}
	
	private void AddBossSupportDroneByPlayerStats()
	{
		var pvpData = PrototypeGame.Mission.pvpBossData;
		if (pvpData != null && pvpData.drone_data != null)
		{
			var id = pvpData.drone_data.Id;
			// A drone is created only when the drone data has a non-empty id; it is activated
			// later in Activate.
			if (id != null && id.Length > 0)
			{
				// drone for boss
				_drone = SupportDrone.SupportDrone.Create(SupportDrone.SupportDrone.Type.ENEMY_DRONE, this, pvpData.drone_data, pvpData.drone_weapons_data);
				GameMessenger.Get<UnitSpawnedMessage>().Send(UnitSpawnedMessage.Type.BossDrone, _drone);
			}
		}
	}

    // ICoroutineRunner - workaround for private method
    Coroutine ICoroutineRunner.StartCoroutine(System.Collections.IEnumerator coroutine) {
        // Sends the call through to MonoBehaviour so code holding only the ICoroutineRunner
        // interface can start coroutines on this unit.
        return base.StartCoroutine(coroutine);
    }

    void ICoroutineRunner.StopAllCoroutines() {
        base.StopAllCoroutines();
    }
}
}
