/*
 * A serializable List of UIAnimation that forwards play, stop, pause, resume, speed and destroy
 * calls to each element, skipping entries whose Unity object is null or destroyed. It can be
 * filled from a GameObject's components and asked whether any active member is playing or which
 * member runs longest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [Serializable]
    public class UIAnimationList : List<Zenmetor.UIAnimation.UIAnimation>
    {
        public UIAnimationList(int capacity = 0) : base(capacity)
        {
        }

        public UIAnimationList(IEnumerable<Zenmetor.UIAnimation.UIAnimation> enumerable) : base(enumerable)
        {
        }

        public void Play()
        {
            for (int index = 0; index < Count; ++index)
            {
                // Unity's bool conversion on UnityEngine.Object is false for both null and
                // destroyed objects, so such entries are skipped instead of throwing.
                if (this[index])
                    this[index].Play();
            }
        }

        public void ForcePlay()
        {
            for (int index = 0; index < Count; ++index)
            {
                if (this[index])
                    this[index].ForcePlay();
            }
        }

        public void Stop()
        {
            for (int index = 0; index < Count; ++index)
            {
                if (this[index])
                    this[index].Stop();
            }
        }

        public void Pause()
        {
            for (int index = 0; index < Count; ++index)
            {
                if (this[index])
                    this[index].Pause();
            }
        }

        public void Resume()
        {
            for (int index = 0; index < Count; ++index)
            {
                if (this[index])
                    this[index].Resume();
            }
        }

        /// <summary>
        /// The destroyed components stay in the list as dead references; DestroyAndClear also
        /// empties it.
        /// </summary>
        public void Destroy()
        {
            for (int index = 0; index < Count; ++index)
            {
                if (this[index])
                    UnityEngine.Object.Destroy(this[index]);
            }
        }

        public void SetupSpeed(float speed)
        {
            for (int index = 0; index < Count; ++index)
            {
                if (this[index])
                    this[index].SetupSpeed(speed);
            }
        }

        public void StopAndClear()
        {
            Stop();
            Clear();
        }

        public void DestroyAndClear()
        {
            Destroy();
            Clear();
        }

        /// <summary>
        /// The first live entry is taken even if looped; a later entry replaces it only if it is
        /// not looped and has a strictly longer totalDuration. For [looped 5s, 2s, 3s] the result
        /// stays the looped 5s entry. An empty list gives null, and on ties the earlier entry is
        /// kept.
        /// </summary>
        public Zenmetor.UIAnimation.UIAnimation GetLongest()
        {
            Zenmetor.UIAnimation.UIAnimation longest = null;
            for (int index = 0; index < Count; ++index)
            {
                Zenmetor.UIAnimation.UIAnimation candidate = this[index];
                if (candidate && (!longest || !candidate.looped && candidate.totalDuration > longest.totalDuration))
                    longest = candidate;
            }
            return longest;
        }

        public void PopulateFrom(GameObject gameObject)
        {
            PopulateFrom(gameObject, false, null);
        }

        /// <summary>
        /// With childs set, the search includes the object itself and inactive children; a null
        /// filter accepts every animation, and entries are appended without checking for
        /// duplicates.
        /// </summary>
        public void PopulateFrom(GameObject gameObject, bool childs, Func<Zenmetor.UIAnimation.UIAnimation, bool> filter)
        {
            Zenmetor.UIAnimation.UIAnimation[] animations = !childs ? gameObject.GetComponents<Zenmetor.UIAnimation.UIAnimation>() : gameObject.GetComponentsInChildren<Zenmetor.UIAnimation.UIAnimation>(true);
            for (int index = 0; index < animations.Length; ++index)
            {
                if (filter == null || filter(animations[index]))
                    Add(animations[index]);
            }
        }

        public bool IsPlaying()
        {
            return IsPlaying(null);
        }

        /// <summary>
        /// Entries on inactive GameObjects are ignored even if their flag says playing; true is
        /// returned at the first match.
        /// </summary>
        public bool IsPlaying(Func<Zenmetor.UIAnimation.UIAnimation, bool> match)
        {
            using (Enumerator enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Zenmetor.UIAnimation.UIAnimation current = enumerator.Current;
                    if (current && current.gameObject.activeInHierarchy && (match == null || match(current)) && current.isPlaying)
                        return true;
                }
            }
            return false;
        }
    }
}
