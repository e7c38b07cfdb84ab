/*
 * A base service that runs one tutorial in two phases, both driven from Update. While a start
 * condition is held, each frame updates it, and once it reports success it is destroyed and Init
 * is called. While a steps object is held, each frame updates it, and once it reports completion
 * it is destroyed and OnAllStepsCompleted is called. The tutorial HUD reference is set and cleared
 * by HUD start and destroy messages, subscribed on StartUp and unsubscribed on ShutDown.
 */
using System;

namespace Services
{
	public abstract class TutorialAbstract 
        : Service, 
		 
          Zenmetor.ContractKiller3.Message.ISubscriber, 
		 
          Zenmetor.ContractKiller3.TutorialHUDStartedMessage.ISubscriber,
          Zenmetor.ContractKiller3.TutorialHUDDestroyedMessage.ISubscriber,
          
          Zenmetor.ContractKiller3.ITutorialHUDProvider
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger() : base()
			{
				SetLoggerName("Tutorial");
			}
		}

		/// <summary>
		/// True only while a steps object is held, so it turns false once the steps complete or
		/// ShutDown destroys them.
		/// </summary>
		public bool Executing
		{
			get { return _steps != null; }
		}

		public Zenmetor.ContractKiller3.TutorialHUD hud
		{
			get { return _thud; }
		}

		public bool CanShowDialogs
		{
			// With no steps held, dialogs are allowed; otherwise the steps object decides.
			get { return _steps == null || _steps.CanShowDialogs (); }
		}

		protected Zenmetor.ContractKiller3.TutorialStepsAbstract _steps;
		protected Zenmetor.ContractKiller3.TutorialHUD _thud;

		protected Zenmetor.ContractKiller3.ITutorialStartCondition _startCondition;

		public override void StartUp ()
		{
			base.StartUp ();
			Subscribe ();
		}

		public override void ShutDown ()
		{
			Unsubscribe ();
			DestroyStartCondition ();
			DestroySteps ();
			base.ShutDown ();
		}

		public override void Update ()
		{
			base.Update ();
			// The start condition is checked first, so if Init creates steps they get their first
			// Update in this same call.
			CheckStartCondition ();
			UpdateSteps ();
		}

		protected TutorialAbstract () {}

		protected virtual void Subscribe ()
		{
			
            Zenmetor.ContractKiller3.GameMessenger.Get<Zenmetor.ContractKiller3.TutorialHUDStartedMessage>().Subscribe(this);
            Zenmetor.ContractKiller3.GameMessenger.Get<Zenmetor.ContractKiller3.TutorialHUDDestroyedMessage>().Subscribe(this);
        }

		protected virtual void Unsubscribe ()
		{
			
            Zenmetor.ContractKiller3.GameMessenger.Get<Zenmetor.ContractKiller3.TutorialHUDStartedMessage>().Unsubscribe(this);
            Zenmetor.ContractKiller3.GameMessenger.Get<Zenmetor.ContractKiller3.TutorialHUDDestroyedMessage>().Unsubscribe(this);
        }

		protected virtual void CheckStartCondition ()
		{
			if (_startCondition != null)
			{
				_startCondition.Update();
				if (_startCondition.Succeed) 
				{
					// Nulling the condition before Init keeps it from being checked again on later
					// frames.
					DestroyStartCondition();
					Init();
				}
			}
		}

		protected virtual void UpdateSteps ()
		{
			if (_steps != null)
			{
				_steps.Update();
				if (_steps.Completed) 
				{
					// Steps are nulled before the callback, so Executing is already false inside
					// OnAllStepsCompleted.
					DestroySteps();
					OnAllStepsCompleted();
				}
			}
		}

		protected virtual void Init () {}
		protected virtual void OnAllStepsCompleted () {}

		protected virtual void DestroyStartCondition ()
		{
			if (_startCondition != null)
			{
				_startCondition.Destroy();
				_startCondition = null;
			}
		}

		protected virtual void DestroySteps ()
		{
			if (_steps != null)
			{
				_steps.Destroy();
				_steps = null;
			}
		}

		
        public virtual void OnTutorialHUDStarted (Zenmetor.ContractKiller3.TutorialHUD thud)
        {
            _thud = thud;
        }

        public virtual void OnTutorialHUDDestroyed ()
        {
            _thud = null;
        }
    }
}
