/*
 * Drives the main tutorial through a TutorialSteps sequence. StartUp builds the sequence with this
 * service as both its HUD provider and its localizer, and the sequence advances only while the
 * game-started flag is set. The current HUD comes from the HUD started and destroyed messages, and
 * a new HUD is also reported to the steps. When the steps run out, the environment's tutorial
 * shutdown is called. Continue resumes from the step saved in the game state's tutorial data, and
 * Restart rebuilds the sequence from the beginning.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using Services;

namespace Services
{
	public class Tutorial : Service,
							Message.ISubscriber,
							TutorialHUDDestroyedMessage.ISubscriber,
							TutorialHUDStartedMessage.ISubscriber,
							ITutorialHUDProvider,
							ITutorialLocalizer
	{
		private TutorialHUD _thud;
		private TutorialSteps _steps;
		
		public void Continue()
		{
			_steps.ContinueFrom(_data.GetCurrentStep());
		}
		
		public void Restart()
		{
			// _steps is created only in StartUp, so Continue, Restart and the cheat methods need
			// StartUp to have run first.
			_steps.Release();
			_steps.Init();
			_steps.NoMoreStepsHandler += OnNoMoreTutorialSteps;
		}
		
		public Type CurrentStepType { get { return _steps.CurrentStepType; } }
		
		public void CheatComplete_BeforePVP()
		{
			_steps.CheatComplete_BeforePVP();
		}

		public void CheatComplete_All()
		{
			_steps.CheatComplete_All();
		}

                public override void StartUp()
		{
			base.StartUp();

			Subscribe();

			_steps = new TutorialSteps(this, this);
			_steps.NoMoreStepsHandler += OnNoMoreTutorialSteps;
			_steps.Init();
		}

		public override void ShutDown()
		{
			Unsubscribe();

			_steps.NoMoreStepsHandler -= OnNoMoreTutorialSteps;
			_steps.Release();
			
			base.ShutDown();
		}

		public override void Update()
		{
			// Neither the base update nor the steps are updated before the game has started.
			if(Env.flags.Has(EnvFlags.GameStarted))
			{
				base.Update();
				_steps.Update();
			}
		}

		public TutorialHUD hud { get { return _thud; } }
		
		public string Localize (string id)
		{
			string loc_string = Strings.GetString(id);
			var label = hud.Message.Label.gameObject.GetComponent<UILabel>();
			// Asks the dynamic font to put the string's glyphs, plus a few extra characters, into
			// its texture at the message label's size and style. This reads hud.Message, so a HUD
			// must be present whenever Localize is called.
			NGUIText.dynamicFont.RequestCharactersInTexture(loc_string + ")_-A", label.fontSize, label.fontStyle);
			return loc_string;
		}

		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			_thud = thud;

			_steps.HUDUpdated();
		}

		public void OnTutorialHUDDestroyed()
		{
			_thud = null;
		}

		private void OnNoMoreTutorialSteps()
		{
			Env.ShutdownTutorial();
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

		private TutorialData _data
		{
			// Read again on every access from the current play rules' game state, so it follows
			// whatever game state is loaded.
			get { return Env.play.rules.gameState.TutorialData; }
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Tutorial.Tutorial");
			}
		}
	}
}
