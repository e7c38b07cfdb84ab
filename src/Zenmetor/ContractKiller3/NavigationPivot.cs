/*
 * Marker component that tags a scene position with a room name; Create builds a named object at
 * the given position carrying that tag, which Navigation later gathers.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class NavigationPivot : MonoBehaviour
	{
		/// <summary>
		/// Compared with Equals in Navigation.GetPivotForRoom, so case and spelling must match
		/// exactly.
		/// </summary>
		public string RoomName;

		public static void Create( string pivotName, string roomName, Vector3 _pos )
		{
			GameObject go = new GameObject( pivotName );
			go.transform.position = _pos;

			NavigationPivot pivot = go.AddComponent< NavigationPivot >();
			pivot.RoomName = roomName;
		}
	}
}
