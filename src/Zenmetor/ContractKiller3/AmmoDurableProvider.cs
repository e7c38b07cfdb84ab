using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A clip: shots take rounds from it and a reload fills it again. When it runs dry,
	/// lowAmmoEvent tells the shooter to reload. An infinite clip never runs dry.
	/// </summary>
	public class AmmoDurableProvider : IAmmoProvider
	{
		public event Action lowAmmoEvent;

		public long ammoCurrent { get; private set; }
		public long ammoCapacity { get; private set; }

		private readonly bool _infinite;

		public AmmoDurableProvider(long capacity, bool infinite)
		{
			ammoCapacity = capacity;
			ammoCurrent = capacity;
			_infinite = infinite;
		}

		public void DecreaseAmmo(long count)
		{
			if (_infinite || ammoCurrent <= 0)
				return;
			ammoCurrent = Math.Max(0, ammoCurrent - count);
			if (ammoCurrent == 0 && lowAmmoEvent != null)
				lowAmmoEvent();
		}

		public void Reload()
		{
			ammoCurrent = ammoCapacity;
		}

		public bool AnyAmmoLeft()
		{
			return _infinite || ammoCurrent > 0;
		}
	}
}
