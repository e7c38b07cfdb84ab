/*
 * Keeps one sound instance per ambient asset path and, whenever a room is activated, switches
 * playback to an ambient asset picked at random from those tagged for that room. Init clears any
 * earlier state, preloads instances for every asset tagged by every room of the level, then
 * subscribes to room activations. Release stops the playing sound, drops the cache and
 * unsubscribes. OnRoomActivated reads and writes the cache, the playing instance and its path, so
 * Init must run before the first activation.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AmbientSounds : Message.ISubscriber, MessageRoomActivated.ISubscriber
    {
        /// <summary>
        /// Cache keyed by asset path, shared by all rooms that use the same asset, so each path is
        /// loaded once.
        /// </summary>
        private Dictionary<string, ISoundEffectInstance> _ambientSoundsForRooms;
        private ISoundEffectInstance _currentAmbient;
        private string _currentSoundID;

        public void OnRoomActivated(Room newRoom)
        {
            // The pick is random on every activation, so re-entering a room with several tagged
            // assets can change its sound.
            var room = Env.play.reference.Get<RoomRef>(newRoom.name);

            string id = string.Empty;
            if (room != null && Env.play.HasAvailableOptionalAssetsByTag(room.ambient_sound_id))
            {
                id = Env.play.GetAvailableOptionalAssetsByTag(room.ambient_sound_id).GetRandom().path;
            }

            // Assets not preloaded by Init are loaded here on demand; if loading fails, id is
            // cleared, which takes the branch below that stops the current ambient.
            if (!string.IsNullOrEmpty(id) && !_ambientSoundsForRooms.ContainsKey(id))
            {
                var daSound = SoundManager.SoundManager.Instance.GetEffectInstance(id);
                if (daSound != null)
                {
                    _ambientSoundsForRooms.Add(id, daSound);
                }
                else
                {
                    id = string.Empty;
                }
            }

            // Same path as the one playing: keep it going rather than restarting it.
            if (!string.IsNullOrEmpty(_currentSoundID) && _currentSoundID == id)
            {
                return;
            }

            if (string.IsNullOrEmpty(id))
            {
                if (_currentAmbient != null)
                {
                    _currentAmbient.Stop();
                    _currentAmbient = null;
                }

                _currentSoundID = string.Empty;

                return;
            }

            ISoundEffectInstance newSound;

            // By this point a non-empty id has always been preloaded or just added, so this lookup
            // finds it.
            if (_ambientSoundsForRooms.TryGetValue(id, out newSound))
            {
                if (_currentAmbient != null)
                {
                    _currentAmbient.Stop();
                }

                _currentAmbient = newSound;
                _currentAmbient.Play();
                _currentSoundID = id;
            }
        }

        public void Init()
        {
            // Release runs first, so a repeated Init stops the old sound and subscribes from an
            // unsubscribed state.
            Release();

            _ambientSoundsForRooms = new Dictionary<string, ISoundEffectInstance>();

            foreach (var room in Level.Instance.Rooms)
            {
                var roomRef = Env.play.reference.Get<RoomRef>(room.name);

                if (roomRef != null)
                {
                    foreach (var sound in Env.play.GetAvailableOptionalAssetsByTag(roomRef.ambient_sound_id))
                    {
                        if (!string.IsNullOrEmpty(sound.path) && !_ambientSoundsForRooms.ContainsKey(sound.path))
                        {
                            var daSound = SoundManager.SoundManager.Instance.GetEffectInstance(sound.path);
                            if (daSound != null)
                            {
                                _ambientSoundsForRooms.Add(sound.path, daSound);
                            }
                        }
                    }
                }
            }

            GameMessenger.Get<MessageRoomActivated>().Subscribe(this);
        }

        public void Release()
        {
            if (_currentAmbient != null)
            {
                _currentAmbient.Stop();
                _currentAmbient = null;
            }

            _currentSoundID = string.Empty;

            if(_ambientSoundsForRooms != null)
            {
                _ambientSoundsForRooms.Clear();
                _ambientSoundsForRooms = null;
            }

            GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
        }
    }
}
