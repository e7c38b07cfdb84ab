/*
 * Runs a script Action after a delay by creating a short-lived GameObject that counts down each
 * frame, performs the action, marks it activated, and destroys itself.
 */
using System;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class DelayedActionExecutor : MonoBehaviour
	{
		private const string OBJECT_NAME = "DelayedActionExecutor";
		
		private Action _action;
		private float _timeLeft;
		
		/// <summary>
		/// With a parent, the executor lives in that hierarchy, so destroying the parent first
		/// destroys the executor and the action never runs.
		/// </summary>
		public static void Execute(Action action, float delay, Transform parentTransform)
		{
			DelayedActionExecutor actionExecutor = new GameObject(OBJECT_NAME).AddComponent<DelayedActionExecutor>();
			actionExecutor._action = action;
			actionExecutor._timeLeft = delay;
			
			if (parentTransform != null)
			{
				actionExecutor.transform.parent = parentTransform;
			}
		}

		private void Update()
		{
			_timeLeft -= Time.deltaTime;
			
			// The comparison is strict, so a delay of 0 still fires on the first Update, once
			// positive deltaTime is subtracted.
			if (_timeLeft < 0f)
			{
				_action.Perform();
				// Marked only after Perform runs.
				_action.MarkAsActivated();
				
				Destroy(gameObject);
			}
		}

		private void OnDestroy()
		{
			// Drops the reference so the destroyed component no longer holds the action.
			_action = null;
		}
	}
}
