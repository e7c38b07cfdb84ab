/*
 * Runs a fixed list of contextual tutorial steps around each mission, using whichever tutorial HUD
 * was last reported. StartUp subscribes to the HUD started and destroyed messages, which keep
 * _thud current. StartMission first stops every step and then lets each step try to activate with
 * that HUD. FinishMission finalizes every step, and losing the HUD stops them all.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Services;

namespace Services
{
	public class ContextualTutorial : Service,
						   Message.ISubscriber,
						   TutorialHUDDestroyedMessage.ISubscriber,
						   TutorialHUDStartedMessage.ISubscriber
	{
		private TutorialHUD _thud;
		/// <summary>
		/// The order of this list is the order in which StartMission offers activation and in which
		/// GetActiveTutorial searches.
		/// </summary>
		private List<ContextualTutorialStep> _steps = new List<ContextualTutorialStep>()
		{
			    new ContextualTutorialStep_Zoom(), 
				new ContextualTutorialStep_Grenade(), 
				new ContextualTutorialStep_Tesla(),
				new ContextualTutorialStep_Rocketeer(),
				new ContextualTutorialStep_Medkit(),
				new ContextualTutorialStep_RobotShields()
		};

		public ContextualTutorialStep GetActiveTutorial()
		{
			// Returns the first step in list order whose isTutorialActive is set, or null when no
			// step is active.
			return _steps.Find(s => s.isTutorialActive);
		}
		
		private void ClearContextualTutorial()
		{
			for (int i = 0; i < _steps.Count; ++i)
			{
				_steps[i].StopTutorialSequence();
			}
		}

		public override void StartUp()
		{
			base.StartUp();

			GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);
		}

		public override void ShutDown()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);

			base.ShutDown();
		}

		public void StartMission()
		{
			// Every step is stopped first, so a step left running from an earlier mission does not
			// carry over into this one.
			ClearContextualTutorial();
			for (int i = 0; i < _steps.Count; ++i)
			{
				object destructible = null;
				// Only the medkit step is given the protagonist's destructible. Every other step
				// receives null.
				if (_steps[i] is ContextualTutorialStep_Medkit)
					destructible = GameplayController.PlayerController.Protagonist.destructible;
				// _thud is null here if no HUD start message has arrived since the last destroy
				// message.
				_steps [i].TryToActivate (destructible, _thud);
			}
		}
		
		public void FinishMission()
		{
			for (int i = 0; i < _steps.Count; ++i)
			{
				_steps[i].FinalizeSequence();
			}
		}

		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			_thud = thud;	
		}

		public void OnTutorialHUDDestroyed()
		{
			ClearContextualTutorial();

			if (_thud != null)
			{
				_thud = null;
			}
		}
	}
}
