/*
 * Steps run after specific missions. The campaign-screen steps open or wait for PVECampaignScreen
 * and complete once it has stopped reorganizing. The Finish steps extend
 * TutorialStep_WaitForMapComplete, report a TutorialAnalytics step in OnFinish before the base
 * finish, and adjust the arrow and bottom-board focus through UpdateScreen overrides. A few steps
 * also disable the top board's back button or refresh bottom-board locks once their screen is up.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_After_Mission_001 : TutorialStep_CampaignScreen
	{
		public TutorialStep_After_Mission_001() : base(TutorialData.Step.After_Mission_001)
		{
		}
	}

	public class TutorialStep_After_Mission_001_Finish : TutorialStep_WaitForMapComplete
	{
		public TutorialStep_After_Mission_001_Finish() : base(false)
		{
		}

		protected override void OnStart()
		{
			base.OnStart();

			// this needs to be forced here because this is considered to be a "downstream" step
			// of previous problem - "early tutorial events come after the Tutorial HUD has
			// been setup"
			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);
		}
		
		protected override void OnFinish()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI1_PLAY);
			
			base.OnFinish();
		}

		protected override void UpdateScreen(BaseScreen screen)
		{
			// On the landing screen the Campaign bottom button is focused; on the campaign screen
			// the arrow points at the Fight button instead.
			base.UpdateScreen(screen);
			
			if(screen is LandingScreen)
			{
				TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Campaign, true);
			}
			
			if(screen is PVECampaignScreen)
			{
				hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Fight));
			}
		}
	}
	
	public class TutorialStep_After_Mission_001_WithAssault : TutorialStep_CampaignScreen
	{
		public TutorialStep_After_Mission_001_WithAssault() : base(TutorialData.Step.After_Mission_001_WithAssault)
		{
		}
		protected override void OnScreenStarted() 
		{
			base.OnScreenStarted();
			
			// this needs to be forced here because this is considered to be a "downstream" step
			// of previous problem - "early tutorial events come after the Tutorial HUD has
			// been setup"
			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);
		}
		
		
	}
	
	public class TutorialStep_After_Mission_002 : TutorialStep_CampaignScreen
	{
		public TutorialStep_After_Mission_002() : base(TutorialData.Step.After_Mission_002)
		{
		}
	}
	
	public class TutorialStep_After_Mission_002_Finish : TutorialStep_WaitForMapComplete
	{
		public TutorialStep_After_Mission_002_Finish() : base(false)
		{
		}
		
		protected override void OnFinish()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI2_PLAY);
			
			base.OnFinish();
		}
	}
	
	public class TutorialStep_After_Mission_003 : TutorialStep_CampaignScreen
	{
		public TutorialStep_After_Mission_003() : base(TutorialData.Step.After_Mission_003)
		{
		}
	}	
	
	public class TutorialStep_After_Mission_003_Finish : TutorialStep_WaitForMapComplete
	{
		public TutorialStep_After_Mission_003_Finish() : base(false)
		{
		}
		
		protected override void OnFinish()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_PLAY);

			base.OnFinish();
		}
	}
	
	public class TutorialStep_After_Mission_003_WithUpgrade : TutorialStep_CampaignScreen
	{
		public TutorialStep_After_Mission_003_WithUpgrade() : base(TutorialData.Step.After_Mission_003_WithUpgrade)
		{
		}
		
		/// <summary>
		/// Overridden to false, as in TutorialStep_Base_MapWithUpgrade; TutorialStep.BuyUpgradeAll
		/// names this step as the one from which buying a whole tier is offered.
		/// </summary>
		public override bool invokeTutorialRules
		{
			get { return false; }
		}
	}
	
	public class TutorialStep_After_Mission_006 : TutorialStep_CampaignScreen
	{
		public TutorialStep_After_Mission_006() : base(TutorialData.Step.After_Mission_006)
		{
		}
		
		protected override void OnScreenStarted()
		{
			// Replaces the inherited OnScreenStarted without calling it; the one inherited from
			// TutorialStep_BaseScreen is empty.
			ScreensManager.Instance.BottomBoard.UpdateLocks();
		}
	}
	
	public class TutorialStep_After_Mission_006_Finish : TutorialStep_WaitForMapComplete
	{
		private object _storedCollidersState;
		
		public TutorialStep_After_Mission_006_Finish() : base(false)
		{
		}

		protected override void OnStart()
		{
			base.OnStart();
			
			// Only the colliders under the current screen's GameObject are disabled; the returned
			// state is restored in OnFinish before the base finish runs.
			_storedCollidersState = TutorialColliders.Disable(ScreensManager.Instance.GetCurrentScreen().gameObject);
			ScreensManager.Instance.BottomBoard.UpdateLocks();
			// Fight is focused here and unfocused in OnFinish, so the focus lasts while the step
			// runs.
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Fight, true);
		}

		protected override void OnFinish()
		{
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Fight, false);
			TutorialColliders.Restore(_storedCollidersState);
			
			base.OnFinish();
		}

		protected override void UpdateScreen(BaseScreen screen)
		{
			base.UpdateScreen(screen);
			
			if (screen is PVECampaignScreen)
			{ // set focus on the screen select button under the assumption that Campaign bottom button is selected
				hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Fight));
			}
		}
	}
}
