using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

using LocalizationStrings = Zenmetor.Localization.Strings;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class DroneTutorialStep_WaitForDroneEquip : TutorialStep
	{
		private const string BACKGROUND_NAME = "Background";

		/// <summary>
		/// Never set true in the shown code, so this step completes only if something else sets it.
		/// </summary>
		private bool _storyDialogClosed;

		private object _storedCollidersState;

		private UIWidget _equipButtonBackground;

		protected override void OnStart()
		{
			_storyDialogClosed = false;
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return _storyDialogClosed;
		}
	}
}
