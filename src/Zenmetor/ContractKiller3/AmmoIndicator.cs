/*
 * Shows loaded and maximum ammo as text, or an infinity sign when the maximum is zero, and toggles
 * the reload prompt.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
public class AmmoIndicator : MonoBehaviour {
	public LabelLocalization Label;
	public GameObject ReloadNotification;
	public void UpdateValue( long use, long max ) {
		if (max != 0) {
			Label.nonLocalizedText = string.Format( "{0}/{1}", use, max );
			if( PrototypeGame.Mission.IsSyncPVP ) {
				ReloadNotification.SetActive( false );
			} else {
				// Shown below 10% or at one round or fewer; for example, 2 of 30 gives 0.067, so
				// it is shown.
				ReloadNotification.SetActive( ( ( float )use / ( float )max < 0.1f ) || !( use > 1 ) );
			}
		} else {
			Label.nonLocalizedText = "∞";
			ReloadNotification.SetActive( false );
		}
	}
}
}
