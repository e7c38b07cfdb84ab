using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The root of a room's scene. Loaded rooms join the level; the loader sets each one up with
	/// its wave set (the node set, the weapons), links it after the previous one and gives it its
	/// doors. The room keeps its nodes, units, frontline counts and AI tickets, and tells when it is
	/// activated and when its exit door has opened.
	/// </summary>
	public class Room : MonoBehaviour, Message.ISubscriber, MessageDoorOpened.ISubscriber
	{
		/// <summary>
		/// A unique room is not used again, so it stays as it is when the player has left it.
		/// </summary>
		public bool IsUnique;

		/// <summary>
		/// Where the next room is joined to this one, and where this one joins the previous.
		/// </summary>
		public Transform PivotIn;
		public Transform PivotOut;

		public TicketSettings TicketSettings = new TicketSettings();

		public RoomNodes Nodes { get; private set; }
		public RoomUnitController UnitController { get; private set; }
		public RoomFrontlineController FrontlineController { get; private set; }
		public TicketSystem TicketSystem { get; private set; }

		public bool ExitDoorOpened { get; private set; }

		public bool IsSniper { get { return _roomRef != null && _roomRef.sniper; } }

		/// <summary>
		/// From the room's space to the navigation mesh's space (through the room's navigation
		/// pivot), and back.
		/// </summary>
		public Matrix4x4 RoomToNav { get; private set; }
		public Matrix4x4 NavToRoom { get; private set; }

		public global::SS.Action_Spawn[] allSpawnActions
		{
			get { return GetComponentsInChildren<global::SS.Action_Spawn>(true); }
		}

		private RoomWaveSetRef _waveSet;
		private RoomRef _roomRef;
		private bool _usePivotIn;
		private readonly List<AutomatedDoor> _doors = new List<AutomatedDoor>();

		public static void LoadAdditive(string roomName)
		{
			Application.LoadLevelAdditive(roomName);
		}

		private void Awake()
		{
			RoomToNav = Matrix4x4.identity;
			NavToRoom = Matrix4x4.identity;
			Level.Instance.Rooms.Add(this);
			transform.parent = Level.Instance.transform;
			GameMessenger.Get<MessageDoorOpened>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessageDoorOpened>().Unsubscribe(this);
		}

		public void Setup(RoomWaveSetRef waveSet)
		{
			_waveSet = waveSet;
			Level.Instance.SetWaveSet(this, waveSet);
			_roomRef = Env.play.reference.Get<RoomRef>(waveSet.Room);
			Nodes = new RoomNodes(gameObject, waveSet.NodeSet);
		}

		public void Init(bool usePivotIn)
		{
			_usePivotIn = usePivotIn;
			if (Nodes == null)
				Nodes = new RoomNodes(gameObject, null);
			UnitController = new RoomUnitController(this);
			FrontlineController = new RoomFrontlineController(UnitController);
			TicketSystem = new TicketSystem(TicketSettings);
		}

		/// <summary>
		/// Moves this room so that its entry pivot lies on the previous room's exit pivot.
		/// </summary>
		public void ConnectTo(Room prevRoom)
		{
			if (!_usePivotIn || PivotIn == null || prevRoom.PivotOut == null)
				return;
			Quaternion turn = prevRoom.PivotOut.rotation * Quaternion.Inverse(PivotIn.rotation);
			transform.rotation = turn * transform.rotation;
			transform.position += prevRoom.PivotOut.position - PivotIn.position;
		}

		public void SpawnDoors()
		{
			if (_roomRef == null || string.IsNullOrEmpty(_roomRef.door_prefab_path) || Nodes == null)
				return;
			var exit = Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
			if (exit == null)
				return;
			var prefab = Resources.Load(_roomRef.door_prefab_path) as GameObject;
			if (prefab == null)
				return;
			var door = (Object.Instantiate(prefab, exit.transform.position, exit.transform.rotation) as GameObject).GetComponent<AutomatedDoor>();
			if (door == null)
				return;
			door.transform.parent = transform;
			door.SetParentRoom(this);
			_doors.Add(door);
		}

		public void ResetDoors()
		{
			ExitDoorOpened = false;
			foreach (var door in _doors)
				door.ResetDoor();
		}

		public void SetNavigationPivot(NavigationPivot pivot)
		{
			if (pivot == null)
				return;
			RoomToNav = pivot.transform.worldToLocalMatrix;
			NavToRoom = pivot.transform.localToWorldMatrix;
		}

		public WeaponType[] GetAvailableWeapons()
		{
			return _waveSet.GetAvailableWeapons();
		}

		/// <summary>
		/// A unique room the player has left for good: it leaves the level and is destroyed.
		/// </summary>
		public void Destroy()
		{
			Level.Instance.Rooms.Remove(this);
			Object.Destroy(gameObject);
		}

		/// <summary>
		/// The player has come in: the room is shown and its scripts start.
		/// </summary>
		public void Activate()
		{
			gameObject.SetActive(true);
			GameMessenger.Get<MessageRoomActivated>().Send(this);
		}

		public void OnDoorOpened(Room room)
		{
			if (room == this)
				ExitDoorOpened = true;
		}
	}
}
