using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Knows the room the actor is in. SetRoom places it quietly; a traveler that finishes its
	/// way on a node of another room moves with it, and roomChangedEvent tells of that move.
	/// </summary>
	public class RoomBehaviour : Actor.Actor.Behaviour
	{
		public event Action<Room> roomChangedEvent;

		public Room CurrentRoom { get; private set; }

		ITravelingBehaviour _travelingBehaviour;

		public override void Init(Actor.Actor actor)
		{
			base.Init(actor);
			var traveler = actor as IActorTraveler;
			if (traveler != null)
			{
				_travelingBehaviour = traveler.travelingBehaviour;
				if (_travelingBehaviour != null)
					_travelingBehaviour.travelFinishedEvent += OnTravelFinished;
			}
		}

		public override void Cleanup()
		{
			if (_travelingBehaviour != null)
				_travelingBehaviour.travelFinishedEvent -= OnTravelFinished;
			_travelingBehaviour = null;
			roomChangedEvent = null;
			CurrentRoom = null;
			base.Cleanup();
		}

		public void SetRoom(Room room)
		{
			CurrentRoom = room;
		}

		public bool InSameRoom(RoomBehaviour other)
		{
			return other != null && CurrentRoom == other.CurrentRoom;
		}

		void OnTravelFinished(UnitNode node)
		{
			if (node == null || node.ParentRoom == null)
				return;
			var room = node.ParentRoom.GetComponent<Room>();
			if (room == null || room == CurrentRoom)
				return;
			CurrentRoom = room;
			if (roomChangedEvent != null)
				roomChangedEvent(room);
		}
	}
}
