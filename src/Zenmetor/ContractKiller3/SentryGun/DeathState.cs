/*
 * Plays the sentry's death on entry, starting the model's death and the death sound; it does
 * nothing on exit and ignores every event.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	internal class DeathState : IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;

		public DeathState(
			ISentryGunModel model,
			ISentryGunSoundModel soundModel)
		{
			_model = model;
			_soundModel = soundModel;
		}

		public void Activate()
		{
			_model.StartDeath();

			_soundModel.Die();
		}
		public void Deactivate()
		{
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
