/*
 * Shows a prefab icon instantiated from a resource path, with a loading indicator while the asset
 * bundle pack holding it is downloaded. Init records the path and pack and calls RefreshIcon,
 * which starts or waits for the pack load before instantiating. While _packIdToLoad is set, Update
 * polls the pack status every half second and retries RefreshIcon once the pack is up to date or
 * not found. A successful instantiation clears _packIdToLoad and hides the indicator.
 */
using DLC;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CktvStoreItemIcon : MonoBehaviour
    {
        public GameObject loadingIndicator;
        public GameObject loadingIcon;

        private Transform _tr;
        private string _packIdToLoad;
        private string _iconPath;
        private string _prevIconPath;

        private readonly DoRarely _checkCompleteDoRarely = new DoRarely();


        /// <summary>
        /// Returns early when an icon exists and _prevIconPath already equals the path. An empty
        /// path clears the icon and leaves the loading indicator on.
        /// </summary>
        public void Init(string iconPath, string packId)
        {
            _iconPath = iconPath;
            _packIdToLoad = packId;
            if (string.IsNullOrEmpty(iconPath))
            {
                DestroyOldIcon();
                ShowOrHideLoadingIndicator(true);
                _packIdToLoad = null;
                _prevIconPath = _iconPath = null;
                return;
            }
            if (_icon != null && _prevIconPath == _iconPath)
            {
                _packIdToLoad = null;
                return;
            }
            _prevIconPath = _iconPath;

            RefreshIcon();
        }

        private void Awake()
        {
            _tr = transform;
        }

        private void Update()
        {
            if (string.IsNullOrEmpty(_packIdToLoad) // Skip if not loading
                || !_checkCompleteDoRarely.DoEvery(0.5f)) // Nothing to do at this frame
                return;
            // Once in 0.5f ...
            if (!Env.props.UseAssetBundles || string.IsNullOrEmpty(_packIdToLoad))
            {
                return;
            }
            var status = Env.dlc.dlc.GetPackStatus(_packIdToLoad);
            if (status == AssetBundlePack.Status.UpToDate || status == AssetBundlePack.Status.NotFound)
            {
                RefreshIcon(); // Now we should be able to load it...
            }
        }

        private void OnDisable()
        {
            // important: in case we loaded completely, 
            // and then closed the dialog and showed it once again.
            // don't show the spinner
            ShowOrHideLoadingIndicator(false);
        }


        private GameObject _icon { get; set; }

        /// <summary>
        /// Destroys the old icon and shows the indicator first, and stops there while UI is
        /// preloading. With asset bundles, a loading pack makes it wait; any status other than up
        /// to date, not found or loading starts a load, and Update retries later. A null
        /// instantiation keeps both the indicator and _packIdToLoad.
        /// </summary>
        private void RefreshIcon()
        {
            ShowOrHideLoadingIndicator(true);
            DestroyOldIcon();

            if (ScreensManager.IsPreloadingUI)
            {
                return;
            }

            if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(_packIdToLoad))
            {
                switch (Env.dlc.dlc.GetPackStatus(_packIdToLoad))
                {
                    case AssetBundlePack.Status.UpToDate:
                    case AssetBundlePack.Status.NotFound:
                        break;
                    case AssetBundlePack.Status.Loading:
                        return;
                    default:
                        Env.dlc.dlc.Load(_packIdToLoad);
                        return;
                }
            }

            // assume it was loaded
            _icon = Utils.LoadAndInstantiate(_iconPath);

            if (_icon == null)
            {
                return;
            }
            Utils.PlaceUnderAndApplyLayer(_icon, _tr);
            ShowOrHideLoadingIndicator(false);
            _packIdToLoad = null;
        }

        private void ShowOrHideLoadingIndicator(bool show)
        {
            loadingIndicator.SetActive(show);
            loadingIcon.SetActive(show);
        }

        /// <summary>
        /// Also forgets _prevIconPath, so the next Init with any path rebuilds the icon.
        /// </summary>
        private void DestroyOldIcon()
        {
            if (_icon == null)
            {
                return;
            }

            Destroy(_icon);
            _icon = null;
            _prevIconPath = null;
        }
    }
}
