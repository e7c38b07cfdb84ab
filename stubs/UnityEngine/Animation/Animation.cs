// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Holds its clips and their states; plays nothing: a clip that is played is over at once.
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        // The clips it is given (in a prefab); each has its state under the clip's name from the first use on.
        [SerializeField] AnimationClip[] m_Animations;

        List<AnimationState> States
        {
            get
            {
                foreach (AnimationClip given in m_Animations ?? new AnimationClip[0]) AddClip(given, given.name);
                m_Animations = null;
                return m_States;
            }
        }

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return false; } }

        public AnimationState this[string name]
        {
            get { return States.Find(s => s.name == name); }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(newName, clip));
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            state.time = 0F;
            return true;
        }

        public bool IsPlaying(string name) { return false; }
        public void Stop() { }
        public void Stop(string name) { }
        public void Sample() { }

        public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
    }
}
