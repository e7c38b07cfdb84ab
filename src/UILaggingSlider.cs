/*
 * Adds a trailing bar to a UISlider. Setting value moves the slider at once, while laggingBar
 * covers the span between the new value and an older lagging value. After lagDelayTime seconds
 * that lagging value moves toward the slider at lagSpeed per second. The component disables itself
 * once the two values meet, and the setter re-enables it. An optional glow transform is placed at
 * the new fill edge, and its animation is played whenever the value actually changes.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

[RequireComponent(typeof(UISlider))]
public class UILaggingSlider : MonoBehaviour
{
	public UIWidget laggingBar;
	public UISlider slider { get; private set; }
	
	public float value
	{
		get
		{
			return slider.value;
		}
		set
		{
			// Each set restarts the delay, so rapid repeated sets keep the trailing part frozen
			// until they stop.
			_lagDelayTime = lagDelayTime;
				
			var orig = slider.value;
			slider.value = value;
				
			if (barGlow != null && orig != slider.value) {
				barGlow.SetLocalX(slider.foregroundWidget.cachedTransform.localPosition.x + slider.foregroundWidget.width * value + slider.foregroundWidget.border.x * 2 * (1-value));
					
				if (barGlowAnimation != null) {
					barGlowAnimation.Play();
				}
			}

			if (laggingBar != null) {
				var wasDisabled = enabled == false;
					
				enabled = true;
				laggingBar.enabled = true;
					
				if (wasDisabled) {
					// A disabled component gets no Update this frame, so it is called directly to
					// draw the lag region immediately.
					Update();
				}
			}
		}
	}
	
	public UIAnimationAutoPlay barGlowAnimation;
	public Transform barGlow;
		
	//How fast moves laggingBar sprite
	public float lagSpeed = 0.8f;
	public float lagDelayTime = 0.35f;

	private float _lagDelayTime;
	
	public void Reset()
	{
		// Syncing the lagging value to the slider and clearing the delay makes the following
		// Update find them equal, which hides the bar and disables the component.
		_laggingValue = slider.value;
		_lagDelayTime = 0;
		
		Update();
	}
	
	void Awake ()
	{
		slider = GetComponent<UISlider>();
	}

	void Update()
	{
		if (laggingBar == null)
		{
			// With no lagging bar there is nothing to animate, so the component turns itself off.
			enabled = false;
			return;
		}
		
		var newValue = slider.value;

		if (_lagDelayTime > 0) {
			_lagDelayTime -= Time.deltaTime;
		}
		else
		{
			// At lagSpeed 0.8 the gap closes by 0.8 per second, so a 0.4 gap takes half a second
			// once the delay has run out.
			_laggingValue = Mathf.MoveTowards(_laggingValue, newValue, Time.deltaTime * lagSpeed);
			_laggingValue = Mathf.Clamp(_laggingValue, 0, 1);
		}

		// Within 0.001 the values count as equal; the bar is hidden and Update stops until the
		// next set.
		if (Mathf.Abs(_laggingValue - newValue) < 0.001f)
		{
			laggingBar.enabled = false;
			enabled = false;
		}
		else
		{
			laggingBar.drawRegion = new Vector4(newValue, 0, _laggingValue, 1);
		}

	}
	
	float _laggingValue = -1f;
}
