/*
 * Shows one clan bonus as an icon and text that open a hint on tap. Awake registers OnHint through
 * HintForUIElement, and SetupBonus stores the localization id the hint later shows. SetupIcon
 * replaces the icon with a fresh prefab instance and sets its widgets to a fixed depth.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ClanPerkIndicatorPlate : MonoBehaviour 
	{
        public Transform iconParent;
        public GameObject lockedPlate;
	    public LabelLocalization bonusLabel;

		private UIWidget _colliderWidget;

		private string _hintLid;
			
		public void SetupIcon (string iconPath) 
		{
			iconParent.DestroyChildren();
				
			GameObject icon = Utils.LoadAndInstantiate(iconPath);
			Utils.PlaceUnder(icon, iconParent);
				
			Transform trans = icon.transform;
			
			FixDepth(trans.GetComponent<UIWidget>());
			// Only the icon root and its direct children get depth 30; deeper descendants keep
			// their own depth.
			for(int i = 0; i < trans.childCount; ++i) 
			{
				FixDepth(trans.GetChild(i).GetComponent<UIWidget>());
			}
		}

	    public void SetupBonus(string bonusText, string hintLid)
	    {
			bonusLabel.nonLocalizedText = bonusText;
			_hintLid = hintLid;
	    }

        public void SetLockPlate(bool show)
        {
            if (lockedPlate != null)
            {
                lockedPlate.SetActive(show);
            }
        }

		private void Awake() 
		{
			_colliderWidget = HintForUIElement.AddHintHelper(this, "OnHint");
	    }

		private void OnHint()
        {
			HintForUIElement.ShowHint(_colliderWidget, _hintLid, false, 20);
        }

        private void FixDepth(UIWidget w)
        {
            if (w != null)
            {
                w.depth = 30;
            }
        }
    }
}
