using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The loaded mission: its rooms in the order the player goes through them (rooms place
	/// themselves under it as they load) and the pool its units come from. In an endless mission
	/// the rooms come round again, so the one after the last is the first.
	/// </summary>
	public class Level : MonoBehaviour
	{
		private static Level _instance;

		public static Level Instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject("Level").AddComponent<Level>();
				return _instance;
			}
		}

		public List<Room> Rooms { get; private set; }

		public UnitsPool UnitsPool
		{
			get
			{
				if (_unitsPool == null)
					_unitsPool = PrototypeGame.Mission != null && PrototypeGame.Mission.IsEndless ? new EndlessMissionUnitsPool() : new MissionUnitsPool();
				return _unitsPool;
			}
		}

		private UnitsPool _unitsPool;
		private readonly Dictionary<Room, RoomWaveSetRef> _waveSets = new Dictionary<Room, RoomWaveSetRef>();
		private string _lastRoomNodeSet;

		private bool IsEndless
		{
			get { return PrototypeGame.Mission != null && PrototypeGame.Mission.IsEndless; }
		}

		private void Awake()
		{
			Rooms = new List<Room>();
		}

		private void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}

		public Room GetNextRoom(Room room)
		{
			int index = Rooms.IndexOf(room);
			if (index < 0)
				return null;
			if (index + 1 < Rooms.Count)
				return Rooms[index + 1];
			return IsEndless && Rooms.Count > 1 ? Rooms[0] : null;
		}

		public Room GetPrevRoom(Room room)
		{
			int index = Rooms.IndexOf(room);
			if (index < 0)
				return null;
			if (index > 0)
				return Rooms[index - 1];
			return IsEndless && Rooms.Count > 1 ? Rooms[Rooms.Count - 1] : null;
		}

		public bool IsLastRoom(Room room)
		{
			return !IsEndless && Rooms.Count > 0 && Rooms[Rooms.Count - 1] == room;
		}

		/// <summary>
		/// Remembers the wave set a room was set up with, to set it up again when it comes round.
		/// </summary>
		public void SetWaveSet(Room room, RoomWaveSetRef waveSet)
		{
			_waveSets[room] = waveSet;
		}

		/// <summary>
		/// The node set the player last went through, which the next set-up of a room avoids.
		/// </summary>
		public void SetLastRoomNodeSet(Room room)
		{
			_lastRoomNodeSet = room.Nodes != null ? room.Nodes.SetName : null;
		}

		/// <summary>
		/// A room that comes round again gets its nodes anew, on another of the wave sets of the
		/// mission's rooms of that name when there is one.
		/// </summary>
		public void ReinitRoomSets(Room room)
		{
			RoomWaveSetRef waveSet;
			if (!_waveSets.TryGetValue(room, out waveSet))
				return;
			foreach (var candidate in PrototypeGame.Mission.Ref.room_wave_sets)
			{
				if (candidate.Room == waveSet.Room && candidate.NodeSet != _lastRoomNodeSet)
				{
					waveSet = candidate;
					break;
				}
			}
			room.Setup(waveSet);
			room.Init(false);
		}

		public void LinkNextRoomFor(Room room)
		{
			var prevRoom = GetPrevRoom(room);
			if (prevRoom != null)
				room.ConnectTo(prevRoom);
		}

		public void FillNavigationPivotsFor(Room room)
		{
			room.SetNavigationPivot(Navigation.GetPivotForRoom(room.name));
		}

		/// <summary>
		/// Leads the previous room's finish (or the node it already leads to) to this room's start.
		/// </summary>
		public void ConnectRoomPlayerNodesFor(Room room)
		{
			var prevRoom = GetPrevRoom(room);
			if (prevRoom == null)
				return;
			UnitNode prevNode = prevRoom.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
			UnitNode startNode = room.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start));
			if (prevNode == null || startNode == null)
				return;
			if (prevNode.Links.Count > 0)
				prevNode = prevNode.Links[0].LinkedNode;
			UnitNode.ClearAllLinks(prevNode);
			UnitNode.Connect(prevNode, startNode);
			prevNode.Links[0].UseNavMesh = false;
		}
	}
}
