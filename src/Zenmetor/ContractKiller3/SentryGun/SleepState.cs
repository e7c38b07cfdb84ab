/*
 * Dormant state that starts the model's sleep on entry and activates the sound model on exit, so
 * the sentry's sounds start only once it is alerted or killed.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	internal class SleepState : IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;

		public SleepState(
			ISentryGunModel model,
			ISentryGunSoundModel soundModel)
		{
			_model = model;
			_soundModel = soundModel;
		}

		public void Activate()
		{
			_model.StartSleep();
		}
		public void Deactivate()
		{
			_soundModel.Activate();
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
