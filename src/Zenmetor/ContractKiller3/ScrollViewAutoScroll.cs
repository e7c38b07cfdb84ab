/*
 * After ScrollTo, scrolls the view a little each LateUpdate so the target drifts toward the
 * viewport centre along the view's movement axis. Scrolling stops when the view cannot move on
 * that axis, when a spring or user momentum is active, when bounds restrict it, or when the target
 * is within the threshold of the centre.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
[RequireComponent(typeof(UIScrollView))]
public class ScrollViewAutoScroll : MonoBehaviour {
	
	enum Type {
		None,
		Horizontal,
		Vertical,
	};
	
	/// <summary>
	/// Summed momentum above this cancels auto-scroll, so a user's drag takes over.
	/// </summary>
	public float DragThreshold = 0.005f;
	float ScrollThreshold = 0.0005f;
	public float AutoScrollDamping = 2.0f;
	
	UIScrollView _scrollView;
	SpringPanel _panel;
	
	Transform _target;
	bool _shouldScroll = false;
	Type _type;
	
	void Awake() {
		_scrollView = GetComponent<UIScrollView>();
		
		switch(_scrollView.movement) {
			
		case UIScrollView.Movement.Horizontal:
			
			_type = Type.Horizontal;
			
			break;
		case UIScrollView.Movement.Vertical:
			
			_type = Type.Vertical;
			
			break;
		default:
			
			_type = Type.None;
			
			break;
		}
	}
	
	void LateUpdate() {
		UpdateAutoScroll();
	}
	
	public void ScrollTo(Transform target) {
		
		_target = target;
		
		_shouldScroll = true;
	}
	
	void UpdateAutoScroll() {
		
		if(_shouldScroll && _target != null) {
			
			if((_scrollView.shouldMoveHorizontally && _type == Type.Horizontal) ||
			(_scrollView.shouldMoveVertically && _type == Type.Vertical)) {
				
				_scrollView.DisableSpring();
				_scrollView.RestrictWithinBounds(true);
			}
			else {
				
				_shouldScroll = false;
				return;
			}
				
			
			_panel = GetComponent<SpringPanel>();
			
			if((_panel != null && _panel.enabled == true) ||
			Mathf.Abs(_scrollView.currentMomentum.x + _scrollView.currentMomentum.y) > DragThreshold) {
			
				_shouldScroll = false;
			}
			else {
			
				var camera = NGUITools.FindCameraForLayer(gameObject.layer);
				
				var targetPointScreen = camera.WorldToViewportPoint(_target.position);
				
				// Viewport coordinates run from 0 to 1, so subtracting 0.5 gives a signed offset
				// from the centre; 0.8 becomes 0.3.
				var delta = _type == Type.Horizontal ? targetPointScreen.x : targetPointScreen.y;
				
				delta -= 0.5f;
				
				// The step is a fraction of the remaining offset, scaled by frame time and
				// damping, and points toward the centre. With offset 0.3, damping 2 and a 0.016 s
				// frame, it is Lerp(0, 0.3005, 0.032), about -0.0096.
				var scrollStep = -Mathf.Sign(delta) * Mathf.Lerp(0, Mathf.Abs(delta) + ScrollThreshold, Time.deltaTime * AutoScrollDamping);
				
				var screenPosEdited = _type == Type.Horizontal ? new Vector3(scrollStep, 0, 0) : new Vector3(0, scrollStep, 0);
				
				var delta3d = camera.ViewportToWorldPoint(targetPointScreen) + screenPosEdited * UIUtil.ScreenHeight() - _target.position;
				
				screenPosEdited.x /= UIUtil.ScreenWidth();
				screenPosEdited.y /= UIUtil.ScreenHeight();
				
				_scrollView.MoveRelative(delta3d);
				
				_scrollView.UpdateScrollbars(true);
				
				if(_scrollView.RestrictWithinBounds(true) || Mathf.Abs(delta) < ScrollThreshold) {
				
					_shouldScroll = false;
				}
			}
			
		}
	}
}

}
