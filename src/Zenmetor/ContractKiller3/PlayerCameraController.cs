/*
 * Drives the player's gameplay camera each frame by handing target position and look to one of
 * several camera control states, then smoothing, colliding and rolling the result. Update runs
 * first: it undoes last frame's collision pull-in, raycasts along the protagonist's look direction
 * to report an aimed-at destructible actor, counts down the arrival drag and blends the
 * first-person camera holder. LateUpdate then keeps or replaces the active state, reads the
 * parent's local position as a shift, and UpdatePosition moves, rotates and collision-corrects the
 * rig. Messenger subscriptions made in Awake feed in the HUD state and whether the player is
 * steering the camera, and OnDestroy removes them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Zenmetor.ContractKiller3
{
    public class PlayerCameraController : CameraController, Message.ISubscriber, MessageHUDState.ISubscriber, MessagePlayerControllCamera.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber
    {
        public Vector3 CameraOffsetOnRunning;
        public AnimationCurve CameraOffsetCurveOnArriving;
        public AnimationCurve CameraRotationCurveOnRunning;

        public float CollisionBias = 0.1f;
        public float SmoothTime = 0.1f;
        public float ShiftTime = 0.5f;
        public float SpringLength = 1f;
        public float PlayerNodesHeight = 1f;
        public float MaxNodesCount = 3;
        public float DistanceForOffsetOnLeaving = 2f;
        public float ProgressOnDragStart = 0.8f;
        public float DistanceForOffsetOnArriving = 2f;

        public Camera Camera;
        /// <summary>
        /// Awake adds the enemy team's layers to whatever is set here in the inspector, and the
        /// result is the mask used for aiming and obstacle raycasts.
        /// </summary>
        public LayerMask _enemiesLayerMask;
        public LayerMask _cameraOccludersMask;

        public Animation CameraAnimation { get { return _cameraAnimation; } }
        public AnimationState CameraSwitchAnimationState { get { return _cameraSwitchAnimationState; } }
        public AnimationState CameraZoomAnimationState { get { return _cameraZoomAnimationState; } }
        public AnimationState Camera3ToZoomAnimationState { get { return _camera3ToZoomAnimationState; } }

        public Transform HandsRoot;
        public Camera FirstPersonCamera;

        [SerializeField]
        private AnimationClip _cameraSwitchAnimation;

        [SerializeField]
        private AnimationClip _cameraZoomAnimation;

        [SerializeField]
        private AnimationClip _camera3ToZoomAnimation;

        /// <summary>
        /// The order of this list is the state priority: a new state is the first one in it that
        /// reports IsValid, as filled in by CollectStates.
        /// </summary>
        private List<ICameraControlState> _cameraControlStates = new List<ICameraControlState>();
        private ICameraControlState _currentCameraState;
        private bool _lastVisibility;
        private HUDState _currentState;

        private Animation _cameraAnimation;
        private AnimationState _cameraSwitchAnimationState;
        private AnimationState _cameraZoomAnimationState;
        private AnimationState _camera3ToZoomAnimationState;

        private bool _controlDisabled = false;
        private bool _playerControllCamera = true;

        private PlayerController _playerController;

        /// <summary>
        /// Camera position after collision correction in the latest LateUpdate, read by other code.
        /// </summary>
        public Vector3 lastUpdatedCameraPosition { get; private set; }

        /// <summary>
        /// Parent transform's local position, captured each LateUpdate and passed to the active
        /// state as an offset for its target position.
        /// </summary>
        private Vector3 _cameraShift;

        /// <summary>
        /// Distance the camera was pulled forward by the last collision correction; Update moves it
        /// back by this amount before anything else reads the camera position.
        /// </summary>
        private float _lastDelta = 0;

        private Camera _camera;
        private PlayerCameraAngleDamper _angleDamper;

        private RaycastHit _hit;

        /// <summary>
        /// Layers hit by RaycatsToDestructable; set back to the enemies mask on every HUD state
        /// change.
        /// </summary>
        private LayerMask _currentLayerMask;

        private MessageAimingToDestructable _message;

        private Vector3 _firstViewPlayerCameraPosition;
        private Func<float> _firstViewValueGetter;

        // Camera drag on arrive
        private float _arriveCameraDragTime = 0;
        /// <summary>
        /// Stays true from the start of a drag until the arrival has finished, so each arrival
        /// triggers the drag at most once.
        /// </summary>
        private bool _arriveDragStarted = false;

        /// <summary>
        /// Holds the result of the most recent RaycatsToDestructable call, from either the aiming
        /// raycast in Update or IsBehindObstacle.
        /// </summary>
        public RaycastHit lastCameraHit
        {
            get { return _hit; }
        }

        private void Awake()
        {
            // The camera, the damper and the animation states must be found before CollectStates
            // and the first LateUpdate, because both rely on them.
            _camera = GetComponentInChildren<Camera>();
            _angleDamper = GetComponent<PlayerCameraAngleDamper>();
            PrepareAnimationObjects();

            _playerController = GameplayController.PlayerController;

            // The enemy team mask is ORed in rather than assigned, so layers set in the inspector
            // stay in the mask.
            _enemiesLayerMask |= Actor.TeamManager.Instance.GetTeamMask(Actor.Team.Enemy);
            _currentLayerMask = _enemiesLayerMask;

            CollectStates();

            _message = GameMessenger.Get<MessageAimingToDestructable>();
            // The three subscriptions here must match the unsubscribes in OnDestroy, or the
            // messenger keeps a reference to a destroyed component.
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessagePlayerControllCamera>().Subscribe(this);
        }

        private void OnDestroy()
        {
            // Gives the active state its Exit call before the list is emptied.
            ClearStates();

            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerControllCamera>().Unsubscribe(this);

            _cameraAnimation = null;
            _cameraSwitchAnimationState = null;
            _cameraZoomAnimationState = null;
            _camera3ToZoomAnimationState = null;
            _playerController = null;
            _camera = null;
            _message = null;
            _angleDamper = null;
        }

        private void Update()
        {
            if (_controlDisabled) return;

            // Restores the position the camera had before the collision correction in the previous
            // LateUpdate, so the aiming raycast starts from the uncorrected spot. Example: a wall
            // pulled the camera 1.1 units forward, so it now moves 1.1 units back along its
            // forward axis.
            _camera.transform.position -= _lastDelta * _camera.transform.forward;

            Vector3 position = _camera.ScreenToWorldPoint(Vector3.zero);
            Vector3 direction = _playerController.Protagonist.lookingBehaviour.lookDirection;

            Collider hitedCollider;
            // Unlimited range along the protagonist's look direction, so the nearest collider on
            // the current mask decides what is aimed at.
            Destructible.Destructible destructible = RaycatsToDestructable(position, direction, Mathf.Infinity, out hitedCollider);

            Actor.DestructibleActor destroyActor = null;
            if (destructible != null && destructible.enabled)
            {
                // The message carries the DestructibleActor found on the hit destructible or one
                // of its parents; disabled destructibles and hits without one send nothing.
                destroyActor = NGUITools.FindInParents<Actor.DestructibleActor>(destructible.transform);
            }

            if (destroyActor != null)
            {
                _message.Send(destroyActor);
            }

            if (_arriveCameraDragTime > 0)
            {
                // Counts down the arrival drag that UpdatePosition starts; UpdatePosition only
                // reads this timer.
                _arriveCameraDragTime -= Time.deltaTime;
            }

            if (_firstViewValueGetter != null)
            {
                // Blends the first-person camera holder from the local origin (getter value 0) to
                // the position captured in InitFirstViewCameraState (value 1); a value of 0.5
                // places it halfway.
                FirstPersonCamera.transform.parent.localPosition = Vector3.Lerp(Vector3.zero, _firstViewPlayerCameraPosition, _firstViewValueGetter());
            }
        }

        private void LateUpdate()
        {
            // State selection runs even while control is disabled, so states keep updating and can
            // switch; only positioning is skipped.
            UpdateState();

            if (_controlDisabled) return;

            _cameraShift = transform.parent.localPosition;
            UpdatePosition();
        }

        public void OnHUDStateChanged(HUDState state)
        {
            _currentState = state;
            _currentLayerMask = _enemiesLayerMask;
        }

        public void OnPlayerNodeChangeFinished(PlayerNode node)
        {

        }

        public void OnPlayerCameraControllStateChanged(bool controlling)
        {
            _playerControllCamera = controlling;
        }

        /// <summary>
        /// Disabling also stops the camera Animation and disables its three states, so no animated
        /// camera motion goes on. Enabling only clears the flag and does not restart any animation.
        /// </summary>
        public void SetControl(bool enable)
        {
            _controlDisabled = !enable;

            if (!enable)
            {
                _cameraSwitchAnimationState.enabled = false;
                _cameraZoomAnimationState.enabled = false;
                _camera3ToZoomAnimationState.enabled = false;
                _cameraAnimation.Stop();
            }
        }

        public bool IsBehindObstacle(Unit unit)
        {
            // Casts from the camera toward the unit's aim point and stops at that distance, so
            // colliders beyond the unit are ignored; only layers in the current mask count.
            Vector3 position = _camera.ScreenToWorldPoint(Vector3.zero);
            Vector3 direction = unit.aimPoint - position;

            Collider col;
            var destructible = RaycatsToDestructable(position, direction, direction.magnitude, out col);

            // Если удалось найти destructible, причем враг не юнит, находящийся в позиции прицела
            // иди первое что прицел настиг был не юнитом - значит юнит чем-то перекрыт
            return unit.destructible != destructible && destructible != null || (col != null && destructible == null);
        }

        /// <summary>
        /// Call this while the first-person holder sits at its full first-person position, because
        /// that local position becomes the endpoint that a getter value of 1 maps to.
        /// </summary>
        public void InitFirstViewCameraState(Func<float> firstViewValueGetter)
        {
            _firstViewValueGetter = firstViewValueGetter;
            _firstViewPlayerCameraPosition = FirstPersonCamera.transform.parent.localPosition;
        }

        /// <summary>
        /// Looks up the AnimationStates by clip name and then drops the clip references, so it can
        /// only run once; a second call would read names from null clips.
        /// </summary>
        private void PrepareAnimationObjects()
        {
            _cameraAnimation = _camera.GetComponent<Animation>();
            _cameraSwitchAnimationState = _cameraAnimation[_cameraSwitchAnimation.name];
            _cameraZoomAnimationState = _cameraAnimation[_cameraZoomAnimation.name];
            _camera3ToZoomAnimationState = _cameraAnimation[_camera3ToZoomAnimation.name];

            _cameraSwitchAnimation = null;
            _cameraZoomAnimation = null;
            _camera3ToZoomAnimation = null;
        }

        private void UpdatePosition()
        {
            // The active state gives the base target; the arrival drag below can only push it
            // along the rig's forward axis.
            Vector3 targetPosition = _currentCameraState.GetTargetPosition(_cameraShift);
            // Camera drag on arrive
            if (!_playerControllCamera && _playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress && _arriveCameraDragTime <= 0 && !_arriveDragStarted)
            {
                MatchTargetCurve arriveCurve = _playerController.Protagonist.nodeArrivalBehaviour.arriveCurve;
                float distanceFromTarget = _playerController.Protagonist.rootMotion.GetDistanceToTarget();
                // Fraction of the arrival distance already covered. Example:
                // requiredDistanceToCover 10 and 1.5 left gives 0.85, which meets the default
                // ProgressOnDragStart of 0.8, so the drag starts.
                float progress = Mathf.Clamp01((arriveCurve.requiredDistanceToCover - distanceFromTarget) / arriveCurve.requiredDistanceToCover);
                if (progress >= ProgressOnDragStart)
                {
                    _arriveDragStarted = true;
                    // The drag lasts as long as the time of the curve's last key.
                    _arriveCameraDragTime = CameraOffsetCurveOnArriving.keys[CameraOffsetCurveOnArriving.keys.Length - 1].time;
                }
            }

            if (_arriveCameraDragTime > 0)
            {
                float maxTime = CameraOffsetCurveOnArriving.keys[CameraOffsetCurveOnArriving.keys.Length - 1].time;
                
                // Elapsed drag time is the curve length minus the time left, so the curve plays
                // from its start. With a 0.5 s curve and 0.2 s left, it is sampled at 0.3 s.
                float timeCurve = CameraOffsetCurveOnArriving.Evaluate(maxTime - _arriveCameraDragTime);
                targetPosition += transform.forward * timeCurve;
            }
            else if (!_playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress)
            {
                // The flag resets only once the timer has run out and the arrival is over, so a
                // second drag cannot start during the same arrival.
                _arriveDragStarted = false;
            }

            // The velocity starts at zero on every call, so SmoothDamp gets no velocity from
            // earlier frames.
            Vector3 shiftVeloctity = Vector3.zero;
            transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref shiftVeloctity, SmoothTime);
            UpdateCameraRotation();
            // Collision is tested from the unsmoothed target, while the rig's new position is the
            // point used for the model visibility check.
            DispatchCameraCollisions(targetPosition, transform.position);
        }

        private void UpdateCameraRotation()
        {
            // The angle damper filters the state's target look. For every state except
            // player-controlled camera, the protagonist's look orientation then follows the
            // camera.
            transform.rotation = _angleDamper.GetRotation(_currentCameraState.GetTargetLook());
            if (!(_currentCameraState is CameraOnPlayerControlState))
            {
                _playerController.Protagonist.lookingBehaviour.lookOrientation = transform.rotation;
            }

            float runningProgress = _currentCameraState.GetRunngingProgress();
            // Rolls around the view axis by the state's shaking angle scaled by running progress,
            // so no roll is added when progress is 0.
            transform.Rotate(Vector3.forward, _currentCameraState.GetShakingAngle() * runningProgress);
        }

        private void DispatchCameraCollisions(Vector3 cameraDestPoint, Vector3 trackingPoint)
        {
            Debug.DrawRay(cameraDestPoint, -_camera.transform.forward);

            RaycastHit hitInfo;
            // Casts backward from the target point over the target-to-camera distance plus
            // CollisionBias, on occluder layers only. On a hit the camera is placed CollisionBias
            // in front of the occluder, and _lastDelta records how far it moved. Example: camera 3
            // units behind the target, occluder at 2, bias 0.1: the camera ends 1.9 behind and
            // _lastDelta is 1.1.
            if (Physics.Raycast(cameraDestPoint, -_camera.transform.forward, out hitInfo, (_camera.transform.position - cameraDestPoint).magnitude + CollisionBias, _cameraOccludersMask))
            {
                Vector3 forward = _camera.transform.forward;
                forward.Normalize();
                _lastDelta = (_camera.transform.position - hitInfo.point - CollisionBias * _camera.transform.forward).magnitude;
                _camera.transform.position = hitInfo.point + CollisionBias * _camera.transform.forward;
            }
            else
            {
                _lastDelta = 0f;
            }

            // Player model hiding applies only in the two normal sync HUD states.
            if (_currentState == HUDState.NormalSyncLocal || _currentState == HUDState.NormalSyncPvP)
            {
                float playerDistSqr = (trackingPoint - _camera.transform.position).sqrMagnitude;

                // Squared distance is compared with SpringLength as it stands. With SpringLength 4
                // the model hides when the camera comes closer than 2 units to the tracking point.
                // SetPlayerModelVisibility is called only when the result changes.
                bool visibility = playerDistSqr > SpringLength;
                if (_lastVisibility != visibility)
                {
                    _playerController.SetPlayerModelVisibility(visibility);
                }
                _lastVisibility = visibility;
            }

            lastUpdatedCameraPosition = _camera.transform.position;
        }

        private Destructible.Destructible RaycatsToDestructable(Vector3 pos, Vector3 dir, float distance, out Collider collider)
        {
            Zenmetor.Destructible.Destructible destructible = null;

            collider = null;

            // Writes into _hit, which lastCameraHit exposes. The collider is returned for any hit,
            // but a destructible only when that collider has a Hitable.
            if (Physics.Raycast(pos, dir, out _hit, distance, _currentLayerMask))
            {
                collider = _hit.collider;
                Zenmetor.Destructible.Hitable hitable = _hit.collider.GetComponent<Zenmetor.Destructible.Hitable>();
                if (hitable != null)
                {
                    destructible = hitable.destructible;
                }
            }
            return destructible;
        }

        private void CollectStates()
        {
            // Every state is built from the same inspector values; the states differ only by type
            // and whether they take the running offset.
            _cameraControlStates.Add(new CameraOnPlayerControlState(CameraRotationCurveOnRunning, PlayerNodesHeight, this.transform, DistanceForOffsetOnLeaving, DistanceForOffsetOnArriving));
            _cameraControlStates.Add(new CameraOnRunningBetweenRoomsState(CameraRotationCurveOnRunning, PlayerNodesHeight, this.transform, DistanceForOffsetOnLeaving, DistanceForOffsetOnArriving, CameraOffsetOnRunning));
            _cameraControlStates.Add(new CameraOnRunningForwardState(CameraRotationCurveOnRunning, PlayerNodesHeight, this.transform, DistanceForOffsetOnLeaving, DistanceForOffsetOnArriving, CameraOffsetOnRunning));
            _cameraControlStates.Add(new CameraOnLeavingFrontlineState(CameraRotationCurveOnRunning, PlayerNodesHeight, this.transform, DistanceForOffsetOnLeaving, DistanceForOffsetOnArriving, CameraOffsetOnRunning));
            _cameraControlStates.Add(new CameraOnArrivingToNewFrontlineState(CameraRotationCurveOnRunning, PlayerNodesHeight, this.transform, DistanceForOffsetOnLeaving, DistanceForOffsetOnArriving, CameraOffsetOnRunning));
            _cameraControlStates.Add(new CameraOnChangeCoverOnFrontlineState(CameraRotationCurveOnRunning, PlayerNodesHeight, this.transform, DistanceForOffsetOnLeaving, DistanceForOffsetOnArriving, CameraOffsetOnRunning));
            _cameraControlStates.Add(new CameraOnRunningThroughRoomState(CameraRotationCurveOnRunning, PlayerNodesHeight, this.transform, DistanceForOffsetOnLeaving, DistanceForOffsetOnArriving, CameraOffsetOnRunning));
            _cameraControlStates.Add(new DefaultCameraState(CameraRotationCurveOnRunning, PlayerNodesHeight, this.transform, DistanceForOffsetOnLeaving, DistanceForOffsetOnArriving));
        }

        private void ClearStates()
        {
            if (_currentCameraState != null)
            {
                _currentCameraState.Exit();
            }
            _cameraControlStates.Clear();
        }

        private void UpdateState()
        {
            // Every state, not only the active one, receives the current player-control flag each
            // frame before validity is checked.
            _cameraControlStates.ForEach(s => s.UpdateControlling(_playerControllCamera));
            if (_currentCameraState == null || !_currentCameraState.IsValid())
            {
                if (_currentCameraState != null)
                {
                    // The old state gets Exit before the new one gets Enter, and a new state is
                    // chosen only when the current one is missing or invalid.
                    _currentCameraState.Exit();
                }
                _currentCameraState = GetValidCameraState();
                _currentCameraState.Enter();
            }
            _currentCameraState.Update();
        }

        private ICameraControlState GetValidCameraState()
        {
            return _cameraControlStates.Find(s => s.IsValid());
        }
    }
}
