/*
 * Activates BaseObject on Init and deactivates it on Release; each Perform draws one name at
 * random from AnimationNames and plays that clip on every gathered Animation that has it.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace SS
{
	public class Action_AnimateWithName : Action
	{
		public class Logger : LoggerSingleton<Action_AnimateWithName.Logger>
		{
			public Logger()
			{
				LoggerSingleton<Action_AnimateWithName.Logger>.SetLoggerName("SS.Action_Animate");
			}
		}
		public GameObject BaseObject;
		public List<string> AnimationNames;
		private List<Animation> _animations;
		public override void Init()
		{
			base.Init();
			this.CollectAnimations();
			this.BaseObject.SetActive(true);
		}
		public override void Release()
		{
			this._animations.Clear();
			this.BaseObject.SetActive(false);
			base.Release();
		}
		public override void Perform()
		{
			// One name is drawn per Perform and shared by all components, and components without
			// that clip are left as they are.
			string animationName = this.AnimationNames.GetRandom<string>();
			foreach (Animation current in this._animations)
			{
				if (current.GetClip(animationName) != null)
				{
					current.Play(animationName);
				}
			}
		}
		private void CollectAnimations()
		{
			// Passing true also gathers inactive children, which matters because BaseObject is
			// only activated after this call in Init.
			this._animations = new List<Animation>(this.BaseObject.GetComponentsInChildren<Animation>(true));
		}
	}
}
