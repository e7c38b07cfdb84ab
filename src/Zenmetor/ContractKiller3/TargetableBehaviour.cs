using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Where the actor is aimed at: the aim point set on the prefab, or the actor itself when
	/// none is set.
	/// </summary>
	[Serializable]
	public class TargetableBehaviour : Actor.Actor.Behaviour
	{
		[SerializeField]
		private Transform _aimPointTransform;

		public Transform AimPointTransform
		{
			get { return _aimPointTransform != null ? _aimPointTransform : actor.transform; }
		}
	}
}
