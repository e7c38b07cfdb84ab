/*
 * Runs a queue of TutorialStepBase steps one at a time. Start enters the first step, and Update
 * ticks the current step and advances when it reports Completed. Advancing finishes and cleans up
 * the old step, then dequeues past skippable steps and starts the next. Completed becomes true
 * when the queue runs out.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public abstract class TutorialStepsAbstract
	{
		/// <summary>
		/// Must be filled before Start, because NextStep reads its Count.
		/// </summary>
		protected Queue<TutorialStepBase> _steps;
		protected ITutorialHUDProvider _provider;
		protected TutorialStepBase _currentStep;

		public TutorialStepsAbstract(ITutorialHUDProvider hudProvider)
		{
			_provider = hudProvider;
		}

		public virtual bool Completed { get; private set; }

		public virtual bool CanShowDialogs()
		{
			return _currentStep == null || _currentStep.CanShowDialogs();
		}

		public virtual void Start()
		{
			NextStep();
		}

		public virtual void Update()
		{
			if (_currentStep != null)
			{
				_currentStep.Update();

				if (_currentStep.Completed())
				{
					NextStep();
				}
			}
		}

		public virtual void Destroy()
		{
			if (_currentStep != null)
			{
				_currentStep.Cleanup();
			}
		}

		protected virtual void StartStep()
		{
			_currentStep.SetHUDProvider(_provider);
			_currentStep.Prepare();
			_currentStep.Start();

			// A step that is completed right after starting is advanced at once, which can chain
			// through several steps in one call.
			if (_currentStep.Completed())
			{
				NextStep();
			}
		}

		protected virtual void FinalizeCurrentStep()
		{
			if (_currentStep != null)
			{
				_currentStep.Finish();
				_currentStep.Cleanup();
				_currentStep = null;
			}
		}

		protected virtual void NextStep()
		{
			FinalizeCurrentStep();

			if (_steps.Count > 0)
			{
				bool skip = false;
				do
				{
					_currentStep = _steps.Dequeue();
					// Dequeuing continues while steps report ShouldBeSkipped and the queue still
					// has entries.
					skip = _currentStep != null && _currentStep.ShouldBeSkipped();
				} while (skip && _steps.Count > 0);

				// If the last dequeued step is also skippable, no step runs. For example, a queue
				// of two skippable steps ends with both removed and Completed set to true.
				if (skip)
				{
					_currentStep = null;
					Completed = true;
				}
				else
				{
					StartStep();
				}
			}
			else
			{
				Completed = true;
			}
		}
	}
}
