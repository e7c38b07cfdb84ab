using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// One part of a unit's plate (its tag, an action button); the plate it lies on shows and hides
	/// it and sets it up for each new host.
	/// </summary>
	public abstract class UnitPlatePart : MonoBehaviour
	{
		private UnitPlate _plate;

		protected UnitPlate plate
		{
			get
			{
				if (_plate == null)
					_plate = GetComponentInParent<UnitPlate>();
				return _plate;
			}
		}

		/// <summary>
		/// Once, when the plate is built.
		/// </summary>
		public virtual void InitialSetup()
		{
		}

		/// <summary>
		/// For each host the plate is given.
		/// </summary>
		public virtual void Init()
		{
		}

		public void Show()
		{
			OnShow();
		}

		protected virtual void OnShow()
		{
		}

		public virtual void Hide()
		{
		}

		public virtual void Reset()
		{
		}
	}
}
