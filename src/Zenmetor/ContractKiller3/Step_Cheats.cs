/*
 * Seek-only tutorial steps, marked with ITutorialStepSeekOnly, that complete at once: Cheat_All
 * loads the menu scene when started and Cheat_BeforePVP does nothing, and IsComplete returns true
 * in both.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_Cheat_All : TutorialStep, ITutorialStepSeekOnly
	{
		public TutorialStep_Cheat_All() : base(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step.Cheat_All)
		{
		}

		protected override void OnStart()
		{	
			// The menu load is requested and the step still completes immediately, without waiting
			// for the scene.
			LevelLoader.LoadMenu();
		}

		protected override void OnFinish()
		{

		}

		protected override void OnCleanup()
		{

		}

		protected override bool IsComplete()
		{
			return true;
		}
	}
	
	public class TutorialStep_Cheat_BeforePVP : TutorialStep, ITutorialStepSeekOnly
	{
		public TutorialStep_Cheat_BeforePVP() : base(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step.Cheat_BeforePVP)
		{
		}

		protected override void OnStart()
		{
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{

		}

		protected override bool IsComplete()
		{
			return true;
		}
	}
}
