/*
 * Latches true when any unit-died message arrives, until Reset or the next Init.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Destructible;

namespace SS
{
	public class Condition_AnyUnitDied : Condition, Message.ISubscriber, MessageUnitDied.ISubscriber
	{
		private bool _unitDied;
		
		public Condition_AnyUnitDied() {}

		public override void Init()
		{
			base.Init();
			
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
			_unitDied = false;
		}

		public override void Release()
		{
			GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
			
			base.Release();
		}

		/// <summary>
		/// The unit, weapon and hit target are ignored; any death sets the flag.
		/// </summary>
		public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
		{
			_unitDied = true;
		}

		public override bool Succeeded()
		{
			return _unitDied;
		}

		public override void Reset()
		{
			_unitDied = false;
		}
	}
}
