using UnityEngine;

/// <summary>
/// Applies the animated color to the object's widget.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class AnimatedColor : MonoBehaviour
{
	public Color color = Color.white;

	UIWidget mWidget;

	void OnEnable()
	{		
		mWidget = GetComponent<UIWidget>();
		
		// Applied at once so the first frame shows the animated color.
		LateUpdate();
	}

	void LateUpdate()
	{
		// Runs after animation each frame, overwriting other color changes.
		mWidget.color = color;
	}
}
