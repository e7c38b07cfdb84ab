using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentRobo : StoreScreenContent
	{
		/// <summary>
		/// Data source of the robot page: the live robot data, or a dummy set in the editor.
		/// </summary>
		public interface IInfoProvider
		{
			event System.Action itemChanged;

			IStoreItemPriceInfoProvider GetItemPrice();
			string GetItemName();
			bool IsItemLocked();
			long GetItemPower();
			long GetItemMaxPower();
			float GetItemTier();
			GameObject GetItemIconPrefab();
			string GetAbilityDescription();
			long GetPartsCount();
			long GetRequiredPartsCountForEvolve();
			void Upgrade(string currency);
			void Redirect();
		}

		public LabelLocalization ItemName;
		public LabelLocalization PowerLabel;
		public LabelLocalization TierLabel;
		public LabelLocalization PartsLabel;
		public LabelLocalization AbilityLabel;
		public GameObject LockedBlock;
		public Transform IconContainer;

		private IInfoProvider _infoProvider;

		/// <summary>
		/// Handles robots that are not marked as coming soon.
		/// </summary>
		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem.item is RobotRef && !storeItem.Get_coming_soon();
		}

		public void SetInfoProvider(IInfoProvider infoProvider)
		{
			if (_infoProvider != null)
				_infoProvider.itemChanged -= Refresh;
			_infoProvider = infoProvider;
			_infoProvider.itemChanged += Refresh;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			// A dummy provider set in the editor is kept; otherwise the live data of the shown robot is used.
			if (!(_infoProvider is DummyStoreInfoProviderAbstract))
			{
				var provider = new RobotStoreInfoProvider();
				provider.Init(storeItem);
				SetInfoProvider(provider);
			}

			IconContainer.DestroyChildren();
			GameObject iconPrefab = _infoProvider.GetItemIconPrefab();
			if (iconPrefab != null)
				((GameObject)Instantiate(iconPrefab)).PlaceUnder(IconContainer);
			OnRefresh();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			IconContainer.DestroyChildren();
		}

		protected override void OnRefresh()
		{
			base.OnRefresh();

			if (_infoProvider == null)
				return;
			ItemName.nonLocalizedText = _infoProvider.GetItemName();
			PowerLabel.nonLocalizedText = _infoProvider.GetItemPower() + "/" + _infoProvider.GetItemMaxPower();
			TierLabel.nonLocalizedText = _infoProvider.GetItemTier().ToString();
			PartsLabel.nonLocalizedText = _infoProvider.GetPartsCount() + "/" + _infoProvider.GetRequiredPartsCountForEvolve();
			AbilityLabel.nonLocalizedText = _infoProvider.GetAbilityDescription();
			LockedBlock.SetActive(_infoProvider.IsItemLocked());
			// The evolve is bought with the buy buttons; a robot with no next evolve has none.
			if (_infoProvider.GetItemPrice() != null)
				GenerateBuyButtons(_infoProvider.GetItemPrice());
			else
				HideBuyButtons();
		}

		protected override void OnBuy(string currency, long price)
		{
			_infoProvider.Upgrade(currency);
		}

		/// <summary>
		/// Called by the redirect button.
		/// </summary>
		public void OnRedirectPressed()
		{
			_infoProvider.Redirect();
		}
	}
}
