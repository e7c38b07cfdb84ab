using UnityEngine;

/// <summary>
/// Applies the animated alpha to the object's widget and panel.
/// </summary>

[ExecuteInEditMode]
public class AnimatedAlpha : MonoBehaviour
{
	[Range(0f, 1f)]
	public float alpha = 1f;

	UIWidget mWidget;
	UIPanel mPanel;
	
	void OnEnable() 
	{
		mWidget = GetComponent<UIWidget>();
		mPanel = GetComponent<UIPanel>();
		
		// Applied at once so the first frame already shows the animated value.
		LateUpdate();
	}

	void LateUpdate()
	{
		// Either component may be absent.
		if (mWidget != null)
		{
			mWidget.alpha = alpha;
		}
		
		if (mPanel != null)
		{
			mPanel.alpha = alpha;
		}
	}
}
