/*
 * Runs the child Action found by Element.GetChildOfType after Delay seconds through
 * DelayedActionExecutor on the Environment's transform, and initialises and releases that child
 * together with itself.
 */
using System;
using UnityEngine;
namespace SS
{
	public class Action_Delayed : Action
	{
		public float Delay;
		private Action _childAction;
		public override void Init()
		{
			base.Init();
			this._childAction = Element.GetChildOfType<Action>(base.transform);
			this._childAction.Init();
		}
		public override void Release()
		{
			this._childAction.Release();
			this._childAction = null;
			base.Release();
		}
		public override void Perform()
		{
			DelayedActionExecutor.Execute(this._childAction, this.Delay, this.Environment.transform);
		}
	}
}
