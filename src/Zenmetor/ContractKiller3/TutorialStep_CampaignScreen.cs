using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 
{
	public class TutorialStep_CampaignScreen : TutorialStep_BaseScreen<PVECampaignScreen>
	{
		private bool _screenFullyInitialized = false;
		
		
		public TutorialStep_CampaignScreen(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step tutorialStep) : base(tutorialStep)
		{
		}
		
		protected override void OnPrepare()
		{
			base.OnPrepare();
			
			_screenFullyInitialized = false;
		}
		
		/// <summary>
		/// Completion waits until the campaign screen has stopped reorganizing, checked once per
		/// update.
		/// </summary>
		protected override void OnUpdate()
		{
			base.OnUpdate();
			
			//screen not initialized and we are still on the Map... wait for the screen to reorganize
			if(!_screenFullyInitialized && ScreensManager.Instance != null)
			{
				PVECampaignScreen screen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
				// Any screen other than a PVECampaignScreen makes this cast return null, in which
				// case we keep waiting.
				if( screen != null && !screen.IsReorganizing )
				{
					OnScreenFullyInitialized();
					_screenFullyInitialized = true;
				}
			}
		}
		
		protected override bool IsComplete()
		{
			return base.IsComplete() && _screenFullyInitialized;
		}
		
		protected virtual void OnScreenFullyInitialized()
		{
		}
	}
}
