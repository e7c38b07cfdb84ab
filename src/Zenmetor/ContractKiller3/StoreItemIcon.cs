/*
 * Builds and shows an item icon under this transform. The icon is either a currency icon or a
 * prefab loaded from a path, and the code can wait for a DLC asset-bundle pack when asset bundles
 * are in use. RefreshIcon does most of the work: it clears earlier children, tries the currency
 * case, then checks the pack status. While the pack is not ready, it starts the load, shows a
 * weapon-type placeholder with a loading spinner, and enables the component so Update polls every
 * half second and retries. After a real icon is built, the onIconAvailable callback fires once and
 * is cleared. Craft parts get a category label and a puzzle overlay, and support drone weapons get
 * a tier background tint.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
using System;

using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
	public class StoreItemIcon : MonoBehaviour
	{
		const string PUZZLE_PREFAB = "GUI/Common/Prefabs/CraftPuzzle";

		/// <summary>
		/// Local position of the puzzle overlay relative to this transform.
		/// </summary>
		readonly Vector3 CRAFT_PUZZLE_POS = new Vector3(145, -18, 0);
		/// <summary>
		/// Depth set on every puzzle widget so the overlay draws above the icon.
		/// </summary>
		const int OVERLAY_DEPTH = 100;

		LoadingIndicator _loadingIndicator;
		UIElement _puzzle = null;
		Transform _tr;
		StoreItemRef _storeItem;
		EntityRef _item;
		InternedString _packId;
		string _iconPath;
		public GameObject Icon { get; private set; }
		/// <summary>
		/// Limits the polling in Update to once every 0.5 seconds.
		/// </summary>
		private DoRarely _checkCompleteDoRarely = new DoRarely();
		private bool _hideCategoryOnIcon = false;
		/// <summary>
		/// One-shot callback, cleared after RefreshIcon invokes it.
		/// </summary>
		Action<GameObject> _onIconAvailable = null;
		CurrencyIcon _currencyIcon = null;

		public void Init(StoreItemRef storeItem, Action<GameObject> onIconAvailable = null)
		{
			_storeItem = storeItem;
			_onIconAvailable = onIconAvailable;
			RefreshIcon();
		}

		public void Init(CurrencyRef curRef, Action<GameObject> onIconAvailable = null)
		{
			_storeItem = null;
			_onIconAvailable = onIconAvailable;
			RefreshIcon(curRef);
		}

		public void Init(string path, Action<GameObject> onIconAvailable = null)
		{
			_storeItem = null;
			CreateIcon(path);
			// A direct path has no pack to wait for, so the callback fires at once when the icon
			// loads and polling stays off.
			if (Icon != null)
				LangUtils.InvokeEvent(onIconAvailable, Icon.gameObject);
			enabled = false;	
		}

		/// <summary>
		/// An empty path returns at once and leaves any earlier icon and state unchanged.
		/// </summary>
		public void Init(string path, InternedString pack, EntityRef item, Action<GameObject> onIconAvailable = null)
		{
			if (string.IsNullOrEmpty(path))
				return;
			
			_storeItem = null;
			_item = item;
			_packId = pack;
			_iconPath = path;
			_onIconAvailable = onIconAvailable;
			RefreshIcon();
		}

		public void HideCategoryOnIcon(bool hide)
		{
			_hideCategoryOnIcon = hide;
		}

		/// <summary>
		/// Removing Icon also takes the CurrencyIcon component with it, so clearing the reference
		/// is enough.
		/// </summary>
		public void ClearIcon()
		{
			if (_loadingIndicator != null)
			{
				_loadingIndicator.Remove();
				_loadingIndicator = null;
			}

			if (_puzzle != null)
			{
				_puzzle.Remove();
				_puzzle = null;
			}


			if (Icon != null)
			{
				Destroy(Icon);
				Icon = null;
			}

			_currencyIcon = null;
		}

		void Awake()
		{
			_tr = transform;
		}	

		void OnDestroy()
		{
		}

		/// <summary>
		/// Update only runs while enabled, and RefreshIcon enables it only while waiting. A rebuild
		/// is retried once the pack reports UpToDate or Released.
		/// </summary>
		void Update()
		{
			if (_checkCompleteDoRarely.DoEvery(0.5f))
				if (_storeItem != null || !string.IsNullOrEmpty((string)_packId))
				{
					string packId = (string) (_storeItem == null ? _packId : _storeItem.icon_pack_id);

					if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(packId))
					{
						if (Env.dlc.dlc.GetPackStatus(packId) == DLC.AssetBundlePack.Status.UpToDate || 
							Env.dlc.dlc.GetPackStatus(packId) == DLC.AssetBundlePack.Status.Released )
							RefreshIcon();
					}
				}
		}

		/// <summary>
		/// Returns true only when a currency comes from the argument or from the store item's item.
		/// In that case Icon becomes a new CurrencyIcon object.
		/// </summary>
		bool InitCurrencyIcon(CurrencyRef currency)
		{
			if (_currencyIcon != null)
			{
				_currencyIcon.Init(null, null);
			}

			if (currency == null && _storeItem == null)
				return false;

			if (currency == null)
				currency = _storeItem.item as CurrencyRef;

			if (currency == null)
				return false;

			if (_currencyIcon == null)
			{
				Icon = new GameObject("CurrencyIcon");
				Utils.PlaceUnderAndApplyLayer(Icon, _tr);
				_currencyIcon = Icon.AddComponent<CurrencyIcon>();
			}

			_currencyIcon.Init((string)currency.id, "big");

			return true;
		}

		void RefreshIcon(CurrencyRef currency = null)
		{
			RefreshIcon(false, currency);
		}

		void RefreshIcon(bool emulateDownload, CurrencyRef currency)
		{
			// Turns polling off by default; the pending branches below turn it back on.
			enabled = emulateDownload;

            // While UI is preloading, nothing is built, but the enabled state set above still
            // applies.
            if (ScreensManager.IsPreloadingUI)
                return;

			// Tears down before rebuilding so repeated polls do not stack icons, puzzles or
			// spinners.
			ClearIcon();

			if (InitCurrencyIcon(currency))
			{
				LangUtils.InvokeEvent(_onIconAvailable, _currencyIcon.gameObject);
				_onIconAvailable = null;
				return;

			}

			// Tracks whether a final icon can be shown now. Passing emulateDownload forces the
			// placeholder branch.
			bool finished = !emulateDownload;

			string packId = (string) (_storeItem == null ? _packId : _storeItem.icon_pack_id);

			if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(packId))
			{
				DLC.AssetBundlePack.Status status = Env.dlc.dlc.GetPackStatus(packId);

				// Any status other than UpToDate counts as not ready: polling is turned on and a
				// load starts unless one is already running.
				if (status != DLC.AssetBundlePack.Status.UpToDate)
				{
					this.enabled = true;

					if (status != DLC.AssetBundlePack.Status.Loading)
						Env.dlc.dlc.Load(packId);

					finished = false;
				}
			}

			if (finished)
			{
				string path = _iconPath;

				if (_storeItem != null)
				{
					_item = _storeItem.item;
					path = _storeItem.icon_small_path;
				}

				// If there is no explicit path, a craft part's own icon path is used.
				if (string.IsNullOrEmpty(path))
				{
					var cpRef = _item as CraftPartRef;
					if (cpRef != null)
						path = cpRef.icon_path;
				}

				var icon = !string.IsNullOrEmpty(path) ? CreateIcon(path) : null;

				// A failed load is handled like a pending pack: polling stays on and the
				// placeholder with spinner is shown.
				if (icon == null)
				{
					finished = false;
					this.enabled = true;

					if (Icon != null)
					{
						Destroy(Icon);
						Icon = null;
					}
				} else {
					if (_item != null && _item is CraftPartRef && !_hideCategoryOnIcon)
					{
						var text = icon.GetComponentInChildren<LabelLocalization>();
						if (text != null)
						{
							text.nonLocalizedText = Strings.GetString((_item as CraftPartRef).lid_part_category);
							if (ScreensManager.Instance != null)
								text.fontProvider = ScreensManager.Instance.FontProvider;
							text.UpdateLocalization();
						}
					}

					AddCraftPuzzleIfNeeded();
					UpdateBGColorsIfNeeded(icon.gameObject);
				}
			}

			if (!finished)
			{
				// _item is refreshed from the store item because the finished branch may have been
				// skipped.
				if (_storeItem != null)
				{
					_item = _storeItem.item;
				}

				var weapon = Env.play.GetRelatedWeapon(_item);
				if (weapon != null)
				{
					// The placeholder is the generic icon for the related weapon's type, when
					// there is one. The spinner is added over it either way.
					CreateIcon(Env.play.GetWeaponTypeIconPath(weapon.type));
					AddCraftPuzzleIfNeeded();
				}
				
				_loadingIndicator = LoadingIndicator.Create(_tr);
				_loadingIndicator.transform.SetLocalScale(0.4f);
			}
			else
			{
				// Icon is non-null here, because finished stays true only after CreateIcon has
				// succeeded.
				LangUtils.InvokeEvent(_onIconAvailable, Icon.gameObject);
				_onIconAvailable = null;
			}
		}

		void AddCraftPuzzleIfNeeded()
		{
			// Any earlier overlay is removed first, so there is at most one puzzle at a time.
			if (_puzzle != null)
			{
				_puzzle.Remove();
				_puzzle = null;
			}

			if (_item is CraftPartRef)
			{
				if ((_item as CraftPartRef).IsWeaponPart() || _item is IClanItem || (_item as CraftPartRef).IsBodySkinPart())
				{
					_puzzle = UIElement.CreateNGUI<UIElement>(PUZZLE_PREFAB, _tr);

					foreach (var widget in _puzzle.GetComponentsInChildren<UIWidget>())
					{
						widget.depth = OVERLAY_DEPTH;
					}

					_puzzle.transform.localPosition = CRAFT_PUZZLE_POS;
				}
			}
		}

		void UpdateBGColorsIfNeeded(GameObject icon)
		{
			var sdItem = _item as SupportDroneWeaponRef;
			if (sdItem == null)
				return;

			var coloredElements = icon.GetComponent<UIColoredWidgetsGroup>();
			if (coloredElements == null)
				return;

			string color;
			// The tier comes from a substring of the id. The reference data can override the hex
			// colour; otherwise the default is used.
			if (((string)_item.id).Contains("Rare"))
				color = Env.play.reference.GetStringOrDefault("sd_weapon_rare_bg_color", "00eaff");
			else if (((string)_item.id).Contains("Uncommon"))
				color = Env.play.reference.GetStringOrDefault("sd_weapon_uncommon_bg_color", "00e18a");
			else
				color = Env.play.reference.GetStringOrDefault("sd_weapon_common_bg_color", "dadada");

			var c = NGUIText.ParseColor(color, 0);
			coloredElements.SetColor(c);
		}

		/// <summary>
		/// Replaces any current Icon. If the load fails it returns null and leaves Icon null.
		/// </summary>
		GameObject CreateIcon(string path)
		{
			if (Icon != null)
			{
				Destroy(Icon);
				Icon = null;
			}

			Icon = Utils.LoadAndInstantiate(path);

			if (Icon != null)
			{
				Utils.PlaceUnderAndApplyLayer(Icon, _tr);
			}

			return Icon;
		}
	}
}
