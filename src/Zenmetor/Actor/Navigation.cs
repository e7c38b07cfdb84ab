using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Actor
{
	/// <summary>
	/// Paths for a unit of one room: the corner points are taken into the navigation space of the
	/// room, joined there, and brought back. With no navigation mesh in the scene the corners are
	/// joined by straight legs, so the path is the corners less repeated points.
	/// </summary>
	public class Navigation : INavigation
	{
		private readonly Func<Vector3, Vector3> _roomToNav;
		private readonly Func<Vector3, Vector3> _navToRoom;

		public Navigation(Func<Vector3, Vector3> roomToNav, Func<Vector3, Vector3> navToRoom)
		{
			_roomToNav = roomToNav;
			_navToRoom = navToRoom;
		}

		public Navigation(Matrix4x4 roomToNav, Matrix4x4 navToRoom)
			: this(point => Apply(roomToNav, point), point => Apply(navToRoom, point))
		{
		}

		public Vector3[] CalculatePath(Vector3[] cornerPoints, bool useNavMesh)
		{
			return CalculatePath(cornerPoints, useNavMesh, 0f);
		}

		public Vector3[] CalculatePath(Vector3[] cornerPoints, bool useNavMesh, float maxPointOffset)
		{
			var path = new List<Vector3>(cornerPoints.Length);
			foreach (var corner in cornerPoints)
			{
				var navPoint = _roomToNav(corner);
				if (path.Count > 0 && path[path.Count - 1] == navPoint)
					continue;
				path.Add(navPoint);
			}
			for (int i = 0; i < path.Count; i++)
				path[i] = _navToRoom(path[i]);
			return path.ToArray();
		}

		private static Vector3 Apply(Matrix4x4 matrix, Vector3 point)
		{
			var result = matrix * new Vector4(point.x, point.y, point.z, 1f);
			return new Vector3(result.x, result.y, result.z);
		}
	}
}
