/*
 * Drives the tutorial one step at a time over a TutorialStepsList. Init must run before
 * ContinueFrom, which seeks to a saved step and starts it without writing the step back to the
 * game. Each Update polls the current step. On completion or a chapter skip, it finishes and
 * cleans up the step, then either starts the next one or raises NoMoreStepsHandler when the list
 * is exhausted. Release cleans up the current step and drops the list and the handlers.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class TutorialSteps
	{
		private TutorialStepsList _stepsList;
		private readonly ITutorialHUDProvider _hudProvider;
		private readonly ITutorialLocalizer _localizer;
		private TutorialStep _currentStep;
		private Action _noMoreStepsHandler;

		public event Action NoMoreStepsHandler
		{
			add
			{
				// Handlers are combined into a private delegate, which lets Release clear every
				// subscriber by setting the field to null.
				_noMoreStepsHandler = (Action)Delegate.Combine(_noMoreStepsHandler, value);
			}
			remove
			{
				_noMoreStepsHandler = (Action)Delegate.Remove(_noMoreStepsHandler, value);
			}
		}

		public TutorialSteps(ITutorialHUDProvider hudProvider, ITutorialLocalizer localizer)
		{
			_hudProvider = hudProvider;
			_localizer = localizer;
		}

		public void Init()
		{
			_stepsList = new TutorialStepsList();
		}

		public void HUDUpdated()
		{
			// Localization is cached into every step only while the provider has a HUD; without
			// one the call does nothing.
			if (_hudProvider.hud != null)
			{
				_stepsList.CacheLocalization(_localizer);
			}
		}

		public void Release()
		{
			if (_currentStep != null)
			{
				_currentStep.Cleanup();
				_currentStep = null;
			}

			_stepsList = null;
			_noMoreStepsHandler = null;
		}

		public void ContinueFrom(TutorialData.Step step)
		{
			_currentStep = _stepsList.Seek(step);

			StartStep(false);
		}

		public void Update()
		{
			if (_currentStep == null)
			{
				return;
			}

			_currentStep.Update();

			if (_currentStep.Completed())
			{
				_currentStep.Finish();
				_currentStep.Cleanup();

				_currentStep = _stepsList.Next();
				TryToStartStep();
			}
			else if (_currentStep.NeedToSkipToTheNextChapter())
			{
				// Skipping a chapter calls Finish and Cleanup, like normal completion.
				_currentStep.Finish();
				_currentStep.Cleanup();

				_currentStep = _stepsList.NextChapter();
				TryToStartStep();
			}
		}

		public void CheatComplete_BeforePVP()
		{
			if (_currentStep != null)
			{
				_currentStep.Finish();
			}

			_currentStep = _stepsList.Seek(TutorialData.Step.Cheat_BeforePVP);

			StartStep(true);
		}

		public void CheatComplete_All()
		{
			if (_currentStep != null)
			{
				_currentStep.Finish();
				_currentStep.Cleanup();
			}

			_currentStep = _stepsList.Seek(TutorialData.Step.Cheat_All);

			StartStep(true);
		}

		public Type CurrentStepType
		{
			get
			{
				// Reads _currentStep without a null check, so it requires a current step.
				return _currentStep.GetType();
			}
		}

		private void TryToStartStep()
		{
			if (_currentStep != null)
			{
				StartStep(true);
			}
			else if (_noMoreStepsHandler != null)
			{
				_noMoreStepsHandler();
			}
		}

		private void StartStep(bool updateGameState)
		{
			_currentStep.SetHUDProvider(_hudProvider);
			_currentStep.Prepare();

			// For non-Interim steps started with updateGameState, the step is written to the game
			// and a modal wait is shown. Start runs only in the callback after the network queue
			// is flushed, and it is skipped if _currentStep was cleared meanwhile, for example by
			// Release.
			if (updateGameState && _currentStep.Type != TutorialData.Step.Interim)
			{
				Env.play.SetTutorialStep(_currentStep.Type, _currentStep.invokeTutorialRules);

				DialogWait.ShowModal();
				Env.netflow.FlushOperationsQueue(() => {
					DialogWait.HideModal();

					if (_currentStep != null)
					{
						_currentStep.Start();
					}
				});
			}
			else
			{
				_currentStep.Start();
			}
		}

		public class Logger : LoggerSingleton<TutorialSteps.Logger>
		{
			public Logger()
			{
				SetLoggerName("Tutorial.TutorialSteps");
			}
		}
	}
}
