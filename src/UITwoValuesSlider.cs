/*
 * Drives two fill bars from two fractions, and every property setter clamps both values to 0..1
 * and redraws. When twoValuesEnabled is true, bar1 shows value1 and bar2 is capped at value1. When
 * it is false, bar1 is emptied and bar2 shows value2 on its own.
 */
using UnityEngine;

public class UITwoValuesSlider : MonoBehaviour
{
	public UIWidget bar1;
	public UIWidget bar2;

	float _value1;
	float _value2;

	bool _twoValuesEnabled;

	public float value1 {
		get {
			return _value1;
		}
		set {
			_value1 = value;
			Refresh();
		}
	}

	public float value2 {
		get {
			return _value2;
		}
		set {
			_value2 = value;
			Refresh();
		}
	}

	public bool twoValuesEnabled {
		get {
			return _twoValuesEnabled;
		}
		set {
			_twoValuesEnabled = value;
			Refresh();
		}
	}

	private void Start()
	{
		Refresh();
	}

	private void Refresh()
	{
		_value1 = Mathf.Clamp01(_value1);
		_value2 = Mathf.Clamp01(_value2);

		var value1 = twoValuesEnabled ? _value1 : 0;
		// e.g. value1 0.4 and value2 0.7 with both enabled draw bar2 at 0.4.
		var value2 = twoValuesEnabled ? Mathf.Clamp(_value2, 0, value1) : _value2;

		bar1.drawRegion = new Vector4(0, 0, value1, 1);
		bar2.drawRegion = new Vector4(0, 0, value2, 1);
		
		// Bars below 0.001 are disabled instead of being drawn empty.
		bar1.enabled = value1 > 0.001f;
		bar2.enabled = value2 > 0.001f;
	}
}
