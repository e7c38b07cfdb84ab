/*
 * Drives the player character. A coroutine builds the sounds, camera, unit, weapon controllers,
 * armor and state machine over several frames, then sets Loaded, which gates Update. Messenger
 * messages about doors, nodes, checkpoints and breath holding activate, hide or destroy rooms and,
 * in endless missions, relink rooms and shift the world around the player. Node travel runs from
 * MoveToNode to TravelingToNodeFinished, which turns the node's angle limits into cached
 * dot-product thresholds that Rotate uses to clamp the look direction. Every frame, and after each
 * arrival, it finds the nearest reachable linked node on each side and sends a message only for
 * sides that changed.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Destructible;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Zenmetor.ContractKiller3
{

/// <summary>
/// Position and rotation pair that GetLocation returns for spawn placement.
/// </summary>
public struct Location
{
	public Vector3 position;
	public Quaternion rotation;

	/// <summary>
	/// A default Quaternion is all zeros, which is not a valid rotation, so zero sets identity
	/// explicitly.
	/// </summary>
	public static readonly Location zero = new Location { rotation = Quaternion.identity };
}

/// <summary>
/// Most members dereference Protagonist or WeaponController, which are only set partway through
/// LoadingCoroutine.
/// </summary>
public class PlayerController : MonoBehaviour, ICameraDataProvider, MessageCheckPointTriggered.ISubscriber, Message.ISubscriber, MessageDoorClosed.ISubscriber, MessageHoldBreath.ISubscriber, MessagePlayerArriveToNode.ISubscriber, MessagePlayerStartOpeningDoor.ISubscriber, IGroupLocationProvider
{
	/// <summary>
	/// Counts finish door nodes reached. It drives room recycling in OnPlayerArriveToNode and the
	/// periodic world shift in OnPlayerStartOpeningDoor.
	/// </summary>
	private int _visitedRoomsCount = 0;
	/// <summary>
	/// Nearest node per side from the last send, indexed by the side value cast to int. It is null
	/// until the first NotifyAboutAvailableDirections call, which then sends all three sides.
	/// </summary>
	private PlayerNode[] _sides;
	/// <summary>
	/// Scratch buffer reused on every call to avoid allocating. It has three slots because GetSide
	/// yields one of three side values used as indices.
	/// </summary>
	private PlayerNode[] _newSides = new PlayerNode[3];
	private PlayerStateMachine _playerStateMachine;

	/// <summary>
	/// Set from the current node's MaxAngles in TravelingToNodeFinished. The vertical limits are
	/// sines of the up and down angles, and the horizontal limits are cosines of the left and right
	/// angles. Both are compared against dot products in the Correct*LookDirection methods.
	/// </summary>
	private float MaxCameraYTopDotProduct;
	private float MaxCameraYBotDotProduct;
	private float MaxCameraXZRightDotProduct;
	private float MaxCameraXZLeftDotProduct;
	/// <summary>
	/// Raw node limits in degrees: x is left, y is right, z is up and w is down.
	/// </summary>
	private Vector4 _maxCameraAngles;
	/// <summary>
	/// Exposed through Look. Update copies the protagonist's look direction into it, and
	/// TravelingToNodeFinished turns the protagonist to it on arrival.
	/// </summary>
	private Vector3 _cameraLookDirection;
	private bool _playerMoved = false;

	/// <summary>
	/// Parsed from reference strings when loading and only read back through the TimeToSpecialIdle
	/// properties.
	/// </summary>
	private float _timeToSpecialIdleMin;
	private float _timeToSpecialIdleMax;

	private Armor _currentArmor;
	private PlayerSounds _sounds;
	private StepSound _stepSounds;

	private MessageAvailableDirectionsChanged _messageAvailableDirectionsChanged;
	/// <summary>
	/// Set by the hold-breath message. While true, Rotate scales input by 0.25, so a drag of 4
	/// turns as far as a drag of 1 otherwise.
	/// </summary>
	private bool _holdBreath = false;

	public void OnPlayerArriveToNode(PlayerNode targetNode)
	{
		// Only arriving at a node that is both a door node and a finish node counts as visiting a
		// room.
		if (targetNode.IsDoorNode && targetNode.Type == PlayerNode.NodeType.Finish)
		{
			_visitedRoomsCount++;
			Room room = targetNode.ParentRoom.GetComponent<Room>();

			Room nextRoom = Level.Instance.GetNextRoom(room);

			// In endless missions, once the count exceeds Rooms.Count - 1 (for example beyond 3
			// with four rooms), every later finish rebuilds the next room's sets, link, doors,
			// pivots and node connections so that an existing room can be entered again.
			if (_visitedRoomsCount > Level.Instance.Rooms.Count - 1 && PrototypeGame.Mission.IsEndless) {
				Level.Instance.ReinitRoomSets(nextRoom);
				Level.Instance.LinkNextRoomFor(nextRoom);
				nextRoom.ResetDoors();
				Level.Instance.FillNavigationPivotsFor(nextRoom);
				Level.Instance.ConnectRoomPlayerNodesFor(nextRoom);
			}
		}
	}

	public void OnPlayerStartOpeningDoor(PlayerNode node)
	{
		// Stays true until PlayerChangedRoom clears it.
		isPlayerRunToStartNode = true;
		if (node.Type == PlayerNode.NodeType.Finish)
		{
			Room room = node.ParentRoom.GetComponent<Room>();

			Room nextRoom = Level.Instance.GetNextRoom(room);
			// This fires when the count is above 1 and a multiple of Rooms.Count, for example at
			// 4, 8 and 12 with four rooms. Every room, the protagonist and the drone move by the
			// same vector, minus the next room's local position, so their relative layout is kept.
			// Pivots are refilled because the rooms moved.
			if (nextRoom != null && _visitedRoomsCount > 1 && _visitedRoomsCount % Level.Instance.Rooms.Count == 0) {
				Vector3 shiftVector = Vector3.down * nextRoom.transform.localPosition.y;
				shiftVector += Vector3.left * nextRoom.transform.localPosition.x;
				shiftVector += Vector3.back * nextRoom.transform.localPosition.z;
				for (int i = 0; i < Level.Instance.Rooms.Count; i++) {
					Room rm = Level.Instance.Rooms[i];
					if (rm != null) {
						rm.transform.position += shiftVector;
						Level.Instance.FillNavigationPivotsFor(rm);
					}
				}
				Protagonist.transform.position += shiftVector;
				if (ProtagonistSupportDrone != null) {
					ProtagonistSupportDrone.transform.position += shiftVector;
				}
			}
		
			// Outside endless missions, the finished room's ShadowLight object is destroyed
			// immediately rather than at the end of the frame.
			ShadowLight shadowLight = node.ParentRoom.GetComponentInChildren<ShadowLight>();
			if (shadowLight != null && !PrototypeGame.Mission.IsEndless) {
				DestroyImmediate(shadowLight.gameObject);
			}
			

			if (nextRoom != null)
			{
				nextRoom.Activate();
			}

			Analytics.Calculator.PlayerFinishRoom();
		}
	}

	public void OnDoorClosed(Room room)
	{
		// The room before the one whose door closed is deactivated if it is not unique, so its
		// GameObject remains. If it is unique, it is destroyed.
		Room prevRoom = Level.Instance.GetPrevRoom(room);
		if (prevRoom != null)
		{
			if (!prevRoom.IsUnique)
			{
				prevRoom.gameObject.SetActive(false);
			}
			else
			{
				prevRoom.Destroy();
			}
		}
	}

	public void OnCheckPointTriggered()
	{
		// Brings the room behaviour in line with the room that owns the traveling target node.
		// When they differ, it sets that room and calls PlayerChangedRoom directly.
		Room oldRoom = null;
		if (Protagonist.travelingBehaviour.TargetNode != null)
		{
			oldRoom = Protagonist.travelingBehaviour.TargetNode.ParentRoom.GetComponent<Room>();
		}
		if (oldRoom != null && Protagonist.roomBehaviour.CurrentRoom != oldRoom)
		{
			Protagonist.roomBehaviour.SetRoom(oldRoom);

			PlayerChangedRoom(oldRoom);
		}
	}

	public void OnPlayerStartedMovingToCheckPoint()
	{
	}

	public void OnPlayerFinishedMovingToCheckPoint()
	{
	}

	/// <summary>
	/// Reached through roomChangedEvent and from OnCheckPointTriggered. In endless missions the new
	/// room is also recorded as the last node set before the change is broadcast.
	/// </summary>
	public void PlayerChangedRoom(Room newRoom)
	{
		isPlayerRunToStartNode = false;
		newRoom.Activate();

		if (PrototypeGame.Mission.IsEndless) {
			Level.Instance.SetLastRoomNodeSet(newRoom);
		}

		GameMessenger.Get<MessagePlayerChangedRoom>().Send(newRoom);
	}

	private void PlayerDied(DestructibleActor player, IWeapon weapon, DamageDescription damage, Hitable hitable)
	{
		// Hooked to destructedEvent and only forwards a Died message.
		GameMessenger.Get<MessagePlayer>().Send(MessagePlayer.Type.Died);
	}

	private void PlayerRecievedDamage(Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
	{
		// Damage events without a description send nothing. Otherwise health is broadcast, and the
		// weapon's position is sent as the hit origin when it has a transform.
		if (damage == null)
		{
			return;
		}

		GameMessenger.Get<MessageUnitHealthChanged>().Send(Protagonist);
		if (weapon != null && weapon.transform != null)
		{
			GameMessenger.Get<MessagePlayerHitByProjectile>().Send(weapon.transform.position);
		}
	}

	void Awake()
	{
		Loaded = false;
		// Cached once so that NotifyAboutAvailableDirections, which runs every frame, does not
		// look the message up each time.
		_messageAvailableDirectionsChanged = GameMessenger.Get<MessageAvailableDirectionsChanged>();

		// Loaded stays false until the coroutine ends, so Update does nothing until then.
		isPlayerRunToStartNode = false;
	}

	void Start()
	{
		StartCoroutine(LoadingCoroutine());
	}

	private IEnumerator LoadingCoroutine()
	{
		// Initialization is spread over several frames by yielding between stages. Protagonist
		// must exist before anything that uses it. The state machine is created only just before
		// Loaded, so during loading the player never counts as moving.
		yield return YieldWaiters.WaitForEndOfFrame;

		_sounds = new PlayerSounds();
		_sounds.Init();

		yield return YieldWaiters.WaitForEndOfFrame;

		LoadPlayerCameraController();

		Protagonist = PlayerLoader.LoadPlayer();
		InitPlayer(Protagonist);
		// The animator is frozen at speed zero and popped again after the start node's side and
		// standing flags are set.
		Protagonist.animationBehaviour.PushAnimatorSpeed(0.0f);
		_stepSounds = new StepSound();
		_stepSounds.Init(_sounds, Protagonist);

		yield return YieldWaiters.WaitForEndOfFrame;

		ConsumableWeaponController = PlayerUsableWeaponController.Create(gameObject, Protagonist);
		PlayerNodeMarks.Create(gameObject);
		
		yield return YieldWaiters.WaitForEndOfFrame;

		WeaponController = gameObject.AddComponent<PlayerWeaponController>();
		WeaponController.Init(Protagonist);

		Protagonist.roomBehaviour.roomChangedEvent += PlayerChangedRoom;
		Protagonist.destructedEvent += PlayerDied;
		Protagonist.destructible.receiveDamageEvent += PlayerRecievedDamage;

		InitArmor(Protagonist);

		GameMessenger.Get<MessageUnitHealthChanged>().Send(Protagonist);
		GameMessenger.Get<UnitSpawnedMessage>().Send(UnitSpawnedMessage.Type.Player, Protagonist);

		Protagonist.Activate();
		
		yield return YieldWaiters.WaitForEndOfFrame;

		SubscribeToEvents();

		Vector3 protagonistStartAngle = Protagonist.transform.rotation.eulerAngles;
		// Feeds the spawn yaw into Rotate as horizontal input before PlaceOnNode, so if no node is
		// current yet, Rotate returns before clamping.
		Rotate(new Vector2(protagonistStartAngle.y, 0.0f));

		yield return YieldWaiters.WaitForEndOfFrame;

		UnitNode startNode = GetStartNode();
		// side is true unless the start node's overpass type is Left.
		Protagonist.animationBehaviour.animator.SetBool("side", !((startNode as PlayerNode).NodeOverpassType == PlayerNode.OverpassType.Left));
		Protagonist.animationBehaviour.animator.SetBool("isStanding", (startNode as PlayerNode).IsStandingNode);
		Protagonist.animationBehaviour.PopAnimatorSpeed();
		Protagonist.travelingBehaviour.PlaceOnNode(startNode);
		_cameraLookDirection = startNode.transform.forward;
		Protagonist.travelingBehaviour.travelFinishedEvent += TravelingToNodeFinished;
		// Calls the arrival handler once by hand, so the start node gets its camera limits, cover
		// state and direction messages just as after normal travel.
		TravelingToNodeFinished(Protagonist.travelingBehaviour.CurrentNode);

		// Parsed with the invariant culture so the decimal separator does not depend on the device
		// locale.
		_timeToSpecialIdleMin = float.Parse(PlayerRef.GetString(Env.play.reference, "player_idle_special_time_min"), System.Globalization.CultureInfo.InvariantCulture);
		_timeToSpecialIdleMax = float.Parse(PlayerRef.GetString(Env.play.reference, "player_idle_special_time_max"), System.Globalization.CultureInfo.InvariantCulture);
		yield return YieldWaiters.WaitForEndOfFrame;

		CreateAndInitStateMachine();

		Loaded = true;
		_cameraLookDirection = Protagonist.lookingBehaviour.lookDirection;
		// Removes the scene object named Curtain now that loading is done.
		DestroyObject(GameObject.Find("Curtain"));

		HideInCover(true);
		SpawnSupportDroneIfNeeded();

		// In sync PvP, a hit carcass is attached under the protagonist on its layer, turned -90
		// degrees about Y. The body is then made kinematic, with its XZ position fixed at the
		// start node.
		if (PrototypeGame.Mission.IsSyncPVP) {
			GameObject hitCarcass = Utils.LoadAndInstantiate("Units/Prefabs/HitCarcassSyncPvP");
			NGUITools.SetLayer(hitCarcass, Protagonist.gameObject.layer);
			hitCarcass.transform.parent = Protagonist.transform;
			hitCarcass.transform.localPosition = Vector3.zero;
			hitCarcass.transform.localEulerAngles = new Vector3(0, -90, 0);
			hitCarcass.transform.localScale = Vector3.one;

			Protagonist.rootMotion.SetYModeAnimation();
			Protagonist.rigidbody.isKinematic = true;
			Protagonist.rootMotion.SetXZModeFixedPoint(startNode.transform.position);
		}
		yield return YieldWaiters.WaitForEndOfFrame;

		// Sent last, after the drone and the PvP setup exist.
		GameMessenger.Get<PlayerLoadedMessage>().Send();
	}

	void OnDestroy()
	{
		// Releases the sounds and then every messenger subscription. The travel handler is
		// detached only while the protagonist and its traveling behaviour still exist.
		_sounds.Release();
		_sounds = null;

		UnsubscribeFromEvents();
		WeaponController.Cleanup();
		
		if (Protagonist != null)
		{
			if (Protagonist.travelingBehaviour != null) {
				Protagonist.travelingBehaviour.travelFinishedEvent -= TravelingToNodeFinished;
			}
		}
	}

	private void LoadPlayerCameraController()
	{
		// The prefab name comes from reference data, and the first-person camera is found by child
		// name under the instantiated view controller.
		string prefabName = PlayerRef.GetString(Env.play.reference, "player_view_controller");
		var playerViewController = Utils.LoadAndInstantiate(prefabName).GetComponent<PlayerViewController>();
		PlayerCameraController = playerViewController.GetComponentInChildren<PlayerCameraController>();
		FirstPersonCamera = Utils.FindChildTransform(playerViewController.transform, "FirstPersonCamera").GetComponent<Camera>();
	}

	void Update()
	{
		// Before loading ends, Protagonist may be missing, so nothing runs.
		if (!Loaded) 
		{
			return;
		}

		if(IsPlayerMoving())
		{
			_cameraLookDirection = Protagonist.lookingBehaviour.lookDirection;
		}
		else
		{
			_cameraLookDirection = Protagonist.lookingBehaviour.lookDirection;
		}

		// Checked every frame, not only on arrival, because the moving state and enemy counts can
		// change without travel.
		NotifyAboutAvailableDirections(Protagonist.travelingBehaviour.CurrentNode);
	}

	// Player weapon control interface
	public bool CanReload()
	{
		return WeaponController.CanReload();
	}

	public bool CanThrow(CountableItemType type)
	{
		// True only when the rules report at least one item of that type.
		return Env.play.rules.GetAmount(type) > 0;
	}

	public void Reload(Action onReloadFinished)
	{
		WeaponController.StartReloading(onReloadFinished);
	}

	public void AbortReload()
	{
		WeaponController.AbortReloading();
	}

	public void SwitchWeaponInFirstPersonView()
	{
		// The first-person switch has no completion callback.
		WeaponController.SwitchWeapon(null);
		PlaySound(PlayerSounds.Sound.Swap);
	}

	public void SwitchWeaponInThirdPersonView(Action onWeaponChangeFinished)
	{
		WeaponController.SwitchWeapon(onWeaponChangeFinished);
		PlaySound(PlayerSounds.Sound.Swap);
	}

	public void InstantSwitchWeaponInThirdPersonView()
	{
		WeaponController.InstantSwitchWeapon();
	}

	/// <summary>
	/// Visible puts the model on the Ally layer, reattaches the weapon for third person and stops
	/// the first-person camera from clearing. Hidden uses the Invisible layer and clears only
	/// depth.
	/// </summary>
	public void SetPlayerModelVisibility(bool visible)
	{
		int layer;
		if (visible)
		{
			layer = LayerMask.NameToLayer("Ally");
			(Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
			FirstPersonCamera.clearFlags = CameraClearFlags.Nothing;
		}
		else
		{
			layer = LayerMask.NameToLayer("Invisible");
			FirstPersonCamera.clearFlags = CameraClearFlags.Depth;
		}
		Utils.SetObjectLayer(Protagonist.gameObject, layer);
	}

	// ICameraDataProvider implementation 
	public Vector3 Position
	{
		get
		{
			return Protagonist.transform.position;
		}
	}
	public Vector3 Scale 
	{
		get 
		{
			return Protagonist.transform.localScale;
		}
	}
	public Vector3 Look
	{
		get
		{
			return _cameraLookDirection;
		}
	}

	public int GetRandomLocationIndex(string groupTag) {
		// Returns the spawn node's sibling index, which GetLocation uses to find the same node
		// again, so a location can travel as one integer.
		UnitNode node = FindRandomSyncPvPSpawnNode(groupTag);
		return node.transform.GetSiblingIndex();
	}

	public Location GetLocation(string groupTag, int index) {
		// Searches only the first room's spawn nodes for the tag. If no node has the index, Find
		// returns null and reading its transform throws.
		List<UnitNode> nodes = Level.Instance.Rooms[0].Nodes.GetAll(new SyncPvpSpawnSpecification(groupTag));
		UnitNode node = nodes.Find(item => item.transform.GetSiblingIndex() == index);
		return new Location {
			position = node.transform.position,
			rotation = node.transform.rotation
		};
	}

	PlayerNode GetAnyNextNode()
	{
		// Takes the first link's target and gives null if that node is not a PlayerNode.
		return Protagonist.travelingBehaviour.CurrentNode.Links[0].LinkedNode as PlayerNode;
	}

	UnitNode GetStartNode()
	{
		// Sync PvP starts on a random tagged spawn node.
		if (PrototypeGame.Mission.IsSyncPVP) {
			return FindRandomSyncPvPSpawnNode(PrototypeGame.Mission.syncPvpGroupId);
		}

		// Otherwise the first room's Start node serves only as an anchor, and the player is placed
		// on its first linked node.
		UnitNode startNode = Level.Instance.Rooms[0].Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start));
		return startNode.Links[0].LinkedNode;
	}

	private UnitNode FindRandomSyncPvPSpawnNode(string groupTag) {
		List<UnitNode> nodes = Level.Instance.Rooms[0].Nodes.GetAll(new SyncPvpSpawnSpecification(groupTag));
		// Range with int bounds excludes the maximum, so any index from 0 to Count - 1 can come
		// up. An empty list throws on indexing.
		return nodes[UnityEngine.Random.Range(0, nodes.Count)];
	}

	private void InitPlayer(PlayerUnit player)
	{
		if (PrototypeGame.Mission.IsSyncPVP) {
			// Sync PvP reads its HP from reference data with a default of 100 and skips the run
			// damage multipliers.
			player.destructible.totalHP = RefUtils.GetFloatOrDefault(Env.play.reference, "spvp_initial_hp", 100f);
			player.destructible.Reset();
		} else {
			player.destructible.totalHP = Env.play.GetEquippedBaseDescriptor().player_health;
			player.destructible.Reset();
			(player.destructible as PlayerDestructible).damage_multiplier_on_side_run = float.Parse(PlayerRef.GetString(Env.play.reference, "damage_multiplier_on_side_run"), System.Globalization.CultureInfo.InvariantCulture);
			(player.destructible as PlayerDestructible).damage_multiplier_on_forward_run = float.Parse(PlayerRef.GetString(Env.play.reference, "damage_multiplier_on_forward_run"), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	void InitArmor(PlayerUnit player)
	{
		// Cleared first so that, without equipped armor, CurrentArmorSufferedDamage reports zero.
		_currentArmor = null;
		ArmorData armorData = Env.play.rules.gameState.Inventory.GetEquippedArmor();
		if (armorData != null) {
			ArmoredDestructible armoredDestructible = player.destructible as ArmoredDestructible;
			// Only Id and SufferedDamage are copied into a new ArmorData, so the Armor works on
			// its own object, not the inventory entry.
			ArmorData data = new ArmorData();
			data.Id = armorData.Id;
			data.SufferedDamage = armorData.SufferedDamage;
			_currentArmor = new Armor(data);
			armoredDestructible.ApplyArmor(_currentArmor);
		}
	}

	private void SpawnSupportDroneIfNeeded()
	{
		// No drone is spawned for stealth-sneak objectives or when the equipped drone id is null
		// or empty.
		if (PrototypeGame.Mission.Ref.objective != ObjectiveType.StealthSneak) {
			string sdId = Env.play.rules.gameState.Inventory.GetSupportDrone().Id;
			if (sdId != null && sdId.Length > 0) {
				ProtagonistSupportDrone = SupportDrone.SupportDrone.Create(SupportDrone.SupportDrone.Type.PLAYER_DRONE, Protagonist, new SupportDroneData64(Env.play.rules.gameState.Inventory.GetSupportDrone()), Env.play.rules.GetEquippedSupportDroneWeaponsData());
				GameMessenger.Get<UnitSpawnedMessage>().Send(UnitSpawnedMessage.Type.PlayerDrone, ProtagonistSupportDrone);
				ProtagonistSupportDrone.Activate();
			}
		}
	}

	private void CreateAndInitStateMachine()
	{
		_playerStateMachine = gameObject.AddComponent<PlayerStateMachine>();
	}

	public void HideInCover(bool hide)
	{
		if (hide)
		{
			Protagonist.coveringBehaviour.HideInCover();
		}
		else
		{
			Protagonist.coveringBehaviour.UnhideInCover();
		}
	}

	public void PlaySound(PlayerSounds.Sound sound)
	{
		// Does nothing while _sounds is null, that is, before loading creates it or after
		// OnDestroy.
		if (_sounds != null)
		{
			_sounds.Play(sound);
		}
	}

	public void StopSound(PlayerSounds.Sound sound)
	{
		if (_sounds != null)
		{
			_sounds.Stop(sound);
		}
	}

	private void SubscribeToEvents()
	{
		GameMessenger.Get<MessageDoorClosed>().Subscribe(this);
		GameMessenger.Get<MessagePlayerArriveToNode>().Subscribe(this);
		GameMessenger.Get<MessageCheckPointTriggered>().Subscribe(this);
		GameMessenger.Get<MessagePlayerStartOpeningDoor>().Subscribe(this);
		GameMessenger.Get<MessageHoldBreath>().Subscribe(this);
	}

	private void UnsubscribeFromEvents()
	{
		// Drops every messenger subscription of this object at once.
		GameMessenger.UnsubscribeFromAll(this);
	}

	public bool PlayerCanChangeNode(UnitNode targetNode)
	{
		PlayerNode currentNode = Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
		Room currentRoom = currentNode.ParentRoom.GetComponent<Room>();

		// From a finish node, no move is allowed until the room's exit door is open.
		if (currentNode.Type == PlayerNode.NodeType.Finish)
		{
			if (!currentRoom.ExitDoorOpened)
			{
				return false;
			}
		}

		// Stealth-sneak objectives allow any move once past the door check.
		if (GameplayController.ObjectiveController.Objective as ObjectiveStealthSneak !=null) {
			return true;
		}
		bool canChangeFrontline = GameplayController.ObjectiveController.Objective.CanChangeFrontline;
		
		// Checks each frontline from the current one up to, but not including, the target. Going
		// from 1 to 3 checks 1 and 2, and any enemy on them blocks the move. Moves backward skip
		// the loop and depend only on the objective's flag.
		for (int i = currentNode.Frontline; i < targetNode.Frontline; i++)
		{
			int enemiesCount = currentRoom.FrontlineController.EnemiesCountOnFrontline(i);
			if (enemiesCount > 0)
			{
				canChangeFrontline = false;
			}
		}

		if(targetNode.Frontline == currentNode.Frontline || (canChangeFrontline && targetNode.Frontline != currentNode.Frontline))
		{
			return true;
		}

		return false;
	}

	public void MoveToNode(PlayerNode targetNode)
	{
		// Arrival comes back through travelFinishedEvent to TravelingToNodeFinished.
		PlaySound(PlayerSounds.Sound.StandUp);
		
		Protagonist.travelingBehaviour.MoveToNode(targetNode, 1.0f);

		GameMessenger.Get<MessagePlayerNodeChangeStarted>().Send(targetNode);
	}

	void TravelingToNodeFinished(UnitNode targetNode)
	{
		// Keeps the camera heading from before travel.
		Protagonist.lookingBehaviour.lookOrientation = Quaternion.LookRotation(_cameraLookDirection);

		if ((targetNode as PlayerNode).Type != PlayerNode.NodeType.Finish)
		{
			// when not moving to finish node - player is always in cover
			HideInCover(true);
		}

		NotifyAboutAvailableDirections(targetNode);

		GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(((targetNode as PlayerNode)));

		PlayerNode node = (targetNode as PlayerNode);

		// For example, z = 30 gives an up threshold of sin 30° = 0.5, and x = 60 gives a left
		// threshold of cos 60° = 0.5.
		_maxCameraAngles = node.MaxAngles;
		MaxCameraYTopDotProduct = Mathf.Sin(node.MaxAngles.z * Mathf.Deg2Rad);
		MaxCameraYBotDotProduct = -Mathf.Sin(node.MaxAngles.w * Mathf.Deg2Rad);
		MaxCameraXZLeftDotProduct = Mathf.Cos(node.MaxAngles.x * Mathf.Deg2Rad);
		MaxCameraXZRightDotProduct = Mathf.Cos(node.MaxAngles.y * Mathf.Deg2Rad);
	}

	private void NotifyAboutAvailableDirections(UnitNode node)
	{
		_newSides[0] = null;
		_newSides[1] = null;
		_newSides[2] = null;
		foreach (UnitNodeLink link in node.Links)
		{
			// While the player is moving, no direction is available, so every side is sent as
			// null.
			bool directionAvailable = !IsPlayerMoving();
			if (directionAvailable && !PlayerCanChangeNode(link.LinkedNode))
			{
				directionAvailable = false;
			}
			if (directionAvailable)
			{
				PlayerNodeLink.SideType side = GetSide(node, link.LinkedNode);
				// The closest node per side wins by squared distance, and on a tie the earlier
				// link is kept.
				if (_newSides[(int)side] == null || SqrMagnitude(node, link.LinkedNode) < SqrMagnitude(node, _newSides[(int)side]))
				{
					_newSides[(int)side] = link.LinkedNode as PlayerNode;
				}
			}
		}

		bool firstCall = _sides == null;
		if (firstCall)
		{
			_sides = new PlayerNode[3];
		}
		for (int i = 0; i < _newSides.Length; ++i)
		{
			// Sends only the sides whose node changed, or all three on the first call.
			if (firstCall || _sides[i] != _newSides[i])
			{
				_messageAvailableDirectionsChanged.Send((PlayerNodeLink.SideType)i, _newSides[i]);
			}
			_sides[i] = _newSides[i];
		}
	}

	private PlayerNodeLink.SideType GetSide(UnitNode node, UnitNode linkedNode)
	{
		// Any link to a higher frontline counts as Forward, whatever its position.
		if (linkedNode.Frontline > node.Frontline)
		{
			return PlayerNodeLink.SideType.Forward;
		}

		// Otherwise the sign of the offset along the node's right axis picks the side, and exactly
		// zero counts as Left.
		return Vector3.Dot(node.transform.right, linkedNode.transform.position - node.transform.position) > 0 ? PlayerNodeLink.SideType.Right : PlayerNodeLink.SideType.Left;
	}

	private float SqrMagnitude(UnitNode node, UnitNode other)
	{
		// Squared distance is enough for comparing, so no square root is needed.
		return (node.transform.position - other.transform.position).sqrMagnitude;
	}

	// transform methods
	public void Rotate(Vector2 delta)
	{
		// delta.x yaws around world up, and delta.y pitches around the horizontal axis across the
		// current look. Both are scaled by drag sensitivity and by the breath factor.
		Vector3 localHorizontalAxis = Vector3.Cross(Protagonist.lookingBehaviour.lookDirectionPivot, Vector3.up);
		float breathMult = _holdBreath ? 0.25f : 1.0f;
		float deltaY = delta.y * Config.DragSensitivity.y * breathMult;
		float deltaX = delta.x * Config.DragSensitivity.x * breathMult;

		Protagonist.lookingBehaviour.lookOrientationPivot = Quaternion.AngleAxis(deltaX, Vector3.up) * Quaternion.AngleAxis(deltaY, localHorizontalAxis) * Protagonist.lookingBehaviour.lookOrientationPivot;

		// With no current node there are no limits to apply.
		if (Protagonist.travelingBehaviour.CurrentNode == null)
		{
			return;
		}

		Vector3 lookDirection = Protagonist.lookingBehaviour.lookDirectionPivot;

		// Pitch is clamped first, and then yaw, on the pitch-corrected vector.
		lookDirection = CorrectYLookDirection(lookDirection);
		lookDirection = CorrectXZLookDirection(lookDirection);

		Protagonist.lookingBehaviour.lookOrientationPivot = Quaternion.LookRotation(lookDirection);
	}

	/// <summary>
	/// Corrects the Y factor of the lookDirection according to the currently allowed angles.
	/// </summary>
	/// <param name="lookDirection"></param>
	/// <returns></returns>
	private Vector3 CorrectYLookDirection(Vector3 lookDirection)
	{
		Vector3 localHorizontalAxis = Vector3.Cross(lookDirection, Vector3.up);
		Vector3 flatDirection = lookDirection;
		flatDirection.y = 0;

		// Looking straight up or down leaves no horizontal heading to rotate, so the input is
		// returned unchanged.
		if (localHorizontalAxis == Vector3.zero || flatDirection == Vector3.zero)
		{
			return lookDirection;
		}

		// With z = 30 the threshold is 0.5, so a look 50° up (dot about 0.77) is replaced by the
		// flat heading rotated by the limit angle. The bottom limit uses w negated.
		if (Vector3.Dot(lookDirection, Vector3.up) > MaxCameraYTopDotProduct)
		{
			Vector3 rotatedFlatDirection = Quaternion.AngleAxis(_maxCameraAngles.z, localHorizontalAxis) * flatDirection;
			return rotatedFlatDirection.normalized;
		}

		if (Vector3.Dot(lookDirection, Vector3.up) < MaxCameraYBotDotProduct)
		{
			return (Quaternion.AngleAxis(-_maxCameraAngles.w, localHorizontalAxis) * flatDirection).normalized;
		}

		return lookDirection;
	}

	/// <summary>
	/// Corrects the XZ factors of the lookDirection according to the currently allowed angles.
	/// </summary>
	/// <param name="lookDirection"></param>
	/// <returns></returns>
	private Vector3 CorrectXZLookDirection(Vector3 lookDirection)
	{
		Vector3 flatDirection = lookDirection;
		flatDirection.y = 0;

		Transform nodeTransform = Protagonist.travelingBehaviour.CurrentNode.transform;
		float maxDotProduct;
		// The side is chosen by whether the flat heading leans toward the node's right or its
		// left.
		bool right = Vector3.Dot(flatDirection, nodeTransform.right) > Vector3.Dot(flatDirection, -nodeTransform.right);
		if (right)
		{
			maxDotProduct = MaxCameraXZRightDotProduct;
		}
		else
		{
			maxDotProduct = MaxCameraXZLeftDotProduct;
		}

		// If the heading's cosine to the node's forward falls below that side's threshold, the
		// heading is replaced by forward rotated by that side's limit angle.
		if (Vector3.Dot(flatDirection.normalized, nodeTransform.forward) < maxDotProduct)
		{
			Quaternion rotation = Quaternion.identity;
			if (right)
			{
				rotation = Quaternion.AngleAxis(_maxCameraAngles.y, Vector3.up);
			}
			else
			{
				rotation = Quaternion.AngleAxis(-_maxCameraAngles.x, Vector3.up);
			}

			// The horizontal length is rebuilt from y to keep the vector near unit length. The
			// extra 0.00001 keeps the root's argument positive if y*y rounds slightly above 1,
			// which would give NaN.
			Vector3 corrected = rotation * nodeTransform.forward * Mathf.Sqrt(1.00001f - lookDirection.y * lookDirection.y);
			corrected.y = lookDirection.y;
			return corrected;
		}

		return lookDirection;
	}

	public bool IsPlayerMoving()
	{
		return PlayerStateIs<PlayerStateProperty.IMoving>();
	}

	public bool IsPlayerAbleToSwitchWeapon()
	{
		return PlayerStateIs<PlayerStateProperty.IAbleToSwitchWeapon>();
	}

	public bool IsPlayerInScope()
	{
		return PlayerStateIs<PlayerStateInScope>();
	}

	public bool IsPlayerInFirstPersonView()
	{
		return PlayerStateIs<PlayerStateFirstPerson>();
	}

	public Vector3 AimpointTargeter()
	{
		// if in FPV, return a position infront of the eyes for bullets to fly towards.
		if (PlayerStateIs<PlayerStateFirstPerson>() || PlayerStateIs<PlayerStateInScope>() || PlayerStateIs<PlayerStateTransition>())
		{
			// Half a unit below the camera in these states, otherwise the unit's aim point.
			return PlayerCameraController.transform.position - 0.5f * Vector3.up;
		}
		return Protagonist.aimPoint;
	}

	public bool Loaded { get; private set; }
	public PlayerWeaponController WeaponController { get; private set; }
	public PlayerUsableWeaponController ConsumableWeaponController { get; private set; }
	public PlayerUnit Protagonist { get; private set; }
	public SupportDrone.SupportDrone ProtagonistSupportDrone { get; private set; }
	public PlayerCameraController PlayerCameraController { get; private set; }
	public Camera FirstPersonCamera { get; private set; }
	/// <summary>
	/// Reads from the armor copy made in InitArmor, so it is zero when no armor is equipped.
	/// </summary>
	public float CurrentArmorSufferedDamage { get { return _currentArmor == null ? 0.0f : _currentArmor.GetSufferedDamage(); } }
	public float TimeToSpecialIdleMin { get { return _timeToSpecialIdleMin; } }
	public float TimeToSpecialIdleMax { get { return _timeToSpecialIdleMax; } }

	public bool isPlayerRunToStartNode { get; private set; }

	public bool PlayerInTransitionState()
	{
		return PlayerStateIs<PlayerStateTransition>();
	}


	private bool PlayerStateIs<T>() where T : class
	{
		// The is test matches interfaces too, so IMoving is true for any state that implements it.
		// Before the state machine exists, every check is false.
		if (_playerStateMachine != null && _playerStateMachine.State is T)
		{
			return true;
		}
		return false;
	}

	public void OnHoldBreath(bool pressed)
	{
		_holdBreath = pressed;
	}

	/// <summary>
	/// The Conditional attribute removes calls outside the editor. It draws Look in red and its
	/// level projection in blue, both from half a unit above Position.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	private void DrawDebugData()
	{
		Vector3 startPoint = Position + 0.5f * Vector3.up;
		Vector3 endPoint = startPoint + Look;
		UnityEngine.Debug.DrawLine(startPoint, endPoint, Color.red, 0.0f);

		UnityEngine.Debug.DrawLine(startPoint, endPoint - new Vector3(0.0f, endPoint.y - startPoint.y, 0.0f), Color.blue, 0.0f);
	}
}

}
