/*
 * Latches true once any unit reports entering the alert state, and stays true until Reset or the
 * next Init.
 */
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Condition_AlertStateActive : Condition, Message.ISubscriber, MessageUnitAlertStateActivated.ISubscriber
	{
		private bool _alertStateActive;
		
		public Condition_AlertStateActive() {}

		public override void Init()
		{
			base.Init();
			
			// The subscription lasts from Init until Release; a message that arrives before Init
			// is missed.
			GameMessenger.Get<MessageUnitAlertStateActivated>().Subscribe(this);
			_alertStateActive = false;
		}

		public override void Release()
		{
			GameMessenger.Get<MessageUnitAlertStateActivated>().Unsubscribe(this);
			
			base.Release();
		}

		/// <summary>
		/// The unit is not checked: any unit's alert sets the flag.
		/// </summary>
		public void OnUnitAlertStateActivated(Unit unit)
		{
			_alertStateActive = true;
		}

		public override bool Succeeded()
		{
			return _alertStateActive;
		}

		public override void Reset()
		{
			_alertStateActive = false;
		}
	}
}
