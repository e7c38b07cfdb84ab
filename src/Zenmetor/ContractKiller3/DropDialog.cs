/*
 * Shows a modal list of dropped items in a horizontally scrolling grid with progress dots. The
 * DropRef overload sorts drops by priority and keeps one entry per underlying item, then hands the
 * result to the StoreItemRef overload with counts hidden. That overload builds the dialog, fills
 * one DropItemPlate per item, stores the close callback and picks an OK or Claim button label.
 * Closing invokes the callback before Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DropDialog : ModalDialogContent {
		
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/DropDialog";

		public LabelLocalization Title;
		public LabelLocalization ButtonLabel;
		public UIGrid Grid;
		public UIScrollView ScrollView;
		public NGUIControlsLibrary.ProgressDotsControl DotsControl;
		public int DotsAmount;

		private Action _onClose;
		
		
		
		public override bool IsScaleAnimationEnabled()
		{
			// this fixes strange previous closing dialog animation bug 
			// where two drop dialogs with different items were opened in a row
			return false; 
		}
		
		public static DropDialog Create(
			IEnumerable<Model.DropRef> dropItems,
			string title,
			Action onClose)
		{
			// GroupBy keeps groups in first-seen order and elements in source order, so g.First()
			// is the highest-priority drop of each item. The query is deferred and re-runs each
			// time Fill enumerates it.
			var droppedItems = from i in dropItems orderby GetItemPriority(i) descending select i
						 into i
						 group i by i.storeItem.item
						 into g
						 select g.First().storeItem;

			return Create(droppedItems, false, title, onClose);
		}

		public static DropDialog Create(
			IEnumerable<Model.StoreItemRef> dropItems,
			bool showCount,
			string title,
			Action onClose)
		{
			var result = ModalDialog.CreateFrom(RESOURCE_PATH) as DropDialog;
			result.Title.nonLocalizedText = title;
			result.Fill(dropItems, showCount);
			result._onClose = onClose;
			result.Init();
			result.ButtonLabel.nonLocalizedText = !showCount ? Zenmetor.Localization.Strings.GetString("LID_OK") : Zenmetor.Localization.Strings.GetString("LID_CLAIM");
			return result;
		}

		void Fill(IEnumerable<Model.StoreItemRef> dropItems, bool showCount)
		{
			// Integer division: 7 items give 7 / 3 + 2 = 4 dots.
			DotsControl.Create(dropItems.Count() / 3 + 2);

			DotsControl.gameObject.SetActive(dropItems.Count() > 3);

			// More than three plates scroll, so content is left-pivoted and the dots are shown;
			// three or fewer are centered with no dots.
			bool manyItemsCase = dropItems.Count() > 3;

			ScrollView.contentPivot = manyItemsCase ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
			Grid.pivot = manyItemsCase ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;

			foreach (var item in dropItems)
			{
				var plate = DropItemPlate.Create();
				Utils.PlaceUnderAndApplyLayer(plate.gameObject, Grid.transform);

				plate.Init(item, showCount);
				// Lets drags that start on a plate scroll the view.
				plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
			}

			// Grid layout runs once after all plates exist, then the scroll view is reset to match
			// it.
			Grid.Reposition();
			ScrollView.ResetPosition();

		}

		static float GetItemPriority(Model.DropRef item)
		{
			float weaponPriority = 0;
			if (Env.play.GetRelatedWeapon(item.storeItem) != null)
				weaponPriority++;

			// A weapon-related item adds 10, and weight w adds 1/(w+1). For example, a weapon with
			// weight 3 scores 10.25, which beats a non-weapon with weight 0 at 1.0.
			float itemPriority = 1.0f / (item.Get_weight() + 1);
			return weaponPriority * 10 + itemPriority;
		}

		public void OnScrollValueChange()
		{
			DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
		}

		public void OnCloseTapped()
		{
			LangUtils.InvokeEvent(_onClose);
			Destroy();
		}
		
		void Update()
		{
			if(Env.isDD)
			{
				// Polled each frame; the flag is cleared after closing, so one set closes one
				// dialog.
				OnCloseTapped();
				Env.isDD = false;
			}
		}
	}
}
