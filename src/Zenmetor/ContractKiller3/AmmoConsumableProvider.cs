using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Ammo taken from the player's stock of a consumable item: each shot consumes one item. With
	/// a clip, a reload loads as many items as the clip holds and the stock has; with no clip the
	/// whole stock is at hand. An infinite provider never runs dry and consumes nothing.
	/// </summary>
	public class AmmoConsumableProvider : IAmmoProvider
	{
		public event Action lowAmmoEvent;

		public long ammoCurrent { get { return _noClip ? Stock() : _clip; } }
		public long ammoCapacity { get { return _noClip ? Stock() : _capacity; } }

		private readonly long _capacity;
		private readonly bool _infinite;
		private readonly bool _noClip;
		private readonly CountableItemType _itemType;
		private long _clip;

		public AmmoConsumableProvider(long capacity, bool infinite, bool noClip, CountableItemType itemType)
		{
			_capacity = capacity;
			_infinite = infinite;
			_noClip = noClip;
			_itemType = itemType;
			Reload();
		}

		public void DecreaseAmmo(long count)
		{
			if (_infinite || ammoCurrent <= 0)
				return;
			count = Math.Min(count, ammoCurrent);
			for (long i = 0; i < count; i++)
				GameplayController.ConsumeItem(CountableItem.id(_itemType));
			if (!_noClip)
				_clip -= count;
			if (ammoCurrent == 0 && lowAmmoEvent != null)
				lowAmmoEvent();
		}

		public void Reload()
		{
			_clip = Math.Min(_capacity, Stock());
		}

		public bool AnyAmmoLeft()
		{
			return _infinite || ammoCurrent > 0;
		}

		private long Stock()
		{
			return Env.play.rules.GetAmount(_itemType);
		}
	}
}
