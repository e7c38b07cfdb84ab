using System;
using UnityEngine;

/// <summary>
/// Slider control, modified version of UISlider.cs
///
/// Modifications:
/// - with constrained slider range
/// - supports step marks representing set step distances with smoothly varying scale
/// - fixed positioning
/// 
/// Required Components: Collider
/// </summary>

[AddComponentMenu("CK3/UI/StepMarkSlider"), ExecuteInEditMode]
public class StepMarkSlider : UISlider
{
	/// <summary>
	/// ForceUpdate clamps the value into the range minValue to maxValue on every update.
	/// </summary>
	public float minValue = 0.0f;
	public float maxValue = 1.0f;

	// Number of step marks
	public int markedSteps = 0;

	// Set the base prefab for step marks
	public Transform stepMark;

	// Allow marking end and beginning of slider scale
	public bool showStartingMark = false;
	public bool showEndingMark = false;

	// Set the base scale for step marks
	public AnimationCurve markScaleCurve = new AnimationCurve();

	bool _markHasWidget = false;

	BetterList<Transform> _stepMarks = new BetterList<Transform>();

	Vector3 _markScale = Vector3.one; // saved for scaling calculation
	Vector2 _markWidgetDimentions = Vector2.zero; // saved for scaling calculation

	bool _hasStarted;

	/// <summary>
	/// Initialize the component.
	/// </summary>

	protected override void OnStart ()
	{
		base.OnStart();

		UIWidget widget = stepMark != null ? stepMark.GetComponent<UIWidget>() : null;
		_markHasWidget = widget != null;

		_markScale = stepMark != null ? stepMark.localScale : Vector3.one;
		_markWidgetDimentions = !_markHasWidget ? Vector2.zero : new Vector2(widget.width, widget.height);

		_hasStarted = true;

		// Snapping is done with markedSteps in ForceUpdate instead of by the base slider.
		numberOfSteps = 0; // hack to avoid slider reporting x steps
	}

	/// <summary>
	/// Update the slider's position.
	/// </summary>

	override public void ForceUpdate ()
	{
		// this makes sure we always use a constrained value
		mValue = Mathf.Clamp(mValue, minValue, maxValue);

		// set value to the nearest predefined step mark
		if (markedSteps > 0)
		{
			// Example: markedSteps 4 and value 0.6 give Round(2.4) / 4 = 0.5. The rounding runs
			// after the clamp, so a bound off the 1/markedSteps grid can be rounded past.
			mValue = Mathf.Round(mValue * markedSteps) / markedSteps;
		}

		// update slider state and simple smooth motion behaviour
		base.ForceUpdate();

		// do nothing when editing - currently no markers can be placed in the editor
		// inactive until start
		if (stepMark == null || Application.isEditor && !Application.isPlaying || !_hasStarted)
		{
			return;
		}

		// number of steps
		var markCount
			= markedSteps + 1
			- (showStartingMark ? 0 : 1)
			- (showEndingMark ? 0 : 1)
			;

		// prevent using negative count
		markCount = Math.Max(markCount, 0);

		// check if the number of marks has changed
		if (_stepMarks.size != markCount)
		{
			// remove
			if (markCount < _stepMarks.size)
			{
				// When shrinking to 0 or 1 marks, exactly one mark is kept. That is the stepMark
				// object itself at index 0, which is shown or hidden below.
				int removeCount = markCount <= 1 ? _stepMarks.size - 1 : _stepMarks.size - markCount;
				for (int i = 0; i < removeCount; ++i)
				{
					Transform t = _stepMarks.Pop();
					Destroy(t.gameObject);
				}
			}

			// add
			if (markCount > _stepMarks.size)
			{
				int addCount = markCount - _stepMarks.size;
				for (int i = 0; i < addCount; ++i)
				{
					// The first entry reuses stepMark itself rather than a clone, so the template
					// is never destroyed.
					GameObject go = _stepMarks.size == 0 ? stepMark.gameObject : Instantiate(stepMark.gameObject) as GameObject;
					go.transform.parent = stepMark.transform.parent;
					go.transform.localScale = _markScale;
					// Instantiate appends "(Clone)" to the name; it is removed here.
					go.name = go.name.Replace("(Clone)", string.Empty);
					go.SetActive(true);
					_stepMarks.Add(go.transform);
				}
			}

			// set stepMark visibility
			if (_stepMarks.size > 0)
			{
				// With markCount 0 the one kept mark is hidden, and RearrangeStepMarks then
				// returns early.
				_stepMarks[0].gameObject.SetActive(markCount > 0);
			}
		}

		// handle selected stepMark visibility
		if (markCount == 0 && _stepMarks.size == 0 && stepMark.gameObject.activeSelf)
		{
			stepMark.gameObject.SetActive(false);
		}

		// finally update markers
		RearrangeStepMarks();
	}

	/// <summary>
	/// Rearrange all displayed step marks.
	/// </summary>

	virtual protected void RearrangeStepMarks ()
	{
		if (_stepMarks.size == 0)
		{
			return;
		}

		if (!_stepMarks[0].gameObject.activeSelf)
		{
			return;
		}

		// Distance between two step marks on the normalized scale
		float step = markedSteps <= 0 ? 0f : (1f / markedSteps);

		if (mFG != null || mBG != null)
		{
			// Get the local corners of the background
			Vector3[] corners = (mFG != null) ? mFG.localCorners : mBG.localCorners;

			// Adjust the coordinates to use the foreground's border
			Vector4 b = (mFG != null) ? mFG.border : mBG.border;
			// Insets the corners by the sprite border so marks line up with the inner area, not
			// the outer frame.
			corners[0].x += b.x;
			corners[1].x += b.x;
			corners[2].x -= b.z;
			corners[3].x -= b.z;

			corners[0].y += b.y;
			corners[1].y -= b.w;
			corners[2].y -= b.w;
			corners[3].y += b.y;

			// It's a good idea to convert these to world coordinates since
			// we're dealing with mouse positions, not local coordinates
			Transform t = (mFG != null) ? mFG.cachedTransform : mBG.cachedTransform;

			for (int i = 0; i < 4; ++i)
			{
				corners[i] = t.TransformPoint(corners[i]);
			}

			if (isHorizontal)
			{
				Vector3 rt = corners[0];
				Vector3 lt = corners[3];

				for (int i = 0; i < _stepMarks.size; i++)
				{
					// Example: markedSteps 4 with no starting mark puts marks at 0.25, 0.5 and
					// 0.75, plus 1.0 if the ending mark is shown.
					float val = (i + (showStartingMark ? 0 : 1)) * step; // sample funkcji proporcjonalnej y = step * x
					SetMarkPosition(_stepMarks[i], Vector3.Lerp(rt, lt, val));
					ScaleMark(_stepMarks[i], val);
				}
			}
			else
			{
				Vector3 lb = corners[0];
				Vector3 lt = corners[1];

				for (int i = 0; i < _stepMarks.size; i++)
				{
					float val = (i + (showStartingMark ? 0 : 1)) * step; // sample funkcji proporcjonalnej y = step * x
					SetMarkPosition(_stepMarks[i], Vector3.Lerp(lb, lt, val));
					ScaleMark(_stepMarks[i], val);
				}
			}
		}
	}

	// Set a selected step mark position
	private void SetMarkPosition(Transform mark, Vector3 position)
	{
		Transform parent = mark.parent;
		
		// Figure out the local position
		if (parent != null)
		{
			// Rounds to whole local units and flattens z to 0. Writes only on a real change to
			// avoid needless transform updates.
			position = parent.InverseTransformPoint(position);

			// Round the local coordinates
			position.x = Mathf.Round(position.x);
			position.y = Mathf.Round(position.y);
			position.z = 0f;

			// Update and change its local position
			if (Vector3.Distance(mark.localPosition, position) > 0.001f)
			{
				mark.localPosition = position;
			}
		}
		// Take the position's y as is without transformation
		else if (Vector3.Distance(mark.position, position) > 0.00001f)
			mark.position = position;
	}

	// Scale a step mark to fit the slider scale
	private void ScaleMark(Transform mark, float curveValue)
	{
		// The curve is sampled at the mark's normalized position. It scales the height of marks on
		// a horizontal slider and the width on a vertical one.
		float scaleValue = markScaleCurve.Evaluate(Mathf.Clamp01(curveValue));
		if (!_markHasWidget)
		{
			if (isHorizontal)
				mark.localScale = new Vector3(_markScale.x, _markScale.y * scaleValue, _markScale.z);
			else
				mark.localScale = new Vector3(_markScale.x * scaleValue, _markScale.y, _markScale.z);
		}
		else
		{
			// reset possible mess from above code branch.
			mark.localScale = _markScale;

			// modify stepmark's widget by applied vertical scaling
			UIWidget widget = mark.GetComponent<UIWidget>();
			if (isHorizontal)
			{
				// The widget size is rebuilt from the size saved in OnStart, so scaling never
				// compounds.
				widget.width = (int)_markWidgetDimentions.x;
				widget.height = (int)(_markWidgetDimentions.y * scaleValue);
			}
			else
			{
				widget.width = (int)(_markWidgetDimentions.x * scaleValue);
				widget.height = (int)_markWidgetDimentions.y;

			}
		}
	}

	public void SetConstraints(float minValue, float maxValue)
	{
		this.minValue = minValue;
		this.maxValue = maxValue;
	}
}
