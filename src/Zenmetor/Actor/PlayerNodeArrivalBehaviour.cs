/*
 * Drives the player's arrival animation at a cover or door node and matches root motion to a
 * stored target curve. PerformNodeArrival picks a curve name from the node and crouch parameters,
 * loads that curve through a name-keyed cache, sets animator parameters and hooks the animation
 * layer's transition events. When one of the listed arrival transitions starts, MatchTargetNode
 * hands the curve to root motion. FinishArrive then runs the caller's callback once and unhooks
 * the events. RequiredNodeArrivalDistance writes to the same current-curve field, so a query can
 * replace the curve that a later arrival reuses. Init must run first, because the other methods
 * use the references it fetches.
 */
using System;
using System.Collections.Generic;
using Zenmetor.CharacterActor;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Zenmetor.Actor
{
    public class PlayerNodeArrivalBehaviour : Actor.Behaviour
    {
        /// <summary>
        /// Values written to the base layer action of the animation behaviour: 61 for door nodes
        /// and 60 for every other node. OnTransitionEnded resets the action to 0.
        /// </summary>
        const int ARRIVE_ACTION_ID          = 60;
        const int ARRIVE_TO_DOOR_ACTION_ID  = 61;
        
        /// <summary>
        /// GetCurveByName loads each curve from this prefix plus the curve name, e.g.
        /// "MatchTargeting/arrive_forward_left".
        /// </summary>
        public const string MATCH_TARGET_CURVE_PATH = "MatchTargeting/";
        /// <summary>
        /// Curve names for crouching (non-standing) nodes; GetCurveName chooses among them by node
        /// side, crouch type and crouch side.
        /// </summary>
        const string ARRIVE_SIT_FWD_L_CURVE         = "arrive_forward_left";
        const string ARRIVE_SIT_FWD_R_CURVE         = "arrive_forward_right";
        const string ARRIVE_SIT_R_T_L_CURVE         = "arrive_right_to_left";
        const string ARRIVE_SIT_R_T_R_CURVE         = "arrive_right_to_right";
        const string ARRIVE_SIT_L_T_R_CURVE         = "arrive_left_to_right";
        const string ARRIVE_SIT_L_T_L_CURVE         = "arrive_left_to_left";
        
        /// <summary>
        /// Curve names for standing nodes, chosen the same way as the crouching ones and carrying a
        /// "stand_" prefix.
        /// </summary>
        const string ARRIVE_STAND_FWD_R_CURVE         = "stand_arrive_forward_right";
        const string ARRIVE_STAND_FWD_L_CURVE         = "stand_arrive_forward_left";
        const string ARRIVE_STAND_R_T_L_CURVE         = "stand_arrive_right_to_left";
        const string ARRIVE_STAND_R_T_R_CURVE         = "stand_arrive_right_to_right";
        const string ARRIVE_STAND_L_T_R_CURVE         = "stand_arrive_left_to_right";
        const string ARRIVE_STAND_L_T_L_CURVE         = "stand_arrive_left_to_left";
        
        /// <summary>
        /// Curve names for door nodes, split by node side and by whether the door is the Auto type.
        /// </summary>
        const string ARRIVE_TO_DOOR_RIGHT_CURVE       = "arrive_to_door_right";
        const string ARRIVE_TO_DOOR_LEFT_CURVE        = "arrive_to_door_left";
        const string ARRIVE_TO_AUTO_DOOR_LEFT_CURVE   = "arrive_to_automated_door_left";
        const string ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE  = "arrive_to_automated_door_right";

        private AnimationBehaviour  _animationBeh;
        private IRootMotion         _rootMotion;
        private IMotionBehaviour    _motionBehaviour;
        /// <summary>
        /// Curve in use. PerformNodeArrival and RequiredNodeArrivalDistance both replace it when
        /// the computed name differs, and MatchTargetNode passes it to root motion.
        /// </summary>
        private MatchTargetCurve    _currentCurve;
        /// <summary>
        /// Caller's completion callback; it is cleared after it runs, so it fires at most once per
        /// arrival.
        /// </summary>
        private Action              _onFinished;
        private PlayerNode          _targetNode;
        
        /// <summary>
        /// Loaded curves keyed by name. Only successful loads are stored, so a missing asset is
        /// looked up again on each request.
        /// </summary>
        private Dictionary<string, MatchTargetCurve> _curvesCache;

        /// <summary>
        /// Set when the door-opening parameter watch fires; reset to false at the start of each
        /// arrival.
        /// </summary>
        public bool isDoorOpened { get; private set; }
        /// <summary>
        /// True from the start of a matched arrival transition until FinishArrive completes. It
        /// also gates the motion-tag end case in OnTransitionEnded.
        /// </summary>
        public bool arriveInProgress { get; private set; }

        public MatchTargetCurve arriveCurve { get { return _currentCurve; } }
        
        #region Animation
        /// <summary>
        /// When a transition with this tag starts, XZ root motion goes back to following the
        /// animation.
        /// </summary>
        private static int TAG_GO_TO_DOOR        = Animator.StringToHash("exit_from_door_cover");
        /// <summary>
        /// Animator parameter watched during door arrivals; it triggers OpenDoor.
        /// </summary>
        private static int OPEN_DOOR_CURVE_ID    = Animator.StringToHash("door_opening");
		
		/// <summary>
		/// Animator parameter watched on every arrival; it triggers ControllCamera.
		/// </summary>
		private static int PLAYER_CAN_START_CONTROLL_CAMERA = Animator.StringToHash("player_controll_camera");

        /// <summary>
        /// Ending a transition with either of these tags can finish the arrival; see
        /// OnTransitionEnded.
        /// </summary>
        private static int TAG_CROUCH = Animator.StringToHash("crouch_idle");
        private static int TAG_CONTINUE_RUNNING = Animator.StringToHash("motion");
        
        /// <summary>
        /// Transition tags that count as the arrival move. The start of any key begins curve
        /// matching, and its end clears the base layer action. Init preloads the curves named in
        /// the values.
        /// </summary>
        private Dictionary<int, string> AvailaibleTransitionsArriveStart = new Dictionary<int, string>()
        {
            { Animator.StringToHash("arrive_left_to_right"),        ARRIVE_SIT_L_T_R_CURVE  },
            { Animator.StringToHash("arrive_left_to_left"),         ARRIVE_SIT_L_T_R_CURVE  },
            { Animator.StringToHash("arrive_right_to_right"),       ARRIVE_SIT_R_T_R_CURVE  }, 
            { Animator.StringToHash("arrive_right_to_left"),        ARRIVE_SIT_R_T_L_CURVE  },
            { Animator.StringToHash("arrive_forward_left"),         ARRIVE_SIT_FWD_L_CURVE  },
            { Animator.StringToHash("arrive_forward_right"),        ARRIVE_SIT_FWD_R_CURVE  },
            
            { Animator.StringToHash("stand_arrive_left_to_right"),  ARRIVE_STAND_L_T_R_CURVE  },
            { Animator.StringToHash("stand_arrive_left_to_left"),   ARRIVE_STAND_L_T_L_CURVE  },
            { Animator.StringToHash("stand_arrive_right_to_right"), ARRIVE_STAND_R_T_R_CURVE  }, 
            { Animator.StringToHash("stand_arrive_right_to_left"),  ARRIVE_STAND_R_T_L_CURVE  },
            { Animator.StringToHash("stand_arrive_forward_left"),   ARRIVE_STAND_FWD_L_CURVE  },
            { Animator.StringToHash("stand_arrive_forward_right"),  ARRIVE_STAND_FWD_R_CURVE  },
            
            
            { Animator.StringToHash("arrive_to_door_left"),                 ARRIVE_TO_DOOR_LEFT_CURVE           },
            { Animator.StringToHash("arrive_to_door_right"),                ARRIVE_TO_DOOR_RIGHT_CURVE          },
            { Animator.StringToHash("arrive_to_automated_door_left"),       ARRIVE_TO_AUTO_DOOR_LEFT_CURVE      },
            { Animator.StringToHash("arrive_to_automated_door_right"),      ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE     },
        };
        #endregion
        
        #region Behaviour

        public override void Init(Zenmetor.Actor.Actor actor)
        {
            base.Init(actor);

            // The actor must implement ICharacterAnimation and IActorMotion, or these casts throw.
            _animationBeh = ((ICharacterAnimation) actor).animationBehaviour;
            _rootMotion = ((IActorMotion) actor).rootMotion;
            _motionBehaviour = ((IActorMotion) actor).motionBehaviour;
            _curvesCache = new Dictionary<string, MatchTargetCurve>();

            // Preloads the curve for each table value, so later GetCurveByName calls for those
            // names are cache hits.
            foreach (string curveName in AvailaibleTransitionsArriveStart.Values)
                GetCurveByName(curveName);
        }

        public override void Cleanup()
        {
            // Only the fetched references are dropped; the curve cache and the current curve are
            // kept.
            _animationBeh = null;
            _rootMotion = null;
            _motionBehaviour = null;
            
            base.Cleanup();
        }

        public void PerformNodeArrival(PlayerNode targetNode, PlayerNodeLink.CrouchTypesEnum crouchType, PlayerNodeLink.CrouchingSideEnum crouchSide, Action onFinished)
        {
            // These handlers stay attached until FinishArrive runs with complete set to true,
            // which is the only place they are removed.
            _animationBeh.baseLayerTransitionTagEventStart += OnTransitionStarted;
            _animationBeh.baseLayerTransitionTagEventEnd   += OnTransitionEnded;
            
            // Keeps the current curve when its name matches, e.g. after
            // RequiredNodeArrivalDistance computed it for the same node and crouch parameters.
            // Otherwise the curve is replaced, and a failed load leaves it null.
            string curveName = GetCurveName(targetNode, crouchType, crouchSide);
            if (_currentCurve == null || curveName != _currentCurve.name) 
                _currentCurve = GetCurveByName(curveName);
            
            _onFinished = onFinished;
            _targetNode = targetNode;
            isDoorOpened = false;
            arriveInProgress = false;
            // Zeroes movement speed before the arrival animation takes over.
            _motionBehaviour.moveSpeed = 0;
            // "side" is true for any overpass type other than Left, matching the right-hand curves
            // that GetCurveName picks.
            _animationBeh.animator.SetBool("side", (_targetNode.NodeOverpassType != PlayerNode.OverpassType.Left));
            _animationBeh.animator.SetBool("isStanding", _targetNode.IsStandingNode);
            
            _animationBeh.AddParameterWatch(PLAYER_CAN_START_CONTROLL_CAMERA, ControllCamera);
            // Door nodes get the door action and the door_type parameter; other nodes get the
            // arrive action with a direction value.
            if (targetNode.IsDoorNode)
            {
                _animationBeh.BaseLayerAction = ARRIVE_TO_DOOR_ACTION_ID;
                _animationBeh.animator.SetInteger("door_type", (int)_targetNode.TypeOfDoor);
                _animationBeh.AddParameterWatch(OPEN_DOOR_CURVE_ID, OpenDoor);
            }
            else
            {
                _animationBeh.BaseLayerAction = ARRIVE_ACTION_ID;
                // Arrive value: 0 for Forward or any other type, -1 for Flip or Slide from the
                // left, and 1 for Flip or Slide from any other side. For example, Slide from the
                // right gives 1.
                int actionIdentifier = 0;
                if (crouchType == PlayerNodeLink.CrouchTypesEnum.Flip || crouchType == PlayerNodeLink.CrouchTypesEnum.Slide)
                {
                    actionIdentifier = (crouchSide == PlayerNodeLink.CrouchingSideEnum.Left) ? -1 : 1;
                }
                _animationBeh.animator.SetInteger("arrive", actionIdentifier);
            }
        }
        
		/// <summary>
		/// Returns the chosen curve's requiredDistanceToCover, or 0 when the curve cannot be
		/// loaded. Like PerformNodeArrival, it stores the chosen curve as the current one.
		/// </summary>
		public float RequiredNodeArrivalDistance(PlayerNode targetNode, PlayerNodeLink.CrouchTypesEnum crouchType, PlayerNodeLink.CrouchingSideEnum crouchSide)
        {
            string curveName = GetCurveName(targetNode, crouchType, crouchSide);
            if (_currentCurve == null || curveName != _currentCurve.name)
                _currentCurve = GetCurveByName(curveName);

            return _currentCurve != null ? _currentCurve.requiredDistanceToCover : 0;
        }

        /// <summary>
        /// Runs when the watched camera parameter fires and sends true to camera-control listeners.
        /// </summary>
        private void ControllCamera()
        {
			GameMessenger.Get<MessagePlayerControllCamera>().Send(true);
		}
        
        /// <summary>
        /// Sends the target node to door-opening listeners and records that the door has opened.
        /// </summary>
        private void OpenDoor()
        {
			GameMessenger.Get<MessagePlayerStartOpeningDoor>().Send(_targetNode);
			isDoorOpened = true;
        }
        
        #endregion

        /// <summary>
        /// Builds the name from three choices: door or not, standing or crouching, and side, where
        /// any overpass type other than Left counts as right. Door nodes use the automatic-door
        /// curve for Auto and the plain door curve for Wing or any other door type. Other nodes use
        /// the forward curve for Forward or an unlisted crouch type. For Flip or Slide, a Left
        /// crouch side picks left_to_X and any other side picks right_to_X. Example: standing node,
        /// Right overpass, Flip from the Left gives "stand_arrive_left_to_right".
        /// </summary>
        private string GetCurveName(PlayerNode targetNode, PlayerNodeLink.CrouchTypesEnum crouchType, PlayerNodeLink.CrouchingSideEnum crouchSide)
        {
            string res = string.Empty;
            if(targetNode.IsDoorNode)
            {
                if(targetNode.NodeOverpassType != PlayerNode.OverpassType.Left)
                {
                    res = ARRIVE_TO_DOOR_RIGHT_CURVE;
                    switch(targetNode.TypeOfDoor) 
                    {
                        case PlayerNode.DoorType.Wing:
                            res = ARRIVE_TO_DOOR_RIGHT_CURVE;
                            break;
                        case PlayerNode.DoorType.Auto:
                            res = ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE;
                            break;
                    }
                }
                else
                {
                    res = ARRIVE_TO_DOOR_LEFT_CURVE;
                    switch(targetNode.TypeOfDoor) 
                    {
                        case PlayerNode.DoorType.Wing:
                            res = ARRIVE_TO_DOOR_LEFT_CURVE;
                            break;
                        case PlayerNode.DoorType.Auto:
                            res = ARRIVE_TO_AUTO_DOOR_LEFT_CURVE;
                            break;
                    }
                }
            }
            else
            {
                if (targetNode.IsStandingNode)
                {
                    if(targetNode.NodeOverpassType != PlayerNode.OverpassType.Left)
                    {
                        switch(crouchType)
                        {
                            case PlayerNodeLink.CrouchTypesEnum.Forward:
                                res = ARRIVE_STAND_FWD_R_CURVE;
                                break;
                            case PlayerNodeLink.CrouchTypesEnum.Slide:
                            case PlayerNodeLink.CrouchTypesEnum.Flip:
                                if(crouchSide != PlayerNodeLink.CrouchingSideEnum.Left)
                                {
                                    res = ARRIVE_STAND_R_T_R_CURVE;
                                }
                                else
                                {
                                    res = ARRIVE_STAND_L_T_R_CURVE;
                                }
                                break;
                            default:
                                res = ARRIVE_STAND_FWD_R_CURVE;
                                break;
                        }
                    }
                    else
                    {
                        switch(crouchType)
                        {
                            case PlayerNodeLink.CrouchTypesEnum.Forward:
                                res = ARRIVE_STAND_FWD_L_CURVE;
                                break;
                            case PlayerNodeLink.CrouchTypesEnum.Slide:
                            case PlayerNodeLink.CrouchTypesEnum.Flip:
                                if(crouchSide != PlayerNodeLink.CrouchingSideEnum.Left)
                                {
                                    res = ARRIVE_STAND_R_T_L_CURVE;
                                }
                                else
                                {
                                    res = ARRIVE_STAND_L_T_L_CURVE;
                                }
                                break;
                            default:
                                res = ARRIVE_STAND_FWD_L_CURVE;
                                break;
                        }
                    }
                }
                else
                {
                    if(targetNode.NodeOverpassType != PlayerNode.OverpassType.Left)
                    {
                        switch(crouchType)
                        {
                            case PlayerNodeLink.CrouchTypesEnum.Forward:
                                res = ARRIVE_SIT_FWD_R_CURVE;
                                break;
                            case PlayerNodeLink.CrouchTypesEnum.Slide:
                            case PlayerNodeLink.CrouchTypesEnum.Flip:
                                if(crouchSide != PlayerNodeLink.CrouchingSideEnum.Left)
                                {
                                    res = ARRIVE_SIT_R_T_R_CURVE;
                                }
                                else
                                {
                                    res = ARRIVE_SIT_L_T_R_CURVE;
                                }
                                break;
                            default:
                                res = ARRIVE_SIT_FWD_R_CURVE;
                                break;
                        }
                    }
                    else
                    {
                        switch(crouchType)
                        {
                            case PlayerNodeLink.CrouchTypesEnum.Forward:
                                res = ARRIVE_SIT_FWD_L_CURVE;
                                break;
                            case PlayerNodeLink.CrouchTypesEnum.Slide:
                            case PlayerNodeLink.CrouchTypesEnum.Flip:
                                if(crouchSide != PlayerNodeLink.CrouchingSideEnum.Left)
                                {
                                    res = ARRIVE_SIT_R_T_L_CURVE;
                                }
                                else
                                {
                                    res = ARRIVE_SIT_L_T_L_CURVE;
                                }
                                break;
                            default:
                                res = ARRIVE_SIT_FWD_L_CURVE;
                                break;
                        }
                    }
                }
            }
            return res;
        }
        
        /// <summary>
        /// Returns the cached curve, or else loads the prefix plus the name; a failed load or an
        /// asset of another type yields null. With no cache, as before Init, it loads on every call
        /// and stores nothing.
        /// </summary>
        private MatchTargetCurve GetCurveByName(string curveName)
        {
            MatchTargetCurve mtc = null;
            if (_curvesCache != null)
            {
                if (!_curvesCache.TryGetValue(curveName, out mtc))
                {
                    mtc = Utils.Load(MATCH_TARGET_CURVE_PATH + curveName) as MatchTargetCurve;
                    if (mtc != null)
                        _curvesCache.Add(curveName, mtc);
                }
            }
            else
                mtc = Utils.Load(MATCH_TARGET_CURVE_PATH + curveName) as MatchTargetCurve;

            return mtc;
        }

        /// <summary>
        /// The start of any listed arrival tag begins curve matching toward the node. The door exit
        /// tag instead returns XZ root motion to the animation.
        /// </summary>
        void OnTransitionStarted(int transitionID)
        {
            if (AvailaibleTransitionsArriveStart.ContainsKey(transitionID))
                MatchTargetNode();
            else if (transitionID == TAG_GO_TO_DOOR)
                _rootMotion.SetXZModeAnimation();
        }

        /// <summary>
        /// Clears the base layer action once a listed arrival transition ends.
        /// </summary>
        void OnTransitionEnded(int transitionID)
        {
            if (AvailaibleTransitionsArriveStart.ContainsKey(transitionID))
                _animationBeh.BaseLayerAction = 0;

            // && binds tighter than ||, so the crouch idle tag always finishes the arrival, while
            // the motion tag finishes it only once a curve match has begun.
            if (TAG_CROUCH == transitionID || TAG_CONTINUE_RUNNING == transitionID && arriveInProgress)
                FinishArrive(true);
        }

        /// <summary>
        /// With complete false it returns at once, leaving the callback and the handlers in place.
        /// Otherwise it runs the callback once, unhooks both transition handlers and clears
        /// arriveInProgress. It is called from OnTransitionEnded and is also handed to root motion
        /// as the trajectory callback.
        /// </summary>
        void FinishArrive(bool complete)
        {
            if (!complete)
                return;

            if (_onFinished != null)
            {
                _onFinished();
                _onFinished = null;
            }

            _animationBeh.baseLayerTransitionTagEventEnd -= OnTransitionEnded;
            _animationBeh.baseLayerTransitionTagEventStart -= OnTransitionStarted;

            arriveInProgress = false;
        }

        /// <summary>
        /// Starts root motion along the current curve, facing the node's forward direction, with
        /// FinishArrive as the callback.
        /// </summary>
        void MatchTargetNode()
        {
            _rootMotion.SetXZModeTrajectory(FinishArrive, _targetNode.NodeForward, _currentCurve);
            arriveInProgress = true;
        }
    }
}
