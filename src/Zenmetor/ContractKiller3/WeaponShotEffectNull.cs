/*
 * Shot effect whose Init, DrawTracer and HideTracer all do nothing, so no tracer is ever shown.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WeaponShotEffectNull : WeaponShotEffect
	{
		public override void Init(float projectileSpeed)
		{
		}

        public override void DrawTracer(Vector3 position, Vector3 direction, float distance)
		{
		}

	    public override void HideTracer()		
		{
		}
	}
}
