/*
 * Runs the drone tutorial as a game service. Each Update first polls a start condition. Once the
 * condition succeeds, the service destroys it and builds the step sequence, which it then updates
 * until its Completed flag is set. The service tracks the current tutorial HUD through HUD started
 * and destroyed messages, and passes itself to the steps as their HUD provider so they can read
 * the current HUD. Executing is true only while the steps exist.
 */
using System;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Services
{
	public class DroneTutorial : Service, 
		Message.ISubscriber, 
		TutorialHUDDestroyedMessage.ISubscriber, 
		TutorialHUDStartedMessage.ISubscriber, 
		ITutorialHUDProvider
	{
		private TutorialHUD _thud;

		private DroneTutorialStartCondition _startCondition;
		private DroneTutorialSteps _steps;

		public bool Executing
		{
			get { return _steps != null; }
		}

		public override void StartUp()
		{
			base.StartUp();

			Subscribe();

			_startCondition = new DroneTutorialStartCondition();
			_startCondition.Init();
		}

		public override void ShutDown()
		{
			// Unsubscribing first stops a late HUD started message from setting _thud again after
			// it is cleared below.
			Unsubscribe();

			DestroyStartCondition();
			DestroySteps();

			// clear _thud
			OnTutorialHUDDestroyed();

			base.ShutDown();
		}

		public override void Update()
		{
			base.Update();

			// The condition is checked before the steps, so on the frame it succeeds the new steps
			// also get their first update.
			CheckStartCondition();
			UpdateSteps();
		}

		public TutorialHUD hud
		{
			get { return _thud; }
		}

		private void CheckStartCondition()
		{
			if (_startCondition == null)
				return;

			_startCondition.Update();
			if (_startCondition.Succeed)
			{
				DestroyStartCondition();
				Start();
			}
		}

		private void UpdateSteps()
		{
			if (_steps == null)
				return;

			_steps.Update();
			if (_steps.Completed)
			{
				// After this, both _startCondition and _steps are null, so later Update calls do
				// nothing.
				DestroySteps();
				OnAllStepsCompleted();
			}
		}

		private void Start()
		{
			// If no HUD started message arrived before the tutorial began, the service searches
			// the scene for the HUD instead.
			if (_thud == null)
				_thud = UnityEngine.Object.FindObjectOfType<TutorialHUD>();

			_steps = new DroneTutorialSteps(this);
			_steps.Start();
		}

		private void OnAllStepsCompleted()
		{
			Env.UpdateDroneTutorialService();
		}

		private void DestroyStartCondition()
		{
			if (_startCondition != null)
			{
				_startCondition.Destroy();
				_startCondition = null;
			}
		}

		private void DestroySteps()
		{
			if (_steps != null)
			{
				_steps.Destroy();
				_steps = null; 
			}
		}

		#region Subscriptions
		private void Subscribe()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);
		}

		private void Unsubscribe()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);
		}

		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			_thud = thud;
		}

		public void OnTutorialHUDDestroyed()
		{ 
			_thud = null;
		}
		#endregion

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Tutorial.DroneTutorial");
			}
		}
	}
}
