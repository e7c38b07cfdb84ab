/*
 * Shows how many crafting parts of a store item the player has, as a label and a slider that
 * animate from an earlier count to the current one. Init hides the plate unless the item can be
 * crafted. Fill then reads the counts, clamps them and passes them to ChangeProgress and
 * ChangeInfo, which run the slider and text animations after the same delay.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 
{
	public class CraftProgressPlate: MonoBehaviour
	{
		public const string PREFAB_PATH = "GUI/Menu/Prefabs/CraftProgressPlate";

		public LabelLocalization Label;
		public UISlider Slider;

		private const string DEFAULT_BASE_TEXT_LID = "LID_CRAFT_PARTS_FOUND";

		private StoreItemRef _item;
		private Action _cheatAction;
		private float _delay = 0.3f;
		private float _duration = 1.2f;

		public static CraftProgressPlate Create(Transform parent) 
		{
			var obj = Utils.LoadAndInstantiate(PREFAB_PATH);
			Utils.PlaceUnderAndApplyLayer(obj, parent);

			return obj.GetComponent<CraftProgressPlate>();
		}
		
		private void Awake()
		{
			Slider.value = 0;
		}

		public void Init(StoreItemRef item)
		{
			Init(item, 0);
		}
		
		/// <summary>
		/// addedParts is the number of parts just gained, and the animation runs from the count
		/// before them to the count now.
		/// </summary>
		public void Init(StoreItemRef item, long addedParts)
		{
			_item = item;

            bool visible = item != null && Env.store.CanBeCrafted(item);
			this.gameObject.SetActive(visible);

			if (visible)
			{
				Fill(addedParts);
			}
		}

		/// <summary>
		/// baseText takes the count as {0} and the total as {1}. Equal counts set the text at once;
		/// otherwise a new count animation component is added on every call.
		/// </summary>
		public void ChangeInfo(string baseText, long from, long to, long total)
		{
            if (from == to)
            {
                Label.nonLocalizedText = string.Format(baseText, from, total);
                return;
            }

			var animaionCountText = Label.gameObject.AddComponent<UIAnimationCountText>();
			animaionCountText.Setup((float)from, (float)to, _delay, _duration,
	            Interpolators.EasingType.Linear,
	            				i => string.Format(baseText, Mathf.RoundToInt(i), total));
            animaionCountText.SetSkipFrame(3);
            animaionCountText.ForcePlay();
        }

		public void SetCheatAction(Action action)
		{
		}

		public void UpdateWithCount(long current, long max)
		{
			ChangeProgress(current / (float)max);
			ChangeInfo(Strings.GetString(DEFAULT_BASE_TEXT_LID), current, current, max);
		}

		public void ChangeProgress(float to) 
		{
			ChangeProgress(Slider.value, to);
		}

		public void ChangeProgress(float from, float to) 
		{
			Slider.value = from;
			// The foreground is hidden when the target progress is zero or below.
			Slider.foregroundWidget.gameObject.SetActive(to > 0);

			// Reuses any float animation already on the slider, which drives the slider field
			// named by the string value.
			var anim = NGUITools.AddMissingComponent<UIAnimationCustomFieldFloat>(Slider.gameObject);
			anim.from = from;
			anim.to = to;
			anim.component = Slider;
			anim.field =  "value";
			anim.easingType = Interpolators.EasingType.CircularOut;
			anim.duration = _duration;
            anim.delayAfterStart = _delay;
            anim.skipFramesAfterStart = 3;

            anim.Play();
		}

		private void Fill(long addedParts)
		{
			long availableParts = Env.play.GetAvailableIngredientsCount(_item.craftRecipe);
			int sumParts = Env.play.GetSumIngedientsCount(_item.craftRecipe);

			addedParts = (long)Mathf.Min(addedParts, availableParts);
			// Parts beyond the recipe total don't count as added. With 7 available, 5 needed and 3
			// added, 2 are excess, so added becomes 1, available is capped at 5, and the plate
			// animates from 4/5 to 5/5.
			addedParts = (long)Mathf.Max(0, addedParts - (long)Mathf.Max(availableParts - sumParts, 0 ));
			availableParts = (long)Mathf.Min(availableParts, sumParts);

			string baseText = Strings.GetString(DEFAULT_BASE_TEXT_LID);
			Label.nonLocalizedText = string.Format(baseText, availableParts - addedParts, sumParts);

			
			float fromProgress = (availableParts - addedParts)/(float)sumParts;
			float toProgress = availableParts/(float)sumParts;
			
			ChangeProgress(fromProgress, toProgress);
			ChangeInfo(baseText, availableParts - addedParts, availableParts, sumParts);
		}
	}
}
