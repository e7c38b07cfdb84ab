/*
 * Draws a two-part experience bar in which BasicValue and ExtraValue are fractions that set the
 * widths of two sprites, plus an optional cap that is visible only while the extra part is above
 * zero. The setters mark the bar dirty only when a value really changes. Update redraws the basic
 * part, the extra part and the cap together and then clears the flag, so several assignments in
 * one frame cost a single relayout. ExecuteInEditMode makes this also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIExperienceBar : MonoBehaviour
{
	public UIWidget Background;
	public UIWidget Thumb;
	
	public UISprite BasicPartSprite;
	public UISprite ExtraPartSprite;
	public UIWidget ExtraCap;
	
	float _basicValue;
	float _extraValue;
	
	/// <summary>
	/// Starts true so the first Update lays the bar out even if neither value is ever assigned.
	/// </summary>
	bool _isDirty = true;
	
	public float BasicValue
	{
		get { return _basicValue; }
		set
		{
			if (value == _basicValue) return;
			
			_basicValue = value; 
			_isDirty = true;
		}
	}
	
	public float ExtraValue
	{
		get { return _extraValue; }
		set
		{
			if (value == _extraValue) return;
			
			_extraValue = value;
			_isDirty = true;
		}
	}
	
	void Update()
	{
		if (_isDirty)
		{
			UpdateBasicPart();
			UpdateExtraPart();
			UpdateExtraCap();
			
			_isDirty = false;
		}
	}
	
	void UpdateExtraCap()
	{
		if (ExtraCap)
		{
			ExtraCap.gameObject.SetActive(ExtraValue > 0);
		}
	}
	
	UIWidget ThumbInternal
	{
		// Uses the Background widget's width when no Thumb is assigned; if both are missing, the
		// width updates below do nothing.
		get { return Thumb ? Thumb : Background; }
	}

	void UpdateBasicPart()
	{
		if (ThumbInternal)
		{
			var maxWidth = ThumbInternal.width - BasicPartSprite.minWidth;
			
			// The sprite never shrinks below its minimum width, and only the remaining room scales
			// with the value, which is not clamped here; e.g. width 200 and minWidth 20 give room
			// 180, so BasicValue 0.5 yields 20 + 90 = 110.
			BasicPartSprite.width = BasicPartSprite.minWidth + (int)Mathf.Floor(BasicValue * maxWidth);
		}
	}

	void UpdateExtraPart()
	{
		if (ThumbInternal)
		{
			// ExtraPartSprite must carry a UIAnchor; its horizontal pixel offset is the overlap
			// with the basic sprite and is added back to the room.
			var intersectionX = ExtraPartSprite.GetComponent<UIAnchor>().pixelOffset.x;
			
			// e.g. width 200, minimum widths 20 and 16, offset 6: room = 200 - (20 + 16 - 6) =
			// 170, so ExtraValue 0.5 yields 16 + 85 = 101.
			var maxWidth = ThumbInternal.width - (BasicPartSprite.minWidth + ExtraPartSprite.minWidth - Mathf.RoundToInt(intersectionX));
			
			ExtraPartSprite.width = ExtraPartSprite.minWidth + (int)Mathf.Floor(ExtraValue * maxWidth);
		}
	}
}
