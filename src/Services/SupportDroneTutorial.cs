/*
 * Runs the support-drone tutorial as a service driven by per-frame Update calls. StartUp
 * subscribes to the tutorial HUD start and destroy messages and creates a start condition. Each
 * Update first polls that condition; once it succeeds, the condition is dropped, the inventory's
 * drone state is recorded and the step sequence is created. The steps are then updated until they
 * report completion. The message handlers keep the HUD reference current and expose it through hud
 * for the steps, and Executing is true only while a step sequence exists.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	public class SupportDroneTutorial : Service, Message.ISubscriber, TutorialHUDDestroyedMessage.ISubscriber, TutorialHUDStartedMessage.ISubscriber, ITutorialHUDProvider
	{
		/// <summary>
		/// Set by OnTutorialHUDStarted, or looked up in the scene by Start if it is still null. It
		/// is cleared by OnTutorialHUDDestroyed and by ShutDown.
		/// </summary>
		private TutorialHUD _thud = null;

		private SupportDroneTutorialStartCondition _startCondition = null;
		private SupportDroneTutorialSteps _steps = null;

		/// <summary>
		/// Captured in Start before the steps are created, and written back by RestoreDroneState.
		/// Before Start runs it holds the field's default value.
		/// </summary>
		private InventoryData.DroneState _droneStateBeforeTutorial;

		public bool Executing
		{
			get
			{
				return _steps != null;
			}
		}

		public void RestoreDroneState()
		{
			Env.play.rules.gameState.Inventory.ApplyDroneState(_droneStateBeforeTutorial);
		}

		public override void StartUp()
		{
			base.StartUp();
			Subscribe();

			_startCondition = new SupportDroneTutorialStartCondition();
			_startCondition.Init();
		}

		/// <summary>
		/// Tears down in this order: message subscriptions, start condition, steps, HUD reference,
		/// then the base service. The bottom board's locks are refreshed afterwards, and only when
		/// both the screens manager and its board exist.
		/// </summary>
		public override void ShutDown()
		{
			Unsubscribe();
			DestroyStartCondition();
			DestroySteps();
			OnTutorialHUDDestroyed();
			base.ShutDown();

			if (ScreensManager.Instance != null && ScreensManager.Instance.BottomBoard != null)
			{
				ScreensManager.Instance.BottomBoard.UpdateLocks();
			}
		}

		public override void Update()
		{
			base.Update();
			// The condition is checked before the steps are updated. On the frame it succeeds, the
			// newly started steps therefore also get their first Update.
			CheckStartCondition();
			UpdateSteps();
		}

		public TutorialHUD hud
		{
			get
			{
				return _thud;
			}
		}

		private void CheckStartCondition()
		{
			if (_startCondition != null)
			{
				_startCondition.Update();

				if (_startCondition.Succeed)
				{
					DestroyStartCondition();
					Start();
				}
			}
		}

		private void UpdateSteps()
		{
			if (_steps != null)
			{
				_steps.Update();

				// The steps are destroyed before OnAllStepsCompleted runs, so Executing is already
				// false when the environment is asked to update the service.
				if (_steps.Completed)
				{
					DestroySteps();
					OnAllStepsCompleted();
				}
			}
		}

		private void Start()
		{
			Env.gameAnalytics.ECO__SUPPORT_DRONE_ITEM_SOURCE();

			if (_thud == null)
			{
				_thud = UnityEngine.Object.FindObjectOfType<TutorialHUD>();
			}

			_droneStateBeforeTutorial = Env.play.rules.gameState.Inventory.GetDroneState();

			_steps = new SupportDroneTutorialSteps(this);
			_steps.Start();
		}

		private void OnAllStepsCompleted()
		{
			Env.UpdateSupportDroneTutorialService();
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

		public class Logger : LoggerSingleton<SupportDroneTutorial.Logger>
		{
			public Logger()
			{
				SetLoggerName("Tutorial.SupportDroneTutorial");
			}
		}
	}
}
