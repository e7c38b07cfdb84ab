/*
 * Marks up a store weapon prefab's weapon, rotation pivot and silencer transforms, drawing the
 * pivot as a small yellow editor gizmo.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreWeaponModel : MonoBehaviour 
	{
		public const float GIZMO_SPHERE_RADIUS = 0.04f;
		public Transform Weapon;
		public Transform RotationPivot;
		public Transform SilencerDummy;

        private void OnDrawGizmos()
		{
			if (RotationPivot != null)
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(RotationPivot.position, GIZMO_SPHERE_RADIUS);
			}
		}
	}
}
