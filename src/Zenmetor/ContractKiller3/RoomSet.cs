/*
 * Asset listing room IDs, loaded from a Resources path; the two constants hold paths that can be
 * passed to Load.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class RoomSet : ScriptableObject
	{
		public const string SET_01_FILENAME = "Prototype/RoomSets/room_set_01";
		public const string SET_02_FILENAME = "Prototype/RoomSets/room_set_02";
		public List<string> RoomIDs;
		public static RoomSet Load(string filename)
		{
			return (RoomSet)Resources.Load(filename);
		}
	}
}
