/*
 * Teaches changing cover when a rocketeer aims at the player. The sequence first listens for
 * aiming and node-arrival events. It waits until aiming is under way, the player is still and a
 * change-cover button is visible. It then freezes play time, locks every HUD element except that
 * button and points at it. A left or right press completes the tutorial, restores time and
 * controls and starts watching for damage. An explosive hit while not crouching shows a timed
 * message about taking cover, and once that time has passed every subscription is dropped.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_Rocketeer : ContextualTutorialStep, Message.ISubscriber, MessageInput.ISubscriber, MessagePlayerArriveToNode.ISubscriber, MessageRocketeerAimingFinished.ISubscriber, MessageRocketeerAimingStarted.ISubscriber, MessageUnitDamaged.ISubscriber
	{
		private const string TUTORIAL_ROCKETEER_REDUCE_MESSAGE_LIFE_TIME = "tutorial_rocketeer_reduce_message_lifetime";

		#region Private Members
		/// <summary>
		/// Set when aiming starts while the player is still, or when the player arrives at the node
		/// recorded at aiming start. Cleared when aiming finishes.
		/// </summary>
		private bool _rocketeerStartAiming;
		private bool _hitByRocketNotCrouching;

        /// <summary>
        /// The node the player occupied when aiming started. Arriving at it re-arms
        /// _rocketeerStartAiming.
        /// </summary>
        private UnitNode _rocketeerAimingNode;
        /// <summary>
        /// Only presses are stored. A Left or Right value ends the change-cover message and fires
        /// the next trigger.
        /// </summary>
        private MessageInput.Type _lastPressedButton;

		/// <summary>
		/// Paired with _changeCoverButton: BottomRight for the left button and BottomLeft for the
		/// right one.
		/// </summary>
		private UIWidget.Pivot _coverButtonPivot = UIWidget.Pivot.BottomRight;
		private TutorialElement _changeCoverButton;

        /// <summary>
        /// Records that PushTimeScale(0) is still in effect, so exactly one PopTimeScale follows,
        /// whether from the sequence or from StopTutorialSequence.
        /// </summary>
        private bool _timescaleFreezed;
	    private bool _rocketeerSpawned;
	    private bool _rocketeerAvoided;
	    private bool _rocketeerHit;
		#endregion

        public ContextualTutorialStep_Rocketeer() { }

		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);
		
			if (CanShowMissionContextualTutorial())
			{
				if (!IsTutorialCompleted())
				{
					StartTutorialSequence(obj);
				}
			}
		}

		protected override void StartTutorialSequence(object obj)
		{
			base.StartTutorialSequence(obj);

			_rocketeerStartAiming = false;
			_hitByRocketNotCrouching = false;

			// Captured by the later actions. It stays 0 until the hit step sets an absolute
			// real-time deadline.
			float timeByEnd = 0;
			
			_tutorialSequence = new ActionSequence(new GameAction[] {
                new ActionCall(delegate
                {
                    // These listeners feed _rocketeerStartAiming and _rocketeerAimingNode for the
                    // first trigger.
                    GameMessenger.Get<MessageRocketeerAimingStarted>().Subscribe(this);
                    GameMessenger.Get<MessageRocketeerAimingFinished>().Subscribe(this);
                    GameMessenger.Get<MessagePlayerArriveToNode>().Subscribe(this);
                }),

				new ActionTrigger(delegate { return _rocketeerStartAiming && !GameplayController.PlayerController.PlayerInTransitionState() && !GameplayController.PlayerController.IsPlayerMoving() && CanChangeNode(); }),
				new ActionCall(delegate
				{
					// From here on StopTutorialSequence will unsubscribe from everything. The
					// message stays relevant until a left or right press is recorded.
					isTutorialActive = true;
					SendGUIMessage("LID_CHANGE_COVER_TO_AVOID_ANY_DAMAGES", 0, () => _lastPressedButton != MessageInput.Type.Left && _lastPressedButton != MessageInput.Type.Right);

					if (_thud != null)
					{
						// Everything is locked and then only the chosen cover button is unlocked,
						// so it is the only element the player can use during the freeze.
						_thud.Elements.SetAllLocked(true);
						_thud.Elements.SetLocked(_changeCoverButton.ItemType, false);
						_thud.Focus.FocusOn(_changeCoverButton.ItemType);
						_thud.Arrow.PointAt(_changeCoverButton, _coverButtonPivot);
					}

					GameMessenger.Get<MessageInput>().Subscribe(this);
					// Camera control stays off while time is frozen and comes back in the next
					// action.
					GameplayController.PlayerController.PlayerCameraController.SetControl(false);

					_changeCoverButton.SetVisible(true);
					
                    // Time scale 0 pauses play time, and the flag lets StopTutorialSequence undo
                    // the push if the player never presses.
                    Env.playTime.PushTimeScale(0);
                    _timescaleFreezed = true;

					_rocketeerSpawned = true;

					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();

						_rocketeerSpawned = false;
					}
				}),

				new ActionTrigger(delegate { return _lastPressedButton == MessageInput.Type.Left || _lastPressedButton == MessageInput.Type.Right; }),
				new ActionCall(delegate
				{
					_rocketeerAvoided = true;

					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();

						_rocketeerAvoided = false;
					}

					// Completion is stored when the cover change happens, before and independent
					// of any later rocket hit.
					CompleteTutorial();

					Env.playTime.PopTimeScale();
					_timescaleFreezed = false;

					GameplayController.PlayerController.PlayerCameraController.SetControl(true);
					
					if (_thud != null)
					{
						_thud.Elements.SetAllLocked(false);
						_thud.Focus.ClearFocus();
						_thud.Arrow.Hide();
					}

					// Cleared before subscribing to damage, so only explosive hits taken after the
					// cover change count.
					_hitByRocketNotCrouching = false;

					GameMessenger.Get<MessageUnitDamaged>().Subscribe(this);
				}),

				new ActionTrigger(delegate { return _hitByRocketNotCrouching; }),
				new ActionCall(delegate
				{
					_rocketeerHit = true;

					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();

						_rocketeerHit = false;
					}

					float referenceValue = GetReferenceValue(TUTORIAL_ROCKETEER_REDUCE_MESSAGE_LIFE_TIME);
					// The deadline is absolute real time. For example, a reference value of 5 at
					// SinceStartup 100 gives 105, so the message stays relevant while now is at
					// most 105 and the next trigger fires once now passes 105.
					timeByEnd = referenceValue + Env.realTime.SinceStartup;

					SendGUIMessage("LID_TAKE_COVER_TO_REDUCE_DAMAGE_FROM_ROCKETS", timeByEnd, () => timeByEnd >= Env.realTime.SinceStartup);
				}),

				new ActionTrigger(delegate { return timeByEnd < Env.realTime.SinceStartup; }),
				new ActionCall(delegate
				{
					// Drops every subscription of this step at once, including input, damage,
					// aiming, arrival and HUD state.
					GameMessenger.UnsubscribeFromAll(this);

					if (_thud != null)
					{
						_thud.Focus.ClearFocus();
						_thud.Arrow.Hide();
					}

					isTutorialActive = false;
					_tutorialSequence.Terminate();
					_tutorialSequence = null;
				})
            });
			
			_tutorialSequence.Start();
		}

		public override void StopTutorialSequence()
		{
			if (isTutorialActive)
			{
				GameMessenger.UnsubscribeFromAll(this);
			}

			// The time scale is restored regardless of isTutorialActive, because the push may
			// still be pending.
			if (_timescaleFreezed)
			{
				Env.playTime.PopTimeScale();
				_timescaleFreezed = false;
			}

			_rocketeerSpawned = _rocketeerAvoided = _rocketeerHit = false;

			base.StopTutorialSequence();
		}

		public override void FinalizeSequence()
		{
			if (_rocketeerSpawned)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT5_ROCKETEER);

			if (_rocketeerAvoided)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT5_ROCKETEER_AVOIDED);

			if (_rocketeerHit)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT5_ROCKETEER_HIT);
		}

		private bool CanChangeNode()
		{
			// The button is re-picked on every evaluation of the first trigger, so the next action
			// uses the button that was visible when the trigger fired.
			UpdateChangeCoverNode();

			return _changeCoverButton != null && _changeCoverButton.Visible && _changeCoverButton.gameObject.activeInHierarchy;
		}

		private void UpdateChangeCoverNode()
		{
			_coverButtonPivot = UIWidget.Pivot.BottomRight;
			// The left cover button is preferred. If it is missing, hidden or inactive, the right
			// one is tried with the BottomLeft pivot. If both fail, CanChangeNode returns false.
			_changeCoverButton = _thud.Elements.GetFirst(TutorialElements.ItemType.ChangeCoverLeft);

			if (_changeCoverButton == null || !_changeCoverButton.Visible || !_changeCoverButton.gameObject.activeInHierarchy)
			{
				_coverButtonPivot = UIWidget.Pivot.BottomLeft;
				_changeCoverButton = _thud.Elements.GetFirst(TutorialElements.ItemType.ChangeCoverRight);
			}
		}

		#region MessageInput.ISubscriber
		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
            if (pressed)
            {
                _lastPressedButton = inputType;
            }
        }
		#endregion

        #region MessageRocketeerAimingStarted.ISubscriber
        public void OnRocketeerAimingStarted(object rocketeer, Vector3 point, bool massive)
        {
            // Aiming that starts while the player moves does not count at once. The node is
            // recorded anyway, so arriving at it later counts.
            if (!GameplayController.PlayerController.IsPlayerMoving())
            {
                _rocketeerStartAiming = true;
            }

            _rocketeerAimingNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
        }
        #endregion

        #region MessageRocketeerAimingFinished.ISubscriber
        public void OnRocketeerAimingFinished(object rocketeer, bool massive)
        {
            _rocketeerStartAiming = false;
            _rocketeerAimingNode = null;
        }
        #endregion

        #region MessagePlayerArriveToNode.ISubscriber
        public void OnPlayerArriveToNode(PlayerNode node)
        {
            // Arrival counts only at the node recorded when aiming started, and only while aiming
            // has not finished.
            if (_rocketeerAimingNode != null && node == _rocketeerAimingNode)
            {
                _rocketeerStartAiming = true;
            }
        }
        #endregion

        #region MessageUnitDamaged.ISubscriber
        public void OnUnitDamaged(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // Only explosive damage to the player while standing up marks the hit that triggers
            // the take-cover message.
            if (isTutorialActive && unit is PlayerUnit && damage is ExplosiveDamageDescription && !GameplayController.PlayerController.Protagonist.crouchingBehaviour.isCrouching)
            {
                _hitByRocketNotCrouching = true;
            }
        }
        #endregion
	}
}
