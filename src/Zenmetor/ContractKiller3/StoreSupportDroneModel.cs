/*
 * Marks up a store support drone prefab with a rotation pivot and paired lists of weapon slots and
 * drone weapon types, drawing the pivot as a small yellow editor gizmo.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreSupportDroneModel : MonoBehaviour 
	{
		public const float GIZMO_SPHERE_RADIUS = 0.04f;
        
        public Transform RotationPivot;
        public List<Transform> WeaponSlots = new List<Transform>();
        public List<DroneWeaponType> WeaponTypes = new List<DroneWeaponType>();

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
