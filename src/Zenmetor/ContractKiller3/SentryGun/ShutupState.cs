/*
 * Final idle state: puts the model into idle on entry and otherwise does nothing; neither state
 * machine defines a transition out of it.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	internal class ShutupState : IStateImplementation
	{
		private ISentryGunModel _model;

		public ShutupState(ISentryGunModel model)
		{
			_model = model;
		}

		public void Activate()
		{
			_model.StartIdle();
		}
		public void Deactivate()
		{
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
