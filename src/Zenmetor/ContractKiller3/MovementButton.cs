/*
 * A single on-screen move arrow tied to one cover side. SetNode stores the target node and shows
 * the button when there is one. A matching Left, Forward or Right press then sends a move-to-node
 * message with that node. Showing is delayed by half a second through Invoke, while hiding is
 * immediate. During a tutorial, the button is only armed when its TutorialElement is visible, and
 * LateUpdate re-applies the last node whenever the active state and _visible disagree.
 */
using UnityEngine;

using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
    public class MovementButton : MonoBehaviour, Message.ISubscriber, MessageInput.ISubscriber
    {
        private const float ACTIVE_DELAY_TIME = 0.5f;
        public PlayerNodeLink.SideType CoverSide;

        private bool _visible;
        private PlayerNode _targetNode;

        private PlayerNode _tutorialBlockedTargetNode;

        public bool Visible { get { return _visible; } }

        private void Awake()
        {
            _visible = gameObject.activeSelf;
            GameMessenger.Get<MessageInput>().Subscribe(this);
        }

        private void LateUpdate()
        {
            if (TutorialProps.InProgress)
            {
                if (_visible != gameObject.activeSelf)
                {
                    SetNode(_tutorialBlockedTargetNode);
                }
            } 
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
        }

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            if (_targetNode == null)
            {
                return;
            }

            bool move = false;
            // Only the input matching this button's CoverSide moves; a Right press on a Left
            // button does nothing.
            if ((inputType == MessageInput.Type.Left && CoverSide == PlayerNodeLink.SideType.Left) ||
                (inputType == MessageInput.Type.Forward && CoverSide == PlayerNodeLink.SideType.Forward) ||
                (inputType == MessageInput.Type.Right && CoverSide == PlayerNodeLink.SideType.Right))
            {
                move = true;
            }

            if (!move)
            {
                return;
            }

            MoveToNode();
        }

        public void SetNode(PlayerNode node)
        {
            _tutorialBlockedTargetNode = node;

            if (TutorialProps.InProgress)
            {
                // Resyncing _visible to the object's current active state makes SetVisible below
                // decide from what is actually active.
                _visible = gameObject.activeSelf;
                TutorialElement tutorialElement = GetComponent<TutorialElement>();
                if (tutorialElement != null && !tutorialElement.Visible)
                {
                    node = null;
                }
            }
            
            _targetNode = node;
            SetVisible(_targetNode != null);                
        }

        private void SetVisible(bool visible)
        {
            // Acts only on a change of visibility. _visible records the request at once, so a hide
            // that arrives before the delay ends makes SetVisibleDelayed do nothing.
            if (_visible)
            {
                if (visible == false)
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                if (visible)
                {
                    Invoke("SetVisibleDelayed", ACTIVE_DELAY_TIME);
                }
            }

            _visible = visible;
        }

        private void SetVisibleDelayed()
        {
            if (!_visible) return;
            gameObject.SetActive(true);
        }

        private void MoveToNode()
        {
            GameMessenger.Get<MessagePlayerMoveToNode>().Send(_targetNode);
        }
    }
}
