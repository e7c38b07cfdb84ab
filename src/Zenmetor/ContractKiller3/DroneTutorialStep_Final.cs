/*
 * Ends the drone tutorial by showing a modal wait while the network operation queue flushes. The
 * flush callback hides the wait, enables the auto resolver and sets the flag that completes the
 * step.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DroneTutorialStep_Final : TutorialStep
	{
		private bool _flushComplete;

		protected override void OnStart()
		{
			DialogWait.ShowModal();

			_flushComplete = false;

			Env.netflow.FlushOperationsQueue(() =>
			{
				DialogWait.HideModal();

				_flushComplete = true;

				Env.netflow.EnableAutoResolver();
			});
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return _flushComplete;
		}
	}
}
