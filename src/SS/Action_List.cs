/*
 * Groups the child Actions of this object and initialises and releases them together; Perform runs
 * them in list order, marking each activated right after it performs.
 */
using System;
using System.Collections.Generic;
namespace SS
{
	public class Action_List : Action
	{
		private List<Action> _actions;
		public override void Init()
		{
			base.Init();
			this._actions = Element.GetChildrenOfType<Action>(base.transform);
			foreach (Element current in this._actions)
			{
				current.Init();
			}
		}
		public override void Release()
		{
			foreach (Element current in this._actions)
			{
				current.Release();
			}
			this._actions = null;
			base.Release();
		}
		public override void Perform()
		{
			foreach (Action current in this._actions)
			{
				current.Perform();
				current.MarkAsActivated();
			}
		}
	}
}
