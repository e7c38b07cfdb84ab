using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The support drone tutorial's steps, run one after another as DroneTutorialSteps runs the drone's.
	/// </summary>
	public class SupportDroneTutorialSteps
	{
		private ITutorialHUDProvider _hudProvider;

		/// <summary>
		/// Run in this order; the same list is used for NextOf, so each step must appear once.
		/// </summary>
		private List<TutorialStep> _steps = new List<TutorialStep>()
		{
			new SupportDroneTutorialStep_LandingScreen(),
			new SupportDroneTutorialStep_WaitForDroneWeaponScreen(),

			new SupportDroneTutorialStep_Final(),
		};

		private TutorialStep _currentStep;

		public SupportDroneTutorialSteps(ITutorialHUDProvider hudProvider)
		{
			_hudProvider = hudProvider;
		}

		public bool Completed { get; private set; }

		public void Start()
		{
			StartStep(_steps[0]);
		}

		public void Update()
		{
			UpdateStep();
		}

		public void Destroy()
		{
			if (_currentStep != null)
			{
				_currentStep.Cleanup();
				_currentStep = null;
			}

			_steps.Clear();
			_steps = null;

			_hudProvider = null;
		}

		private void StartStep(TutorialStep tutorialStep)
		{
			_currentStep = tutorialStep;
			// The HUD provider is set before Prepare and Start, since steps use hud in both.
			_currentStep.SetHUDProvider(_hudProvider);
			_currentStep.Prepare();
			_currentStep.Start();
		}

		private void UpdateStep()
		{
			if (_currentStep == null)
				return;

			_currentStep.Update();

			if (_currentStep.Completed())
			{
				_currentStep.Finish();
				_currentStep.Cleanup();

				AdvanceToNextStep();
			}
		}

		private void AdvanceToNextStep()
		{
			_currentStep = NextOf(_steps, _currentStep);

			if (_currentStep != null)
			{
				StartStep(_currentStep);
			}
			else
			{
				Completed = true;
			}
		}

		/// <summary>
		/// Returns default(T), null for steps, when the item is last or missing, which marks the
		/// tutorial completed.
		/// </summary>
		private static T NextOf<T>(IList<T> list, T item)
		{
			T next = default(T);

			int index = list.IndexOf(item);
			if (index >= 0 && index < list.Count - 1)
			{
				next = list[index + 1];
			}

			return next;
		}
	}
}
