/*
 * Data-only component: a named, labelled float Value with Minimum, Maximum and Top.
 */
using UnityEngine;

public class SliderTweaker : MonoBehaviour {
	public float Top;
	public float Value;
	public float Minimum;
	public float Maximum;

	public string ParameterName;
    public string Label;
}
