/*
 * Switches between peace and war music in response to gameplay messages. SetState only records a
 * pending state and restarts a DELAY countdown; Update applies it once the timer drops below zero,
 * stopping and disposing both instances and fetching a fresh one for the new state. The last
 * unit's death goes through a delayed Invoke, and CanStopWarMusic is checked both when the message
 * arrives and when the delay ends.
 */
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EmotionMusic : MonoBehaviour, Message.ISubscriber, MessageLastUnitDied.ISubscriber, MessageUnitWarStateActivated.ISubscriber
    {
        /// <summary>
        /// Sound IDs are serialized fields, set on the component rather than in code.
        /// </summary>
        public string PeaceSoundId;
        public string WarSoundId;
        private const float DELAY = 0.5f;

        private ISoundEffectInstance _peaceMusic;
        private ISoundEffectInstance _warMusic;
        private EmotionMusicState _state;
        /// <summary>
        /// None means no switch is pending; Update only acts when this holds another value.
        /// </summary>
        private EmotionMusicState _nextState;
        private float _timer;

        #region ISubscribers
        public void OnUnitWarStateActivated()
        {
            SetState(EmotionMusicState.War);
        }

        public void OnLastUnitDied()
        {
            if (CanStopWarMusic())
            {
                // Invoke finds the method by its string name, so renaming SetPeaceStateAfterDelay
                // silently stops this.
                Invoke("SetPeaceStateAfterDelay", DELAY);
            }
        }

        #endregion

        #region Unity
        private void Awake()
        {
            // Instances fetched here are the ones Update stops and disposes on the first state
            // change.
            _peaceMusic = SoundManager.SoundManager.Instance.GetEffectInstance(PeaceSoundId);
            _warMusic = SoundManager.SoundManager.Instance.GetEffectInstance(WarSoundId);
        }

        private void Start()
        {
            GameMessenger.Get<MessageUnitWarStateActivated>().Subscribe(this);
            GameMessenger.Get<MessageLastUnitDied>().Subscribe(this);
            SetState(EmotionMusicState.Peace);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            if (_peaceMusic != null) _peaceMusic.Dispose();
            if (_warMusic != null) _warMusic.Dispose();
        }
        #endregion

        // If a player is on a free exit node and no enemies are coming you can change to peace music
        private bool CanStopWarMusic()
        {
            UnitNode node = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
            UnitNodeLink link = node.Links.Find(l => l.LinkedNode.Frontline > node.Frontline);
            return link != null && (link.LinkedNode as PlayerNode).Type == PlayerNode.NodeType.Finish &&
                    GameplayController.PlayerController.PlayerCanChangeNode(link.LinkedNode) &&
                    GameplayController.ObjectiveController.Objective.Result == ObjectiveResult.None;
        }

        private void SetPeaceStateAfterDelay()
        {
            // Rechecked after the delay, since the player may have moved; a Peace switch already
            // pending is left alone.
            if (CanStopWarMusic() && _nextState != EmotionMusicState.Peace)
            {
                SetState(EmotionMusicState.Peace);
            }
        }

        private void SetState(EmotionMusicState state)
        {
            if (state == _state)
            {
                return;
            }
            // Re-requesting the pending state does not restart the timer, so repeated War messages
            // do not postpone the switch.
            if (_nextState != state)
            {
                _nextState = state;
                _timer = DELAY;
            }
        }

        private void Update()
        {
            // The timer keeps falling between switches; SetState resets it to DELAY, so the switch
            // lands about 0.5 s after the last new request.
            _timer -= Time.deltaTime;

            if (_timer < 0f && _nextState != EmotionMusicState.None)
            {
                _state = _nextState;
                _nextState = EmotionMusicState.None;

                if (_peaceMusic != null)
                {
                    _peaceMusic.Stop();
                    _peaceMusic.Dispose();
                }

                if (_warMusic != null)
                {
                    _warMusic.Stop();
                    _warMusic.Dispose();
                }

                // States other than Peace and War leave both tracks silent after the stop above.
                switch (_state)
                {
                    case EmotionMusicState.Peace:
                        _peaceMusic = SoundManager.SoundManager.Instance.GetEffectInstance(PeaceSoundId);
                        _peaceMusic.Play();
                        break;
                    case EmotionMusicState.War:
                        _warMusic = SoundManager.SoundManager.Instance.GetEffectInstance(WarSoundId);
                        _warMusic.Play();
                        break;
                }
            }
        }
    }
}
