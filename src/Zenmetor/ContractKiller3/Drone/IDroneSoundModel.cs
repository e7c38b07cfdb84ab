/*
 * Sound contracts for two kinds of drone. IDroneSoundModel has Activate and a single Shoot, while
 * ISupportDroneSoundModel has one shoot call per weapon. Both carry a settable position, start and
 * stop pairs for idle and movement, Die, an Update call, and IDisposable.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
	public interface IDroneSoundModel : IDisposable
	{
		Vector3 Position { get; set; }

		void Activate();
		
		void StartIdle();
		void StopIdle();
		
		void StartMove();
		void StopMove();
		
		void Shoot();
		
		void Die();

		void Update();
	}
	
	public interface ISupportDroneSoundModel : IDisposable
	{
		Vector3 Position { get; set; }
		
		void StartIdle();
		void StopIdle();
		
		void StartMove();
		void StopMove();
		
		void ShootMinigun();
		void ShootShieldgun();
		void ShootRocketLauncher();
		void ShootHealgun();
		
		void Die();
		
		void Update();
	}
}
