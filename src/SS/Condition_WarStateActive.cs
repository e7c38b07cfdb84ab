/*
 * Latches true when any unit reports entering the war state, until Reset or the next Init.
 */
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Condition_WarStateActive : Condition, Message.ISubscriber, MessageUnitWarStateActivated.ISubscriber
	{
		private bool _warStateActive;
		
		public Condition_WarStateActive() {}

		public override void Init()
		{
			base.Init();
			
			// The subscription lasts from Init until Release; earlier messages are missed.
			GameMessenger.Get<MessageUnitWarStateActivated>().Subscribe(this);
			_warStateActive = false;
		}

		public override void Release()
		{
			GameMessenger.Get<MessageUnitWarStateActivated>().Unsubscribe(this);
			
			base.Release();
		}

		public void OnUnitWarStateActivated()
		{
			_warStateActive = true;
		}

		public override bool Succeeded()
		{
			return _warStateActive;
		}

		public override void Reset()
		{
			_warStateActive = false;
		}
	}
}
