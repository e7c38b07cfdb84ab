/*
 * Shows one contribution level: its XP requirement, its number, and its localized description with
 * one row per line. Rows are kept in _plates and reused across Init calls. GetPlate seeds the pool
 * with the template row and clones the template for each new index. Rows that the current text
 * does not use are hidden, not destroyed.
 */
namespace Zenmetor.ContractKiller3 {
	using System.Collections.Generic;
	
	public class PersonalContributionLevelInfoPlate : UnityEngine.MonoBehaviour {
		public LabelLocalization levelLabel;
		public LabelLocalization xpLabel;
		public UnityEngine.GameObject infoLabelPlate;
		public UIScrollView scrollView;
		
		private List<UnityEngine.GameObject> _plates = new List<UnityEngine.GameObject>();
		public PersonalContributionLevelInfoPlate() {
		}
		
		public void Init(Zenmetor.ContractKiller3.Model.PersonalContributionLevelRef levelRef) {
			xpLabel.nonLocalizedText = levelRef.xp_req.ToString("n0");
			levelLabel.nonLocalizedText = levelRef.level.ToString();
			string text = Zenmetor.Localization.Strings.GetString(levelRef.lid);
			// Splitting on "\n" gives three rows for "a\nb\nc", and an empty row for a trailing
			// newline.
			string[] textLocalized = text.Split("\n".ToCharArray());
			for (int i = 0; i < textLocalized.Length; i++) {
				var plate = GetPlate(i);
				// Writes to the first LabelLocalization in the row, inactive ones included.
				var label = plate.GetComponentsInChildren<LabelLocalization>(true)[0];
				label.nonLocalizedText = textLocalized[i];
				plate.gameObject.SetActive(true);
			}
			// Hides rows left over from a longer description shown earlier.
			if (_plates.Count > textLocalized.Length) {
				for (int j = textLocalized.Length; j < _plates.Count; j++) {
					var plate = GetPlate(j);
					plate.gameObject.SetActive(false);
				}
			}
			scrollView.ResetPosition();
			scrollView.UpdatePosition();
		}
		
		private UnityEngine.GameObject GetPlate(int index) {
			if (_plates.Count == 0) {
				_plates.Add(infoLabelPlate);
			}
			if (_plates.Count > index) {
				return _plates[index];
			}
			var i = Utils.Instantiate(infoLabelPlate);
			var sprite = i.GetComponentInChildren<UISprite>();
			// The background sprite shows on even indices only, so rows alternate.
			sprite.gameObject.SetActive((index % 2) == 0);
			Utils.PlaceUnder(i, scrollView.transform);
			// Each clone sits index row heights below the template; index 3 with a sprite height
			// of 40 lands 120 units down.
			i.transform.localPosition = infoLabelPlate.transform.localPosition + UnityEngine.Vector3.down * index * sprite.height;
			_plates.Add(i);
			return i;
		}
	}
}
