/*
 * Content shown inside a scroll view. Init, called right after instantiation, reparents it,
 * refreshes the localized labels and resets the scroll view. Start runs later, when Unity calls
 * it, and loads the traps atlas and assigns it to both sprites.
 */
using Zenmetor.SoundManager;
using UnityEngine;
using UnityEngine.Assertions;

namespace Zenmetor.ContractKiller3
{
	public class TrapsInformationDialogContent : MonoBehaviour
	{
		private const string TRAPS_ATLAS = "Assets/AssetBundles/Store/Traps/TrapsAtlas/TrapsAtlas.prefab";

		public UISprite bandledTrap03;
		public UISprite bandledTrap01;

		public void Start()
		{
			var atlasObj = Utils.LoadAndInstantiate(TRAPS_ATLAS);
			var atlas = atlasObj.GetComponent<UIAtlas>();

			bandledTrap01.atlas = atlas;
			bandledTrap03.atlas = atlas;
		}

		public void Init(UIScrollView scrollView)
		{
			// Passing false keeps the prefab's local position, rotation and scale rather than its
			// world placement.
			transform.SetParent(scrollView.transform, false);
			LabelLocalization[] labels = GetComponentsInChildren<LabelLocalization>(true);
			foreach (LabelLocalization label in labels)
			{
				label.fontProvider = ScreensManager.Instance.FontProvider;
				label.UpdateLocalization();
			}

			// Marks the panel's widgets static only after all labels are updated, then refreshes
			// the panel and resets the scroll position for the new layout.
			scrollView.panel.widgetsAreStatic = true;
			scrollView.panel.Refresh();
			scrollView.ResetPosition();
		}
	}
}
