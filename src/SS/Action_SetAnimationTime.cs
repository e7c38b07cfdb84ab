/*
 * Poses each Animation under BaseObject at NormalizedTime without leaving it playing; components
 * are collected once in Init and cleared in Release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace SS
{
	public class Action_SetAnimationTime : Action
	{
		public class Logger : LoggerSingleton<Action_SetAnimationTime.Logger>
		{
			public Logger()
			{
				LoggerSingleton<Action_SetAnimationTime.Logger>.SetLoggerName("SS.Action_SetAnimationTime");
			}
		}
		public GameObject BaseObject;
		public float NormalizedTime;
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
				this.SetTime(current, this.NormalizedTime);
			}
		}
		private void CollectAnimations()
		{
			this._animations = new List<Animation>(this.BaseObject.GetComponentsInChildren<Animation>());
		}
		/// <summary>
		/// Playing the default clip, setting its normalized time, sampling and then stopping leaves
		/// the object frozen at that pose; for example, t = 0.5 shows the clip's midpoint. Every
		/// component needs a default clip.
		/// </summary>
		private void SetTime(Animation anim, float t)
		{
			anim.Play(anim.clip.name);
			anim[anim.clip.name].normalizedTime = t;
			anim.Sample();
			anim.Stop();
		}
	}
}
