/*
 * Compact trap plate showing an icon and a level supplied by the caller, with a shadow at level 0.
 * Awake registers a hint handler, and the hint shows the store item's localised text anchored to
 * the returned widget.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TrapItemShortPage : UIElement
	{
		public StoreItemIcon trapIcon;
		public LabelLocalization level;
		public GameObject shadow;

		private UIWidget _colliderWidget;
		string _hintLid;

		public static TrapItemShortPage Create ()
		{
			return Create<TrapItemShortPage>("GUI/Menu/Prefabs/TrapsPlateShort");
		}
		
		void Awake()
		{
		    // The handler is bound by method name, so renaming OnHint requires no change here
		    // because nameof is used.
		    _colliderWidget = HintForUIElement.AddHintHelper(this, nameof(OnHint));
		}

		public void Init(StoreItemRef trapStoreItemRef, int trapLevel)
		{
			_hintLid = trapStoreItemRef.lid;

			UIUtil.InitItemIconWithStoreItem (trapIcon, trapStoreItemRef);
			level.nonLocalizedText = Localization.Strings.GetStringFormat ("LID_LEVEL_FORMAT", UIUtil.ToShortString(trapLevel));
			shadow.SetActive (trapLevel == 0);
		}

		private void OnHint()
		{
			HintForUIElement.ShowHint(_colliderWidget, _hintLid, false, 20);
		}
	}
}
