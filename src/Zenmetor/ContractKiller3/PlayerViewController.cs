/*
 * Switches the player's view between third person, first person and scoped first person by driving
 * three reusable transition objects, each linking two views with a Forward and a Backward
 * direction. View-change messages arrive through OnViewChangeStarted, which runs an animated
 * transition, and OnViewChangeImmediately, which snaps to the end state. Update ticks whichever
 * transition is current, and each transition reports back through TransitionFinished, which
 * broadcasts MessageViewChangeFinished. The next transition is chosen from the view the current
 * transition is heading to, while _currentView holds the last requested view. Start must build the
 * transitions from the inspector timings before anything else uses them.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerViewController : MonoBehaviour, Message.ISubscriber, MessageViewChangeImmediately.ISubscriber, MessageViewChangeStarted.ISubscriber
    {
        /// <summary>
        /// Inspector-set timings in seconds, measured from the start of a transition as counted by
        /// its _timePassed. Each AnimationStartTime is the delay before the camera animation plays
        /// in that direction, and the other timings set when the hands, model, weapon or scope
        /// change.
        /// </summary>
        public float Third2FirstAnimationStartTime;
        public float Third2FirstPlayerAppearanceTime;
        public float Third2FirstHandsAppearanceTime;
        public float First2ThirdAnimationStartTime;
        public float First2ThirdPlayerDisappearanceTime;
        public float First2ThirdHandsDisappearanceTime;
        public float First2ScopeAnimationStartTime;
        public float First2ScopeScopeAppearanceTime;
        public float First2ScopeWeaponDisappearanceTime;
        public float Scope2FirstAnimationStartTime;
        public float Scope2FirstScopeDisappearanceTime;
        public float Scope2FirstWeaponAppearanceTime;
        public float Third2ScopeAnimationStartTime;
        public float Third2ScopePlayerDisappearance;
        public float Third2ScopeScopeAppearance;
        public float Scope2ThirdAnimationStartTime;
        public float Scope2ThirdPlayerAppearance;
        public float Scope2ThirdScopeDisappearance;
        PlayerController _playerController;

        /// <summary>
        /// Last requested view; it changes when a transition starts, not when it finishes, so
        /// GetView reports the destination while an animation is still running.
        /// </summary>
        private ViewType _currentView;

        /// <summary>
        /// Each object covers one pair of views: Forward goes from third to first person, from
        /// first person to scoped, or from third person to scoped, and Backward goes the other way.
        /// </summary>
        private ThirdToFirstViewTransition _thirdToFirstPersonViewTransition;
        private FirstToScopedViewTransition _firstPersonToScopedViewTransition;
        private ThirdToScopedViewTransition _thirdPersonToScopedViewTransition;
        private ViewTransition _currentTransition;

        public ViewType GetView()
        {
            return _currentView;
        }

        /// <summary>
        /// Used as the finish callback for every transition; it ignores the direction and announces
        /// _currentView, the most recently requested view.
        /// </summary>
        public void TransitionFinished(TransitionDirection direction)
        {
            GameMessenger.Get<MessageViewChangeFinished>().Send(_currentView);
        }

        /// <summary>
        /// Picks the transition by the view the current transition is heading to, not by
        /// _currentView. Asking for that same view skips any animation and announces the finish at
        /// once. For example, when heading to ThirdPerson and asked for FirstPersonZooming, the
        /// third-to-scoped transition restarts Forward.
        /// </summary>
        public void SetView(ViewType newView)
        {
            if (newView == _currentTransition.GetTargetView())
            {
                TransitionFinished(TransitionDirection.Forward);
                return;
            }

            // This value is kept only when no inner case matches; the third-to-first transition
            // then becomes current without being restarted.
            ViewTransition targetTransition = _thirdToFirstPersonViewTransition;

            switch (_currentTransition.GetTargetView())
            {
                case ViewType.FirstPerson:
                    switch (newView)
                    {
                        case ViewType.FirstPersonZooming:
                            targetTransition = _firstPersonToScopedViewTransition;
                            targetTransition.OnEnable(TransitionDirection.Forward, TransitionFinished);
                            break;
                        case ViewType.ThirdPerson:
                            targetTransition = _thirdToFirstPersonViewTransition;
                            targetTransition.OnEnable(TransitionDirection.Backward, TransitionFinished);
                            break;
                    }
                    break;

                case ViewType.ThirdPerson:
                    switch (newView)
                    {
                        case ViewType.FirstPersonZooming:
                            targetTransition = _thirdPersonToScopedViewTransition;
                            targetTransition.OnEnable(TransitionDirection.Forward, TransitionFinished);
                            break;
                        case ViewType.FirstPerson:
                            targetTransition = _thirdToFirstPersonViewTransition;
                            targetTransition.OnEnable(TransitionDirection.Forward, TransitionFinished);
                            break;
                    }
                    break;

                case ViewType.FirstPersonZooming:
                    switch (newView)
                    {
                        case ViewType.ThirdPerson:
                            targetTransition = _thirdPersonToScopedViewTransition;
                            targetTransition.OnEnable(TransitionDirection.Backward, TransitionFinished);
                            break;
                        case ViewType.FirstPerson:
                            targetTransition = _firstPersonToScopedViewTransition;
                            targetTransition.OnEnable(TransitionDirection.Backward, TransitionFinished);
                            break;
                    }
                    break;
            }

            _currentTransition = targetTransition;
            _currentView = newView;
        }

        /// <summary>
        /// Snaps to newView with no visible animation and also sets the player's cover hiding. The
        /// chosen transition and direction end on newView: for example, going from
        /// FirstPersonZooming to ThirdPerson runs the third-to-scoped transition Backward. Unlike
        /// SetView, it always restarts a transition, even when the view does not change.
        /// </summary>
        public void SetViewImmediately(ViewType newView)
        {
            // Default transition
            ViewTransition targetTransition = _thirdPersonToScopedViewTransition;
            var transitionDirection = TransitionDirection.Forward;

            switch (_currentTransition.GetTargetView())
            {
                case ViewType.ThirdPerson:
                    switch (newView)
                    {
                        case ViewType.ThirdPerson:
                            targetTransition = _thirdToFirstPersonViewTransition;
                            break;
                        case ViewType.FirstPerson:
                            targetTransition = _thirdToFirstPersonViewTransition;
                            break;
                        case ViewType.FirstPersonZooming:
                            targetTransition = _thirdPersonToScopedViewTransition;
                            break;
                    }
                    // ThirdPerson maps to the Backward end of the third-to-first transition; the
                    // other two targets are the Forward ends of their transitions.
                    transitionDirection = newView == ViewType.ThirdPerson ? TransitionDirection.Backward : TransitionDirection.Forward;
                    break;

                case ViewType.FirstPerson:
                    switch (newView)
                    {
                        case ViewType.ThirdPerson:
                            targetTransition = _thirdToFirstPersonViewTransition;
                            transitionDirection = TransitionDirection.Backward;
                            break;
                        case ViewType.FirstPerson:
                            targetTransition = _currentTransition; // no transition needed
                            transitionDirection = TransitionDirection.Forward;
                            break;
                        case ViewType.FirstPersonZooming:
                            targetTransition = _firstPersonToScopedViewTransition;
                            transitionDirection = TransitionDirection.Forward;
                            break;
                    }
                    break;

                case ViewType.FirstPersonZooming:
                    switch (newView)
                    {
                        case ViewType.ThirdPerson:
                            targetTransition = _thirdPersonToScopedViewTransition;
                            transitionDirection = TransitionDirection.Backward;
                            break;
                        case ViewType.FirstPerson:
                            targetTransition = _firstPersonToScopedViewTransition;
                            transitionDirection = TransitionDirection.Backward;
                            break;
                        case ViewType.FirstPersonZooming:
                            targetTransition = _firstPersonToScopedViewTransition;
                            transitionDirection = TransitionDirection.Forward;
                            break;
                    }
                    break;
            }

            // Cover hiding is turned on only for third person; both first-person views turn it
            // off.
            switch (newView)
            {
                case ViewType.ThirdPerson:
                    _playerController.HideInCover(true);
                    break;
                case ViewType.FirstPerson:
                case ViewType.FirstPersonZooming:
                    _playerController.HideInCover(false);
                    break;
            }

            _currentView = newView;
            // _currentTransition is set before SetImmediately because the camera's first-view
            // progress delegate reads it.
            _currentTransition = targetTransition;
            _currentTransition.SetImmediately(transitionDirection, TransitionFinished);
        }

        /// <summary>
        /// Ticks the current transition every frame; it keeps being ticked after it finishes, and
        /// its own Update handles that.
        /// </summary>
        void Update()
        {
            _currentTransition.Update();
        }

        /// <summary>
        /// Order matters here: InitTransitions needs _playerController for the visibility callback,
        /// and the transitions must be initialised before SetImmediately uses their animation
        /// state. The starting state is the third-to-first transition snapped Backward, which is
        /// third person.
        /// </summary>
        void Start()
        {
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeImmediately>().Subscribe(this);
            _playerController = GameplayController.PlayerController;
            _currentView = ViewType.ThirdPerson;
            InitTransitions();
            _currentTransition = _thirdToFirstPersonViewTransition;
            _thirdToFirstPersonViewTransition.SetImmediately(TransitionDirection.Backward, TransitionFinished);
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessageViewChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeImmediately>().Unsubscribe(this);
        }

        /// <summary>
        /// Builds the three transitions from the inspector timings and binds each one to its own
        /// camera animation state on the shared camera Animation. Constructor arguments follow each
        /// class's own order, so pair them carefully; for example, the third-to-scoped constructor
        /// takes player appearance, player disappearance, scope appearance, then scope
        /// disappearance.
        /// </summary>
        private void InitTransitions()
        {
            PlayerCameraController cameraController = GetComponentInChildren<PlayerCameraController>();
            // The delegate reads _currentTransition on each call, so the camera always follows
            // whichever transition is current.
            cameraController.InitFirstViewCameraState(() => _currentTransition.GetFirstViewStateProgress());
            _firstPersonToScopedViewTransition = new FirstToScopedViewTransition(
                First2ScopeScopeAppearanceTime,
                Scope2FirstScopeDisappearanceTime,
                Scope2FirstWeaponAppearanceTime,
                First2ScopeWeaponDisappearanceTime);
            _thirdPersonToScopedViewTransition = new ThirdToScopedViewTransition(
                Scope2ThirdPlayerAppearance,
                Third2ScopePlayerDisappearance,
                Third2ScopeScopeAppearance,
                Scope2ThirdScopeDisappearance);
            _thirdToFirstPersonViewTransition = new ThirdToFirstViewTransition(
                Third2FirstHandsAppearanceTime,
                First2ThirdHandsDisappearanceTime,
                Third2FirstPlayerAppearanceTime,
                First2ThirdPlayerDisappearanceTime);

            // Init takes the Forward animation delay and then the Backward one, e.g.
            // First2ScopeAnimationStartTime when scoping in.
            _firstPersonToScopedViewTransition.Init(
                cameraController.CameraZoomAnimationState,
                cameraController.CameraAnimation,
                First2ScopeAnimationStartTime,
                Scope2FirstAnimationStartTime,
                _playerController.SetPlayerModelVisibility);
            _thirdPersonToScopedViewTransition.Init(cameraController.Camera3ToZoomAnimationState,
                cameraController.CameraAnimation,
                Third2ScopeAnimationStartTime,
                Scope2ThirdAnimationStartTime,
                _playerController.SetPlayerModelVisibility);
            _thirdToFirstPersonViewTransition.Init(cameraController.CameraSwitchAnimationState,
                cameraController.CameraAnimation,
                Third2FirstAnimationStartTime,
                First2ThirdAnimationStartTime,
                _playerController.SetPlayerModelVisibility);
        }

        /// <summary>
        /// Message handlers: a view-change start takes the animated path, and an immediate change
        /// takes the snapping path.
        /// </summary>
        public void OnViewChangeStarted(ViewType viewType)
        {
            SetView(viewType);
        }

        public void OnViewChangeImmediately(ViewType viewType)
        {
            SetViewImmediately(viewType);
        }

    }
}
