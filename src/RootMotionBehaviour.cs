/*
 * Drives the GameObject's transform from OnAnimatorMove instead of letting the Animator apply root
 * motion itself, with horizontal and vertical placement chosen independently. Horizontal placement
 * follows the animation's deltas, stays pinned to a fixed point, or advances along a polyline
 * trajectory. Progress along that trajectory is measured either by elapsed time or by the distance
 * the animation moves. Vertical placement takes the animation's vertical delta, keeps the current
 * height for the Rigidbody to manage, or uses the trajectory's height. Every XZ mode setter fires
 * any pending finish callback with false, and a trajectory fires it with true when it completes. A
 * transform write is skipped when the change is within a small epsilon of the last value written.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RootMotionBehaviour : MonoBehaviour, IRootMotion
{
	#region Consts

	/// <summary>
	/// Kept as a static field so it can be passed by ref to QuaternionsDiffer.
	/// </summary>
	private static Quaternion NO_ROTATION				= Quaternion.identity;

	/// <summary>
	/// Distance past the current point on the trajectory that is sampled for the heading to turn
	/// toward, so the character faces slightly ahead of where it stands.
	/// </summary>
	private const float DIRECTION_PREDICTION			= 0.7f;
	/// <summary>
	/// Magnitude change allowed by Vector3.RotateTowards; the result only feeds LookRotation, which
	/// uses its direction alone.
	/// </summary>
	private const float MAX_MAGNITUDE_DELTA				= 100f;
	/// <summary>
	/// Per-component tolerances below which a new position or rotation counts as equal to the
	/// cached one and is not written.
	/// </summary>
	private const float EPSILON_POS						= 0.001f;
	private const float EPSILON_ROT						= 0.001f;

	#endregion //Consts

	#region Serialized fields

	/// <summary>
	/// Turn rates in degrees per second. Steering toward a targeter uses maxAngleSpeed alone, while
	/// path following blends between the two by angleSpeedCurve. Both default to 180, so the rate
	/// stays constant until they are changed.
	/// </summary>
	public float maxAngleSpeed							= 180f;
	public float minAngleSpeed							= 180f;
	/// <summary>
	/// Sampled at the heading error divided by 360; since Vector3.Angle yields 0 to 180, only the
	/// curve's 0 to 0.5 span is read.
	/// </summary>
	public AnimationCurve angleSpeedCurve;
	/// <summary>
	/// Optional; the Y mode setters toggle isKinematic, so only ByPhysics lets the physics engine
	/// move the body.
	/// </summary>
	public Rigidbody controlledRigidbody;

	#endregion //Serialized fields

	#region Private members

	private RootMotionModeXZ _modeXZ;
	private RootMotionModeY _modeY;

	private ITrajectoryMover _mover;

	private Animator _animator;
	private Transform _transform;

	/// <summary>
	/// Last position and rotation written by this component, compared before each write to skip
	/// changes within epsilon.
	/// </summary>
	private Vector3 _transformPositionCache;
	private Quaternion _transformRotationCache;

	/// <summary>
	/// One-shot completion callback, cleared before it runs, so each registration is invoked at
	/// most once. It receives true on reaching the end and false when a new mode replaces it.
	/// </summary>
	private Action<bool> _onFinishedTrajectoryDelegate;

	private float _moveDuration;

	/// <summary>
	/// Trajectory length at which a timed move starts; the time ratio interpolates from here to the
	/// trajectory's end.
	/// </summary>
	private float _startPositionOnCurve;

	private MatchTargetCurve _weightCurve;

	/// <summary>
	/// Distance covered along _mover, compared with _mover.Length to detect the end and to start
	/// the end-of-path rotation.
	/// </summary>
	private float _lengthTraveled;

	/// <summary>
	/// When true, progress along the trajectory comes from elapsed time over _moveDuration rather
	/// than from the animation's movement.
	/// </summary>
	private bool _fixedDuration;
	private bool _haveTargetRotation;

	/// <summary>
	/// Remaining distance at which an animation-paced trajectory begins blending toward
	/// _targetRotation.
	/// </summary>
	private float _matchRotationDistance				= 0.5f;
	private Func<Vector3> _rotationTargeter;

	private bool _isApplyingTargetRotationAtTheEndOfTrajectory;
	private bool _projectDeltaToTrajectory;
	/// <summary>
	/// Remaining length captured when the end-of-path rotation began, used as the denominator of
	/// that blend.
	/// </summary>
	private float _realDistanceForApplyingTargetRotationAtTheEndOfTrajectory;

	private Vector3 _fixedRootPosition;
	private Quaternion _fixedRootOrientation;

	/// <summary>
	/// For weight-curve moves: x is the start yaw, y the chosen target yaw, and z the yaw still
	/// left over after the curve's required rotation.
	/// </summary>
	private Vector4 _targetInfo;
	private Quaternion _sourceRotation;
	private Quaternion _targetRotation;
	private float _timePassed;

	#endregion //Private members

	#region Properties

	public RootMotionModeXZ ModeXZ
	{
		get { return _modeXZ; }
	}

	public RootMotionModeY ModeY
	{
		get { return _modeY; }
	}

	public Vector3 position
	{
		get
		{
			return _transform.position;
		}
	}

	public Vector3 direction
	{
		get
		{
			return _transform.forward;
		}
	}

	#endregion //Properties

	#region Methods

	/// <summary>
	/// Reports the remaining trajectory length only in ByTrajectory mode with a mover; every other
	/// case gives 0. The subtraction is not clamped, so the result turns negative once
	/// _lengthTraveled passes the length.
	/// </summary>
	public float GetDistanceToTarget()
	{
		var distanceToTarget = 0f;
		switch(_modeXZ)
		{
		case(RootMotionModeXZ.ByTrajectory):
			if(_mover != null)
			{
				distanceToTarget = _mover.Length - _lengthTraveled;
			}
			break;
		default:
			break;
		}
		return distanceToTarget;
	}

	#region Modes XZ

	/// <summary>
	/// Hands horizontal motion back to the animation deltas and cancels any pending trajectory
	/// callback with false.
	/// </summary>
	public void SetXZModeAnimation()
	{
		_modeXZ = RootMotionModeXZ.ByAnimation;
		_fixedDuration = false;
		SafeCallFinishedDelegate(false);
	}

	/// <summary>
	/// Pins the horizontal position to fixedPoint. The current root rotation is stored, but with
	/// _haveTargetRotation false the update keeps applying the animator's rotation deltas.
	/// </summary>
	public void SetXZModeFixedPoint(Vector3 fixedPoint)
	{
		_modeXZ = RootMotionModeXZ.ByFixedPoint;
		_fixedRootPosition = fixedPoint;
		_fixedRootOrientation = _animator.rootRotation;
		_fixedDuration = false;
		_haveTargetRotation = false;
		SafeCallFinishedDelegate(false);
	}

	public void SetXZModeFixedPoint(Vector3 fixedPoint, Quaternion fixedRootOrientation)
	{
		_modeXZ = RootMotionModeXZ.ByFixedPoint;
		_fixedRootPosition = fixedPoint;
		// Only the yaw of the given orientation is kept, discarding pitch and roll so the
		// character stays upright.
		_fixedRootOrientation = Quaternion.Euler(0, fixedRootOrientation.eulerAngles.y ,0);
		_fixedDuration = false;
		_haveTargetRotation = true;
		SafeCallFinishedDelegate(false);
	}

	public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished)
	{
		SetXZModeTrajectory(trajectoryPoints, (Func<Vector3>)null, onFinished);
	}

	public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Func<Vector3> targeter, Action<bool> onFinished)
	{
		// Delegates with no projection, a match distance of 0 and no target direction, so no
		// end-of-path rotation takes place.
		SetXZModeTrajectory(trajectoryPoints, onFinished, false, targeter, 0, Vector3.zero);
	}

	/// <summary>
	/// Starts an animation-paced trajectory, where progress comes from the animator's per-frame
	/// movement rather than from time.
	/// </summary>
	public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, bool projectDeltaToTrajectory, Func<Vector3> targeter, float matchRotationDistance, Vector3 targetDirection)
	{
		_rotationTargeter = targeter;

		_modeXZ = RootMotionModeXZ.ByTrajectory;
		// A new PolylineMover replaces any previous path, and _lengthTraveled restarts at 0.
		_mover = new PolylineMover(trajectoryPoints);
		_fixedDuration = false;
		_lengthTraveled = 0;
		_matchRotationDistance = matchRotationDistance;
		_isApplyingTargetRotationAtTheEndOfTrajectory = false;
		_projectDeltaToTrajectory = projectDeltaToTrajectory;

		_haveTargetRotation = (targetDirection != Vector3.zero);
		if(_haveTargetRotation)
			_targetRotation = Quaternion.LookRotation(targetDirection);

		_isApplyingTargetRotationAtTheEndOfTrajectory = false;

		// Cancels the callback of any previous move before the new one is registered.
		SafeCallFinishedDelegate(false);

		// Registers onFinished only when no callback is pending. After the call above that holds,
		// unless the cancelled callback itself started a new move.
		if(_onFinishedTrajectoryDelegate == null)
		{
			_onFinishedTrajectoryDelegate += onFinished;
		}
	}

	/// <summary>
	/// Timed move without a weight curve. _moveDuration is set here because the called overload
	/// overwrites it only when a curve is given. Example: time 2 with 1 second elapsed gives ratio
	/// 0.5, which places the character halfway along the path. A time of 0 makes the ratio 1 at
	/// once.
	/// </summary>
	public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, Vector3 targetDirection, float time)
	{
		_moveDuration = time;
		SetXZModeTrajectory(trajectoryPoints, onFinished, targetDirection, (MatchTargetCurve)null);
	}

	/// <summary>
	/// Starts a timed trajectory from its beginning. With a weight curve, the curve's time length
	/// replaces _moveDuration and its curves shape both travel and turning.
	/// </summary>
	public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, Vector3 targetDirection, MatchTargetCurve weightCurve)
	{
		_rotationTargeter = null;
		
		_modeXZ = RootMotionModeXZ.ByTrajectory;
		_mover = new PolylineMover(trajectoryPoints);
		_isApplyingTargetRotationAtTheEndOfTrajectory = false;
		_projectDeltaToTrajectory = false;

		_haveTargetRotation = (targetDirection != Vector3.zero);
		if(_haveTargetRotation)
		{
			targetDirection.Normalize();
			_targetRotation = Quaternion.LookRotation(targetDirection);
		}
		
		// The rotation at the start is kept as the origin for the timed turn.
		_sourceRotation = _transform.rotation;
		
		_isApplyingTargetRotationAtTheEndOfTrajectory = false;

		if(weightCurve != null)
		{
			_moveDuration = weightCurve.timeLength;
			float angleIn;
			float angleRequared;
			float angleOut;
			float angleTarget;

			angleIn = _sourceRotation.eulerAngles.y;
			angleRequared = angleIn + weightCurve.requiredRotationAngle;
			angleIn = _sourceRotation.eulerAngles.y;
			angleOut = _targetRotation.eulerAngles.y;
			
			// Picks whichever lies closer to the start yaw plus the required rotation: the target
			// yaw, or the target yaw shifted a full turn toward the other side. Example: start
			// 350, required 30, target 20 gives angleRequared 380 and angleOut 380, which beats
			// 20. The turn therefore goes forward through 360 instead of back by 330 degrees.
			if(angleIn > _targetRotation.eulerAngles.y)
			{
				angleOut += 360.0f; 
			}
			else
				if(angleIn < _targetRotation.eulerAngles.y)
				{
					angleOut -= 360.0f;
				}

			angleTarget = _targetRotation.eulerAngles.y;
			if(Mathf.Abs(angleOut - angleRequared) < Mathf.Abs(_targetRotation.eulerAngles.y - angleRequared))
				angleTarget = angleOut;

			// z is what remains after the curve's required rotation; in the example 380 - 350 - 30
			// = 0, so the curve alone completes the turn.
			_targetInfo = new Vector4(angleIn, angleTarget, angleTarget - angleIn - weightCurve.requiredRotationAngle, 0);    
		}
		
		
		_timePassed = 0;
		_weightCurve = weightCurve;
		
		_fixedDuration = true;
		_lengthTraveled = 0.0f;
		
		_startPositionOnCurve = 0.0f;
		
		SafeCallFinishedDelegate(false);
		
		if(_onFinishedTrajectoryDelegate == null)
		{
			_onFinishedTrajectoryDelegate += onFinished;
		}
	}

	/// <summary>
	/// Continues a timed move on the existing path. _mover is not replaced and travel starts from
	/// the current _lengthTraveled, so an earlier overload must have set _mover. Without a weight
	/// curve, the previous _moveDuration is reused.
	/// </summary>
	public void SetXZModeTrajectory(Action<bool> onFinished, Vector3 targetDirection, MatchTargetCurve weightCurve)
	{
		_rotationTargeter = null;
		
		_modeXZ = RootMotionModeXZ.ByTrajectory;
		_isApplyingTargetRotationAtTheEndOfTrajectory = false;
		_projectDeltaToTrajectory = false;
		
		_haveTargetRotation = (targetDirection != Vector3.zero);
		if(_haveTargetRotation)
		{
			targetDirection.Normalize();
			_targetRotation = Quaternion.LookRotation(targetDirection);
		}
		
		_sourceRotation = _transform.rotation;
		
		_isApplyingTargetRotationAtTheEndOfTrajectory = false;
		
		if(weightCurve != null)
		{
			_moveDuration = weightCurve.timeLength;
			float angleIn;
			float angleRequared;
			float angleOut;
			float angleTarget;
			
			angleIn = _sourceRotation.eulerAngles.y;
			angleRequared = angleIn + weightCurve.requiredRotationAngle;
			angleIn = _sourceRotation.eulerAngles.y;
			angleOut = _targetRotation.eulerAngles.y;
			
			if(angleIn > _targetRotation.eulerAngles.y)
			{
				angleOut += 360.0f; 
			}
			else
				if(angleIn < _targetRotation.eulerAngles.y)
				{
					angleOut -= 360.0f;
				}
			
			angleTarget = _targetRotation.eulerAngles.y;
			if(Mathf.Abs(angleOut - angleRequared) < Mathf.Abs(_targetRotation.eulerAngles.y - angleRequared))
				angleTarget = angleOut;
			
			_targetInfo = new Vector4(angleIn, angleTarget, angleTarget - angleIn - weightCurve.requiredRotationAngle, 0);    
		}
		
		
		_timePassed = 0;
		_weightCurve = weightCurve;
		
		_fixedDuration = true;
		// Interpolation runs from here to the path end. Example: at 4 of 10 units, ratio 0.5 gives
		// 4 + 0.5 times 6 = 7.
		_startPositionOnCurve = _lengthTraveled;
		
		SafeCallFinishedDelegate(false);
		
		if(_onFinishedTrajectoryDelegate == null)
		{
			_onFinishedTrajectoryDelegate += onFinished;
		}
	}

	#endregion //Modes XZ

	#region Modes Y

	/// <summary>
	/// Each Y mode setter makes the Rigidbody kinematic, except ByPhysics, so physics moves the
	/// body only in that mode.
	/// </summary>
	public void SetYModeAnimation()
	{
		_modeY = RootMotionModeY.ByAnimation;
		if(controlledRigidbody != null)
		{
			controlledRigidbody.isKinematic = true;
		}
	}

	public void SetYModePhysics()
	{
		_modeY = RootMotionModeY.ByPhysics;
		if(controlledRigidbody != null)
		{
			controlledRigidbody.isKinematic = false;
		}
	}

	public void SetYModeTrajectory()
	{
		_modeY = RootMotionModeY.ByTrajectory;
		if(controlledRigidbody != null)
		{
			controlledRigidbody.isKinematic = true;
		}
	}

	#endregion //Modes Y

	/// <summary>
	/// Caches the Animator and transform and seeds the write caches with the starting pose; setters
	/// that read _animator or _transform need Awake to have run.
	/// </summary>
	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_transform = transform;
		_transformPositionCache = _transform.position;
		_transformRotationCache = _transform.rotation;
	}
	
	/// <summary>
	/// Clears the field before invoking, so a callback that registers a new move keeps that
	/// registration, and a finished trajectory does not notify again on later frames.
	/// </summary>
	private void SafeCallFinishedDelegate(bool arg)
	{
		if(_onFinishedTrajectoryDelegate != null)
		{
			var temp = _onFinishedTrajectoryDelegate;
			_onFinishedTrajectoryDelegate = null;
			temp(arg);
		}
	}
	
	/// <summary>
	/// Checks y first, then x, then z, and stops at the first component that is off by more than
	/// EPSILON_POS; true means the position should be written.
	/// </summary>
	private static bool VectorsDiffer(ref Vector3 a, ref Vector3 b)
    {
		float delta	= a.y - b.y;
		bool result	= delta > EPSILON_POS || delta < -EPSILON_POS;

		if(!result)
		{
			delta	= a.x - b.x;
			result	= delta > EPSILON_POS || delta < -EPSILON_POS;
			if(!result)
			{
				delta	= a.z - b.z;
				result	= delta > EPSILON_POS || delta < -EPSILON_POS;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Compares the raw components against EPSILON_ROT, w first, and stops at the first difference.
	/// </summary>
	private static bool QuaternionsDiffer(ref Quaternion a, ref Quaternion b)
	{
		float delta	= a.w - b.w;
		bool result	= delta > EPSILON_ROT || delta < -EPSILON_ROT;

		if(!result)
		{
			delta	= a.x - b.x;
			result	= delta > EPSILON_ROT || delta < -EPSILON_ROT;
			if(!result)
			{
				delta = a.y - b.y;
				result = delta > EPSILON_ROT || delta < -EPSILON_ROT;
				if(!result)
				{
					delta = a.z - b.z;
					result = delta > EPSILON_ROT || delta < -EPSILON_ROT;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Per-frame trajectory step: advance _lengthTraveled, place the transform at that point,
	/// choose a rotation, then report completion.
	/// </summary>
	private void OnAnimatorMove_XZ_Trajectory()
	{
		// Time passed since start of trajectory
		_timePassed += Time.deltaTime;
		
		float curveFactor = 0;
		float curveRotationFactor = 0;

		if(_fixedDuration)
		{
			// A zero duration yields ratio 1 at once. The ratio is not clamped, so it exceeds 1
			// after _moveDuration has passed.
			var ratio = _moveDuration == 0 ? 1 : _timePassed / _moveDuration;

			if(_weightCurve != null)
			{
				// The transition curve's value divided by requiredDistanceToCover scales the
				// remaining path. The rotation curve's value is used further down as degrees
				// turned.
				curveFactor = _weightCurve.curveTransition.Evaluate(ratio) / _weightCurve.requiredDistanceToCover;
				curveRotationFactor = _weightCurve.curveRotation.Evaluate(ratio);
			}
			else
			{
				curveRotationFactor = curveFactor = ratio;
			}
			
			_lengthTraveled = _startPositionOnCurve + curveFactor * (_mover.Length - _startPositionOnCurve);
		}
		else
		{
			// Progress is the animation's movement along the path tangent at the current point. A
			// dot product above -0.1 is accepted, so slight backward motion still reduces
			// progress, while larger reversals are ignored. Without projection, the full length of
			// the root delta counts as progress whatever its direction.
			if(_projectDeltaToTrajectory && !_isApplyingTargetRotationAtTheEndOfTrajectory)
			{
				// project deltaPosition onto current direction
				Vector3 direction;
				_mover.PointAtLength(_lengthTraveled, out direction);
				direction.Normalize();
				var dot = Vector3.Dot(_animator.deltaPosition, direction);
				// Only do this when we are moving in the right direction
				if(dot > -0.1f)
					_lengthTraveled += dot * Time.timeScale;
			}
			else
				_lengthTraveled += _animator.deltaPosition.magnitude * Time.timeScale;
		}
		
		Vector3 direction2;
		
		// get position on trajectory
		var posOnTrajectory = _mover.PointAtLength(_lengthTraveled, out direction2);
		
		// ByAnimation adds the animator's vertical delta to the current height, ByPhysics keeps
		// the current height, and ByTrajectory keeps the path's own y.
		switch(_modeY)
		{
		case RootMotionModeY.ByAnimation:
			posOnTrajectory.y = _transform.position.y + _animator.deltaPosition.y;
			break;
		case RootMotionModeY.ByPhysics:
			posOnTrajectory.y = _transform.position.y;
			break;
		case RootMotionModeY.ByTrajectory:
			break;
		}
		
		if(VectorsDiffer(ref _transformPositionCache, ref posOnTrajectory))
		{
			_transform.position = posOnTrajectory;
			_transformPositionCache = posOnTrajectory;
		}
			// get look direction for next step
			_mover.PointAtLength(_lengthTraveled + DIRECTION_PREDICTION, out direction2);
			
			// Rotation priority: a timed move with a target rotation comes first, then the
			// end-of-path blend, then the targeter, and last the path's look-ahead direction.
			Quaternion targetRotation;
			
			if(_haveTargetRotation && _fixedDuration)
			{
				// Without a weight curve the time ratio slerps from the start rotation to
				// _targetRotation; Quaternion.Slerp clamps the ratio, so the rotation holds at the
				// target after the duration.
				if(_weightCurve == null)
					targetRotation = Quaternion.Slerp(_sourceRotation, _targetRotation, curveRotationFactor);
				else
				{
					// With a weight curve, the rotation curve supplies the degrees turned, and the
					// leftover z is blended in by the same fraction of the required angle.
					// Example: start 350, curve value 15 of 30 required, z 0 gives yaw 365.
					var curveFactorN = _weightCurve.requiredRotationAngle == 0 ? 1 : curveRotationFactor / _weightCurve.requiredRotationAngle;
					targetRotation = Quaternion.Euler(0,_targetInfo.x + curveRotationFactor + _targetInfo.z*Mathf.Clamp01(curveFactorN),0);
				}
			}
			else
				if(_haveTargetRotation && _mover.Length - _lengthTraveled < _matchRotationDistance)
				{
					// On entering the last _matchRotationDistance, the current rotation and
					// remaining length are captured once. The factor then falls from 1 to 0, so
					// the rotation goes from the captured rotation to _targetRotation at the end.
					if(!_isApplyingTargetRotationAtTheEndOfTrajectory)
					{
						_sourceRotation = _transform.rotation;
						_isApplyingTargetRotationAtTheEndOfTrajectory = true;
						_realDistanceForApplyingTargetRotationAtTheEndOfTrajectory = _mover.Length - _lengthTraveled;
					}
					
					float factor = 0;
					
					// Guards the division when the blend starts already at the end; factor stays 0
					// and the target rotation applies directly.
					if(_realDistanceForApplyingTargetRotationAtTheEndOfTrajectory > float.Epsilon)
					{
						factor = (_mover.Length - _lengthTraveled) / _realDistanceForApplyingTargetRotationAtTheEndOfTrajectory;
					}
					
					targetRotation = Quaternion.Slerp(_targetRotation, _sourceRotation, factor);
				}
				else if(_rotationTargeter != null)
				{
					// Turns toward the horizontal direction to the targeter's point, by at most
					// maxAngleSpeed degrees per second.
					var towards = _rotationTargeter() - _transform.position;
					towards.y = 0;
					
					targetRotation = Quaternion.LookRotation(Vector3.RotateTowards(_transform.forward, towards, maxAngleSpeed * Mathf.Deg2Rad * Time.deltaTime, MAX_MAGNITUDE_DELTA));
				}
				else
				{
					var towards = _transform.forward;
					// Follows the look-ahead tangent, with the heading error setting the turn
					// rate. Example: a 90 degree error samples angleSpeedCurve at 0.25 and lerps
					// from minAngleSpeed to maxAngleSpeed by that value.
					var angle = Vector3.Angle(new Vector3(towards.x, 0, towards.z), new Vector3(direction2.x, 0, direction2.z));
					var speedAngle = Mathf.Lerp(minAngleSpeed, maxAngleSpeed, angleSpeedCurve.Evaluate(angle / 360f));
					targetRotation = Quaternion.LookRotation(Vector3.RotateTowards(towards, new Vector3(direction2.x, 0, direction2.z), speedAngle * Mathf.Deg2Rad * Time.deltaTime, MAX_MAGNITUDE_DELTA));
				}
			
			if(QuaternionsDiffer(ref _transformRotationCache, ref targetRotation))
			{
				_transformRotationCache = targetRotation;
				_transform.rotation = targetRotation;
			}

		// Timed moves finish once elapsed time exceeds the duration, and animation-paced ones once
		// the remaining length is within float.Epsilon. The mode stays ByTrajectory afterwards,
		// and the cleared delegate keeps this from firing again.
		if((_timePassed > _moveDuration && _fixedDuration) || (!_fixedDuration && _mover.Length - _lengthTraveled <= float.Epsilon))
		{
			// Notify trajectory complete
			SafeCallFinishedDelegate(true);
		}
	}
	
	/// <summary>
	/// Applies the animation's root deltas directly. ByPhysics discards the vertical part, and
	/// ByTrajectory acts like ByAnimation here since there is no path.
	/// </summary>
	private void OnAnimatorMove_XZ_Animation()
	{
		Vector3 newPosition = _transform.position + _animator.deltaPosition;

		switch(_modeY)
		{
		case RootMotionModeY.ByAnimation:
			break;
		case RootMotionModeY.ByPhysics:
			newPosition.y = _transform.position.y;
			break;
		case RootMotionModeY.ByTrajectory:
			break;
		}

		if(VectorsDiffer(ref _transformPositionCache, ref newPosition))
		{
			_transform.position = newPosition;
			_transformPositionCache = newPosition;
		}

		var deltaRotation = _animator.deltaRotation;
		
		// Rotation is applied only when the delta differs from identity, and the cache records the
		// resulting world rotation.
		if(QuaternionsDiffer(ref NO_ROTATION, ref deltaRotation))
		{
			_transform.localRotation *= deltaRotation;
			_transformRotationCache = _transform.rotation;
		}
	}
	
	/// <summary>
	/// Holds the root at _fixedRootPosition horizontally; ByTrajectory takes the fixed point's own
	/// y as the height.
	/// </summary>
	private void OnAnimatorMode_XZ_FixedPosition()
	{
		Vector3 position = _fixedRootPosition;

		switch(_modeY)
		{
		case RootMotionModeY.ByAnimation:
			position.y = _transform.position.y + _animator.deltaPosition.y;
			break;
		case RootMotionModeY.ByPhysics:
			position.y = _transform.position.y;
			break;
		case RootMotionModeY.ByTrajectory:
			position.y = _fixedRootPosition.y;
			break;
		}

		if(VectorsDiffer(ref _transformPositionCache, ref position))
		{
			_transform.position = position;
			_transformPositionCache = _transform.position;
		}

		// With an explicit orientation the rotation is forced to it; otherwise the animator's
		// delta rotation still turns the character in place.
		if(_haveTargetRotation)
		{
			var rotation = _transform.rotation;
			if(QuaternionsDiffer(ref rotation, ref _fixedRootOrientation))
			{
				_transform.rotation = _fixedRootOrientation;
				_transformRotationCache = _fixedRootOrientation;
			}
		}
		else
		{
			var deltaRotation = _animator.deltaRotation;
			
			if(QuaternionsDiffer(ref NO_ROTATION, ref deltaRotation))
			{
				_transform.localRotation *= deltaRotation;
				_transformRotationCache = _transform.rotation;
			}
		}
	}

	/// <summary>
	/// Unity calls this in place of applying root motion itself; it dispatches on the XZ mode, and
	/// each handler resolves Y on its own.
	/// </summary>
	private void OnAnimatorMove()
	{
		switch(_modeXZ)
		{
		case RootMotionModeXZ.ByTrajectory:
			OnAnimatorMove_XZ_Trajectory();
			break;
		case RootMotionModeXZ.ByAnimation:
			OnAnimatorMove_XZ_Animation();
			break;
		case RootMotionModeXZ.ByFixedPoint:
			OnAnimatorMode_XZ_FixedPosition();
			break;
		}
	}

	#endregion //Methods
}
