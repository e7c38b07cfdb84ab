/*
 * Plays the default clip of each Animation component gathered under BaseObject; the list is built
 * once in Init and cleared in Release, so Init must run before Perform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace SS
{
	public class Action_Animate : Action
	{
		public class Logger : LoggerSingleton<Action_Animate.Logger>
		{
			public Logger()
			{
				LoggerSingleton<Action_Animate.Logger>.SetLoggerName("SS.Action_Animate");
			}
		}
		public GameObject BaseObject;
		private List<Animation> _animations;
		public override void Init()
		{
			base.Init();
			this.CollectAnimations();
		}
		public override void Release()
		{
			this._animations.Clear();
			base.Release();
		}
		public override void Perform()
		{
			foreach (Animation current in this._animations)
			{
				current.Play();
			}
		}
		private void CollectAnimations()
		{
			// This overload skips inactive children, so Animation components on objects that are
			// inactive at Init are never played.
			this._animations = new List<Animation>(this.BaseObject.GetComponentsInChildren<Animation>());
		}
	}
}
