/*
 * Builds and runs the modal that announces a newly acquired weapon, with an optional share action.
 * Create fills the labels, stars and share button from the weapon and its store item, then calls
 * RefreshIcon. If the icon's asset pack is not ready, RefreshIcon starts loading it and shows a
 * spinner, and Update polls the pack until RefreshIcon can place the icon. Share and Continue both
 * report to the onComplete callback and destroy the dialog. DestroyContent then opens the store on
 * the weapon's category.
 */
using System;
using System.Linq;
using DLC;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Facebook;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Facebook {
public class NewWeaponDialog : ModalDialogContent {
    const string RESOURCE_PATH = "GUI/Menu/Prefabs/Facebook/NewWeaponDialog";
    const string LOADING_INDICATOR_PREFAB = "GUI/Common/Prefabs/LoadingIndicator";
    public LabelLocalization weaponTitle;
    public UILabel weaponCurrentPower;
    public UILabel weaponMaxPower;
    public ItemStarsPlate stars;
    public UITexture weaponTexture;
    public GameObject buttons;
    public GameObject logo;
    public GameObject shareButton;
    public Transform loadingIndicator;
    Texture2D _screenshot;
    bool _sharing;
    Story _story;
    PlayerWeaponRef _weapon;
    string _packId;
    Action<bool> _onComplete;
    UIElement _loadingIndicator;
    DoRarely _checkCompleteDoRarely = new DoRarely();
    bool _iconDownloaded;

    /// <summary>
    /// Returns null without invoking onComplete while a tutorial blocks dialogs; every other
    /// failure path invokes onComplete(false).
    /// </summary>
    public static NewWeaponDialog Create(PlayerWeaponRef weapon, Action<bool> onComplete) {
        if (TutorialProps.AnyDialogsBlockedByTutorialInProgress)
            return null;

        NewWeaponDialog dlg = null;
        // A null story is allowed; it only hides the share button.
        var story = ShareAdapter.ShareWeapon(weapon);
        try {
            var storeItem = Env.play.GetStoreItemFor(weapon);
            if (storeItem == null)
                throw new InvalidOperationException(string.Format("store item not found for weapon {0}", weapon.id));

            dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as NewWeaponDialog;
            dlg._weapon = weapon;
            dlg.logo.SetActive(false);
            dlg._onComplete = onComplete;
            dlg._story = story;
            dlg._packId = storeItem.Get_icon_pack_id();
            dlg._iconDownloaded = false;

            dlg.weaponTitle.nonLocalizedText = Strings.GetString(weapon.lid);
            dlg.weaponMaxPower.text = UIUtil.ToShortString(Env.play.GetMaxWeaponPower(weapon));
            dlg.weaponCurrentPower.text = string.Format("{0}/", UIUtil.ToShortString(weapon.power));
            dlg.shareButton.SetActive(story != null);
            dlg.stars.SetCount(weapon);
            dlg.RefreshIcon();

            dlg.Init();
            return dlg;
        } catch (Exception e) {
            Zenmetor.Crittercism.Crittercism.LogHandledException(e);
            Destroy(dlg);
        }

        onComplete.InvokeEvent( false );
        return null;
    }

    /// <summary>
    /// Decides whether the icon can be shown now. Without asset bundles or a pack id it proceeds at
    /// once. UpToDate proceeds, Loading waits, and any other status starts a load and waits. On
    /// success it removes the spinner, instantiates the store icon prefab, copies its texture into
    /// weaponTexture and destroys the temporary instance.
    /// </summary>
    void RefreshIcon() {
        var ok = true;
        if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(_packId)) {
            var packStatus = Env.dlc.dlc.GetPackStatus(_packId);
            switch (packStatus) {
                case AssetBundlePack.Status.UpToDate:
                    break;
                case AssetBundlePack.Status.Loading:
                    ok = false;
                    break;
                default:
                    Env.dlc.dlc.Load(_packId);
                    ok = false;
                    break;
            }
        }

        if (ok) {
            // Set before loading, so Update stops polling even if the icon load below throws.
            _iconDownloaded = true;
            GameObject icon = null;
            if (_loadingIndicator != null) {
                _loadingIndicator.Remove();
                _loadingIndicator = null;
            }

            try {		
                var storeItem = Env.play.GetStoreItemFor(_weapon);
                var storePath = storeItem.Get_icon_small_path();
                icon = Utils.LoadAndInstantiate(storePath);
                if (icon == null)
                    throw new InvalidOperationException(
                        string.Format("store item icon is null. store item {0}. icon path {1}", storeItem.id,
                            storePath));
                var itemTexture = icon.GetComponentInChildren<UITexture>();
                if (itemTexture == null)
                    throw new InvalidOperationException(string.Format("store item icon texture not found. store item {0}.", storeItem.id));

                var iconSize = new Vector2(weaponTexture.width, weaponTexture.height);
                var iconTextureSize = new Vector2(itemTexture.width, itemTexture.height);

                weaponTexture.mainTexture = itemTexture.mainTexture;
                // Fits the source texture into the slot without distortion. The factor passed on
                // is slot width over texture width; for example, a 200-wide slot and a 100-wide
                // texture give 2.
                var adaptedSize = Utils.AdaptSizePreservingAspect(iconTextureSize, iconSize.x, iconSize.y);
                weaponTexture.width = (int)adaptedSize.x;
                weaponTexture.height = (int)adaptedSize.y;
                var factor = iconSize.x / iconTextureSize.x;
                UIUtil.ModifyPlayerWeaponStoreIcon(_weapon.effectRef,weaponTexture.gameObject,weaponTexture.gameObject, null, false, factor);
                Destroy(icon);
            } catch (Exception) {
                Destroy(icon);
            }
        } else if (_loadingIndicator == null) {
            // The first call without a ready pack creates the indicator; it is
            // removed only when the icon is shown.
            _loadingIndicator = UIElement.CreateNGUI<UIElement>(LOADING_INDICATOR_PREFAB, loadingIndicator);
            _loadingIndicator.transform.SetLocalScale(1.2f);
        }
    }

    public void OnShareClicked() {
        // Blocks repeated clicks until the share callback clears the flag.
        if (_sharing)
            return;
        _sharing = true;
        Share();
    }

    public void OnContinueClicked() {
        // Continuing reports that nothing was shared.
        _onComplete.InvokeEvent( false );
        Destroy();
    }

    public override void DestroyContent() {
        base.DestroyContent();
        //If the category is already displayed - select the weapon. Otherwise try to discover the category and open it
        var storeItem = Env.play.rules.GetStoreItemOf(_weapon.id);
        // Each early return leaves the player on the current screen.
        if (storeItem == null) return;
        var category = Env.play.GetItemCategory(storeItem);
        if (category == null) return;
        var screen = ScreensManager.Instance.GetCurrentScreen() as StoreScreen;
        // Nothing to do if the store is already showing this category.
        if (screen != null && StoreScreen.displaySettings.categoryId == category.id) return;
        var categoriesId = new InternedString[]
        {
            "assault",
            "sniper",
            "heavy",
            "tesla"
        };
        if (!categoriesId.Contains(category.id))
        {
            //Several store entries may refer to the same item; pick the first one that belongs to one of the weapon categories above
            var itemId = (string)storeItem.item.id;
            var allWeaponEntities = Env.play.rules.reference.GetAll<StoreItemRef>().FindAll(s => s.item.id == itemId);
            // With fewer than two entries there is no alternative entry to look through.
            if (allWeaponEntities == null || allWeaponEntities.Count < 2) return;
            category = null;
            foreach (var weaponInfo in allWeaponEntities)
            {
                if (!categoriesId.Contains(weaponInfo.Get_category_id())) continue;
                category = Env.play.GetItemCategory(weaponInfo);
                storeItem = weaponInfo;
                break;
            }
            if (category == null) return;
        }

        // The first callback picks the default category before the switch; the second selects the
        // weapon's entry once the store has updated.
        ScreensManager.Instance.SwitchTo<StoreScreen>(
            s => {
                StoreScreen.SetupAsDefault((string)category.id);
            },
            s => {
                s.SelectStoreItemAfterUpdate(storeItem.id);
            }
        );
    }

    public void Share() {
        DialogWait.ShowModal();
        // On error the dialog stays open and _sharing is reset so the player can retry; on success
        // it reports true and closes.
        Env.fb.Share(_story, err => {
            DialogWait.HideModal();
            if (err == null) {
                _onComplete.InvokeEvent( true );
                Destroy();
            }
            _sharing = false;
        });
    }

    /// <summary>
    /// At the interval given to DoEvery, while a pack id exists and the icon is not yet shown,
    /// rechecks the pack and calls RefreshIcon once the pack is UpToDate or NotExists.
    /// </summary>
    void Update() {
        if (_checkCompleteDoRarely.DoEvery(0.5f)) {
            if (!string.IsNullOrEmpty(_packId) && !_iconDownloaded) {
                if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(_packId)) {
                    var packStatus = Env.dlc.dlc.GetPackStatus(_packId);
                    if (packStatus == AssetBundlePack.Status.UpToDate || packStatus == AssetBundlePack.Status.NotExists)
                        RefreshIcon();
                }
            }
        }
    }
}
}
