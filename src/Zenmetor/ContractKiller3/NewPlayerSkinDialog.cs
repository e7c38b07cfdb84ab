/*
 * Announces a newly obtained player skin, with an optional share button. After it closes, the
 * store opens on the body-skin category. Create fills the texts from the skin and its store item,
 * then loads the skin's banner image. When that image lives in an asset-bundle pack that is not
 * ready, a spinner is shown and Update re-checks the pack every half second. Any failure during
 * Create is logged, and the caller is told false instead of getting a dialog.
 */
using System;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Crittercism;
using Zenmetor.Facebook;
using UnityEngine;
using DLC;

namespace Zenmetor.ContractKiller3
{
	public class NewPlayerSkinDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Facebook/NewPlayerSkinDialog";

		private const string LOADING_INDICATOR_PREFAB = "GUI/Common/Prefabs/LoadingIndicator";

		public LabelLocalization skinTitle;

		public LabelLocalization skinDescription;

		public UITexture skinTexture;

		public GameObject shareButton;

		public Transform loadingIndicator;

		/// <summary>
		/// Set while a share request is pending, so repeated clicks do not send duplicate shares.
		/// </summary>
		private bool _sharing;

		private DoRarely _checkCompleteDoRarely = new DoRarely();

		private Action<bool> _onComplete;

		private Story _story;

		private StoreItemRef _skin;

		private string _packId;

		private string _prefabPath;

		/// <summary>
		/// Once true, Update stops polling the pack, even if loading the banner failed.
		/// </summary>
		private bool _iconDownloaded;

		private UIElement _loadingIndicator;

		private static Action<StoreScreen> chs;

		public static NewPlayerSkinDialog Create(PlayerBodySkinRef skin, Action<bool> onComplete)
		{
			GameObject gameObject = null;
			NewPlayerSkinDialog newPlayerSkinDialog = null;
			try
			{
				Story story = ShareAdapter.SharePlayerSkin(skin);
				newPlayerSkinDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NewPlayerSkinDialog;
				newPlayerSkinDialog._onComplete = onComplete;
				newPlayerSkinDialog._story = story;
				// With no story to share, the share button is hidden.
				newPlayerSkinDialog.shareButton.SetActive(story != null);
				StoreItemRef storeItemFor = Env.play.GetStoreItemFor(skin);
				newPlayerSkinDialog.skinTitle.nonLocalizedText = Zenmetor.Localization.Strings.GetString(storeItemFor.lid);
				newPlayerSkinDialog.skinDescription.nonLocalizedText = Zenmetor.Localization.Strings.GetString(skin.lid_description);
				newPlayerSkinDialog._skin = storeItemFor;
				newPlayerSkinDialog._packId = (string)skin.pack_id;
				newPlayerSkinDialog._iconDownloaded = false;
				newPlayerSkinDialog._prefabPath = skin.storeBannerPrefab;
				newPlayerSkinDialog.RefreshIcon();
				newPlayerSkinDialog.Init();
				return newPlayerSkinDialog;
			}
			catch (Exception e)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(e);
				UnityEngine.Object.Destroy(newPlayerSkinDialog);
			}
			finally
			{
				UnityEngine.Object.Destroy(gameObject);
			}
			LangUtils.InvokeEvent(onComplete, false);
			return null;
		}

		public override void DestroyContent()
		{
			base.DestroyContent();
			StoreScreen storeScreen = ScreensManager.Instance.GetCurrentScreen() as StoreScreen;
			// If the store is already showing the body-skin category, no navigation is needed.
			if ((bool)storeScreen && StoreScreen.displaySettings.categoryId == "body_skin")
			{
				return;
			}
			// The first delegate sets the store up for the body-skin category. The second selects
			// this skin once the store has updated.
			ScreensManager.Instance.SwitchTo(delegate(StoreScreen s)
			{
				StoreScreen.SetupAsDefault("body_skin");
			}, delegate(StoreScreen s)
			{
				s.SelectStoreItemAfterUpdate(_skin.id);
			});
		}

		public void OnShareClicked()
		{
			if (!_sharing)
			{
				_sharing = true;
				DialogWait.ShowModal();
				Env.fb.Share(_story, delegate(SDKError err)
				{
					DialogWait.HideModal();
					// On success the caller gets true and the dialog closes. On error it stays
					// open, and clearing _sharing allows a retry.
					if (err == null)
					{
						LangUtils.InvokeEvent(_onComplete, true);
						Destroy();
					}
					_sharing = false;
				});
			}
		}

		private void RefreshIcon()
		{
			bool loadIcon = true;
			// Without asset bundles, or for a skin with no pack, the banner is loaded directly.
			if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(_packId))
			{
				switch (Env.dlc.dlc.GetPackStatus(_packId))
				{
				case AssetBundlePack.Status.UpToDate:
					break;
				case AssetBundlePack.Status.Loading:
					loadIcon = false;
					break;
				// Any other pack status starts a download and waits for it, like Loading does.
				default:
					Env.dlc.dlc.Load(_packId);
					loadIcon = false;
					break;
				}
			}
			if (loadIcon)
			{
				// The flag is set before the load so Update stops retrying, even if the load
				// throws below.
				_iconDownloaded = true;
				GameObject banner = null;
				if (_loadingIndicator != null)
				{
					_loadingIndicator.Remove();
					_loadingIndicator = null;
				}
				try
				{
					banner = Utils.LoadAndInstantiate(_prefabPath);
					if (banner == null)
					{
						throw new InvalidOperationException(string.Format("store item icon is null. store item {0}. icon path {1}", _skin.id, _prefabPath));
					}
					UITexture componentInChildren = banner.GetComponentInChildren<UITexture>();
					if (componentInChildren == null)
					{
						throw new InvalidOperationException(string.Format("store item icon texture not found. store item {0}.", _skin.id));
					}
					Vector2 slotSize = new Vector2(skinTexture.width, skinTexture.height);
					Vector2 bannerSize = new Vector2(componentInChildren.width, componentInChildren.height);
					skinTexture.mainTexture = componentInChildren.mainTexture;
					// The banner's texture is scaled to fit the slot while keeping its aspect
					// ratio.
					Vector2 fittedSize = Utils.AdaptSizePreservingAspect(bannerSize, slotSize.x, slotSize.y);
					skinTexture.width = (int)fittedSize.x;
					skinTexture.height = (int)fittedSize.y;
					UnityEngine.Object.Destroy(banner);
				}
				catch (Exception)
				{
					UnityEngine.Object.Destroy(banner);
				}
			}
			else
			{
				// The spinner is parented under the loadingIndicator transform and is removed when
				// the banner loads.
				_loadingIndicator = UIElement.CreateNGUI<UIElement>("GUI/Common/Prefabs/LoadingIndicator", loadingIndicator);
				_loadingIndicator.transform.SetLocalScale(1.2f);
			}
		}

		private void Update()
		{
			// Every 0.5 s, while the icon is still missing, this re-runs RefreshIcon. UpToDate
			// lets the banner load. NotDownloaded makes RefreshIcon start the pack download again.
			if (_checkCompleteDoRarely.DoEvery(0.5f) && !string.IsNullOrEmpty(_packId) && !_iconDownloaded && Env.props.UseAssetBundles && !string.IsNullOrEmpty(_packId) && (Env.dlc.dlc.GetPackStatus(_packId) == AssetBundlePack.Status.UpToDate || Env.dlc.dlc.GetPackStatus(_packId) == AssetBundlePack.Status.NotDownloaded))
			{
				RefreshIcon();
			}
		}
	}
}
