/*
 * Binds a toggle to Env.fb.userSharePreference: on Start the toggle is loaded from the preference,
 * and each change is written back and recolours the label and sprites.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.Facebook {
public class ShareToFacebookToggle : MonoBehaviour {
	public UIToggle toggle;
	public UILabel shareLabel;
	public UISprite emptySprite;
	public UISprite toggledSprite;
	public Color shareEnabledColor;
	public Color shareDisabledColor;
	public bool hideEmptySpriteOnActivate;
	public void OnShareToFacebookToggled()
	{
		Env.fb.userSharePreference = toggle.value;
		UpdateColors();
	}
	void UpdateColors ()
	{
		// The label and empty sprite follow the state colour, while the toggled sprite always uses
		// the enabled colour. The empty sprite is hidden only when hideEmptySpriteOnActivate is
		// set and the toggle is on.
		Color fontColor = toggle.value ? shareEnabledColor : shareDisabledColor;
		shareLabel.color = fontColor;
		emptySprite.color = fontColor;
		toggledSprite.color = shareEnabledColor;
		toggledSprite.gameObject.SetActive (toggle.value);
		emptySprite.gameObject.SetActive (!(hideEmptySpriteOnActivate && toggle.value));
	}
	void Start ()
	{
		toggle.value = Env.fb.userSharePreference;
		UpdateColors ();
	}
}
}
