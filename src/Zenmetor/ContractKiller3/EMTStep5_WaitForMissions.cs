/*
 * Counts finished levels until the elite tutorial may begin. The count is kept in PlayerPrefs
 * under PREFS_KEY and loaded on start. Each LevelWillFinish message adds one and saves it, and a
 * completed introduction chapter sets the count straight to the required number. OnUpdate moves
 * the play state up to RequiredMissionsCompleted when the count first matches. The step completes
 * in the menu once that state is stored, waiting for the support drone tutorial and open dialogs
 * when the chapter route was taken.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep5_WaitForMissions : EliteModeTutorialStep, Message.ISubscriber, MessageGame.ISubscriber
	{
		/// <summary>
		/// PlayerPrefs key, so the count survives restarts between sessions.
		/// </summary>
		public const string PREFS_KEY = "EMTWAIT";
		
		private int _missionsCompleted;
		/// <summary>
		/// Starts at 0, so a loaded nonzero count is acted on in the first OnUpdate.
		/// </summary>
		private int _lastTimeMissionsCompleted;
		/// <summary>
		/// Keeps IsComplete false until OnUpdate has run at least once and had the chance to store
		/// the state.
		/// </summary>
		private bool _updatedAtLeastOnce;
		/// <summary>
		/// Set only when the introduction chapter is already completed.
		/// </summary>
		private bool _shouldWaitForSDT;
		
		
		public EMTStep5_WaitForMissions(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		public override bool CanShowDialogs()
		{
			return true;
		}


		protected override void OnStart()
		{
			base.OnStart();
			// Unity's GetInt returns 0 when the key has never been written.
			_missionsCompleted = PlayerPrefs.GetInt(PREFS_KEY);
			GameMessenger.Get<MessageGame>().Subscribe(this);
			
			// Test completion
			TestRegionCompleted();
		}


		protected override void OnCleanup()
		{
			base.OnCleanup();
			GameMessenger.Get<MessageGame>().Unsubscribe(this);
		}


		protected override bool IsComplete()
		{
			// The count must equal the constant exactly. With a constant of 3, three
			// LevelWillFinish messages take the count from 0 to 3, and the next OnUpdate stores
			// RequiredMissionsCompleted.
			return
				_updatedAtLeastOnce &&
				ScreensManager.Exists() && 
				ScreensManager.IsInMenu() &&
				_missionsCompleted == _consts.missionsToCompleteBeforeStart &&
				Env.play.rules.gameState.EliteModeTutorialState == 
					Model.EliteModeTutorialState.RequiredMissionsCompleted &&
				(!_shouldWaitForSDT || 
					(TutorialProps.IsSupportDroneTutorialCompleted && !Singleton.Instance.AreAnyDialogs()));
		}
		
		
		public void OnGame(MessageGame.Type messageType)
		{
			if (messageType == MessageGame.Type.LevelWillFinish)
				HandleMissionCompletion();
		}


		protected override void OnUpdate()
		{
			base.OnUpdate();

			_updatedAtLeastOnce = true;

			if (_lastTimeMissionsCompleted != _missionsCompleted)
			{
				_lastTimeMissionsCompleted = _missionsCompleted;

				// Update game state if necessary
				if (_missionsCompleted == _consts.missionsToCompleteBeforeStart)
				{
					// The state is only ever raised here, never moved back from a later state.
					if (Env.play.rules.gameState.EliteModeTutorialState < 
						Model.EliteModeTutorialState.RequiredMissionsCompleted)
					{
						Env.play.SetEliteModeTutorialState(
							Model.EliteModeTutorialState.RequiredMissionsCompleted);
					}
				}
			}
		}


		// ---------------------------------------------
		//		Methods
		// ---------------------------------------------

		private void HandleMissionCompletion()
		{
			++_missionsCompleted;
			// The count is saved after every level, so an exit mid-way keeps progress.
			PlayerPrefs.SetInt(PREFS_KEY, _missionsCompleted);
			PlayerPrefs.Save();
			TestRegionCompleted();
			Update();
		}


		private void TestRegionCompleted()
		{
			if (Env.play.IsChapterCompleted(_consts.introductionChapter))
			{
				// A completed introduction chapter overrides the count with the required number,
				// however few levels were counted.
				_missionsCompleted = _consts.missionsToCompleteBeforeStart;
				Update();
				_consts.UpdatePlayerOldiness();
				_shouldWaitForSDT = true;
			}
		}
	}
}
