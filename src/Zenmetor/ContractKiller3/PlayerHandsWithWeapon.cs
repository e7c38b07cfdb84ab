using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A first-person weapon model with a hands skeleton and a mount for the first-person camera.
	/// </summary>
	public class PlayerHandsWithWeapon : MonoBehaviour
	{
		public Transform HandsSkeletonRoot;
		public Transform CameraMountTransform;
	}
}
