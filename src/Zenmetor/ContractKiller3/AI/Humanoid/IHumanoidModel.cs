/*
 * Root contract for driving a humanoid body. Init places it and sets the weapon grip and hip
 * shooting. ToIdle, ToCovered, ToShooting and the relocations then hand back a pose-specific model
 * through a callback, and the caller works with that model until it asks for the next pose.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public interface IHumanoidModel
	{
		Vector3 position { get; }
		Vector3 direction { get; }

		void Init(Vector3 position, Vector3 direction, AIHumanoidWeaponGrip grip, bool hipShooting);

		/// <summary>
		/// Changes grip and hip shooting but takes no position or direction, so the body stays
		/// where it is.
		/// </summary>
		void ReInit(AIHumanoidWeaponGrip grip, bool hipShooting);
		
		// position
		void ToIdle(IdlePoses pose, Action<IHumanoidIdleModel> onReady);
		void ToCovered(CoveredPoses pose, Action<IHumanoidCoveredModel> onReady);
		void ToShooting(ShootingPoses pose, Func<Vector3> targeter, Action<IHumanoidShootingModel> onReady);
		
		// relocating
		void RelocateToIdle(MotionPoses motionPose, Vector3[] trajectory, Vector3 finalDirection, IdlePoses idlePose, Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidIdleModel> onReady);
		/// <summary>
		/// Two callbacks, one per phase: onMotionStarted receives the motion model and onReady
		/// receives the covered model.
		/// </summary>
		void RelocateToCovered(MotionPoses motionPose, Vector3[] trajectory, Vector3 finalDirection, CoveredPoses coveredPose, Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidCoveredModel> onReady);

		// motion/shooting
		void ToMotionShooting(Vector3[] trajectory, Func<Vector3> targeter, Action<IHumanoidMotionShootingModel> onMotionStarted, Action<IHumanoidShootingModel> onArrival);
		/// <summary>
		/// Hit is the only call here that takes no callback.
		/// </summary>
		void Hit();
	}
}
