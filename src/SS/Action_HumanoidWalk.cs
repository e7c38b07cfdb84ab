/*
 * Sends the assigned humanoid walking from its current position to targetPos, ending in a standing
 * idle, using a navigation built in Init whose two point mappings both return their input
 * unchanged.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.AI.Humanoid;
using System;
using UnityEngine;

namespace SS
{
	public class Action_HumanoidWalk : Action
	{
		public HumanoidModelMB humanoid;
		public Vector3 targetPos;
		private INavigation _navigation;
		public override void Init()
		{
			this._navigation = new Navigation((Vector3 op) => op, (Vector3 op) => op);
			base.Init();
		}
		public override void Release()
		{
			base.Release();
		}
		public override void Perform()
		{
			this.humanoid.HumanoidModel.RelocateToIdle(MotionPoses.Walk, this._navigation.CalculatePath(new Vector3[]
			{
				this.humanoid.transform.position,
				this.targetPos
			}, true), Vector3.right, IdlePoses.Standing, delegate(IHumanoidMotionModel m)
			{
			}, delegate(IHumanoidIdleModel m)
			{
			});
		}
	}
}
