/*
 * Drives a door that plays its opening clips when the player starts opening the finish node of its
 * room, and plays them backwards to close. Awake subscribes it to player room-change and
 * door-opening messages, which put it into the Opening or Closing state. Update then polls the
 * Animation component and, once nothing is playing, sends a door-opened or door-closed message
 * carrying the parent room. SetParentRoom must be called before these messages arrive, since both
 * handlers compare against that room.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AutomatedDoor : MonoBehaviour, Message.ISubscriber, MessagePlayerChangedRoom.ISubscriber, MessagePlayerStartOpeningDoor.ISubscriber
    {
        private const string ANIM_IDLE = "Idle";
        private const string ANIM_OPENING = "SecurityDoorOpening";
        private const string ANIM_OPENING_LEFT = "SecurityDoorLeftOpening";
        private const string ANIM_OPENING_RIGHT = "SecurityDoorRightOpening";
        
        /// <summary>
        /// Idle and Opened are resting states, while Opening and Closing last until the Animation
        /// component stops playing.
        /// </summary>
        private enum State
        {
            Idle,
            Opening,
            Opened,
            Closing,
        }
		
        private Room _room;
        private Animation _anim;
		
        private State _state;

        private bool _startedDoor;
        /// <summary>
        /// Holds the clips chosen by the last Open, so that Close can replay the same clips
        /// backwards. It stays null until Open runs.
        /// </summary>
        private string[] _currentAnimations;

        #region MonoBehaviour methods

        private void Awake()
        {
            _anim = GetComponent<Animation>();
            GameMessenger.Get<MessagePlayerStartOpeningDoor>().Subscribe(this);
            GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
        }

        private void OnDestroy()
        {
            // Deactivating the object through Hide does not call OnDestroy, so a hidden door keeps
            // receiving messages.
            GameMessenger.Get<MessagePlayerStartOpeningDoor>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
        }

        public void SetParentRoom(Room room)
        {
            _room = room;
        }

        public void MarkAsStartedAndHide()
        {
            // The flag makes OnPlayerStartOpeningDoor ignore requests and switches
            // OnPlayerChangedRoom to its show-and-close branch.
            _startedDoor = true;
            Hide();
        }

        private void Update()
        {
            // Unity skips Update while the object is inactive, so a hidden door never reaches
            // these checks.
            if (_state == State.Opened)
            {
                return;
            }
			
            if (_state == State.Opening)
            {
                // isPlaying is true while any clip plays, so when both leaf clips run, the door
                // counts as open only after the longer clip ends.
                if (!_anim.isPlaying)
                {
                    _state = State.Opened;
                    // send opened message
                    GameMessenger.Get<MessageDoorOpened>().Send(_room);
                }
				
                return;
            }
            if (_state == State.Closing)
            {
                if (!_anim.isPlaying)
                {
                    _state = State.Idle;
                    // send closed message
                    GameMessenger.Get<MessageDoorClosed>().Send(_room);
                }

                return;
            }
        }

        #endregion
		
        #region MessagePlayerChangedRoom.ISubscriber

        public void OnPlayerChangedRoom (Room newRoom)
        {
            if (_startedDoor)
            {
                // A started door appears and closes only when the player enters its room and Level
                // reports a previous room for it.
                if (_room == newRoom && Level.Instance.GetPrevRoom(newRoom) != null)
                {
                    Show();
                    Close();
                }
            }
            else
            {
                // if the player's changed rooms, and the prev room is
                // the door's room, then hide the door.
                if (_room == Level.Instance.GetPrevRoom (newRoom))
                {
                    // Stopping the animations first means a later Show starts from the idle clip
                    // rather than partway through opening.
                    DoorToIdle();
                    Hide();
                }
            }
        }
        #endregion

        #region MessagePlayerStartOpeningDoor.ISubscriber

        public void OnPlayerStartOpeningDoor (PlayerNode node)
        {
            if (_startedDoor)
            {
                return;
            }
			
            // node.ParentRoom is compared with the room's GameObject, not with the Room component.
            if (node.Type == PlayerNode.NodeType.Finish &&
                _room.gameObject == node.ParentRoom)
            {
                Open(node.NodeOverpassType);
            }
        }
		
        #endregion
		
        private void Open(PlayerNode.OverpassType type)
        {
            // A door with a single opening clip uses it on either side. Otherwise the opposite
            // leaf opens, so Right plays the left-leaf clip and any other side plays both.
            if (_anim[ANIM_OPENING] != null)
            {
                _currentAnimations = new string[]{ ANIM_OPENING };
            }
            else
            {
                switch (type)
                {
                    case PlayerNode.OverpassType.Right:
                        _currentAnimations = new string[]{ ANIM_OPENING_LEFT };
                        break;
				
                    case PlayerNode.OverpassType.Left:
                        _currentAnimations = new string[]{ ANIM_OPENING_RIGHT };
                        break;
				
                    default:
                        _currentAnimations = new string[]{ ANIM_OPENING_LEFT, ANIM_OPENING_RIGHT };
                        break;
                }
            }
            if (_currentAnimations != null)
            {
                if (_currentAnimations.Length > 0)
                {
                    for (int i = 0; i < _currentAnimations.Length; i++)
                    {
                        // Each leaf clip gets its own layer so playing one does not stop the other.
                        _anim[_currentAnimations[i]].layer = i;
                        _anim.Play (_currentAnimations[i]);
                    }
                }
            }

            _state = State.Opening;
        }

        private void DoorToIdle()
        {
            _state = State.Idle;
            // Stop halts every clip, including one still opening or playing in reverse.
            _anim.Stop();
            if (_anim[ANIM_IDLE] != null)			
            {
                // Speed and time are reset so the idle clip plays forward from its start.
                _anim[ANIM_IDLE].speed = 1.0f;
                _anim[ANIM_IDLE].normalizedTime = 0.0f;
                _anim.Play(ANIM_IDLE);
            }
        }

        private void Close()
        {
            // If Open never ran, no clip plays here, and Update reports the door closed on its
            // next frame.
            if (_currentAnimations != null)
            {
                if (_currentAnimations.Length > 0)
                {
                    for (int i = 0; i < _currentAnimations.Length; i++)
                    {
                        // A speed of -1 from normalizedTime 1 plays the clip backwards from its
                        // end, undoing the opening.
                        _anim[_currentAnimations[i]].speed = -1.0f;
                        _anim[_currentAnimations[i]].normalizedTime = 1.0f;
                        _anim.Play (_currentAnimations[i]);
                    }
                }
            }
            _state = State.Closing;
        }

        public void ResetDoor()
        {
            // A started door ends up hidden and any other door shown, both in the Idle state.
            DoorToIdle();
            // if we start at this door, we're supposed to hide it.
            if (!_startedDoor)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        private void Show()
        {
            gameObject.SetActive(true);
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
