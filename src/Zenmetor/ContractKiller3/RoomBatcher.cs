using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Combines the static meshes of a loaded room, so that the room draws in fewer calls.
	/// </summary>
	public static class RoomBatcher
	{
		public static void Batch(Room room)
		{
			StaticBatchingUtility.Combine(room.gameObject);
		}
	}
}
