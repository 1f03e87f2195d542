// Stand-in for the Unity engine: legacy animation (keeps clips and play state; moves nothing).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, Default = 0, PingPong = 4, ClampForever = 8 }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationClip> m_Clips = new List<AnimationClip>();
        List<string> m_Names = new List<string>();
        // States are made per component: after a copy, the owner id differs and they are made anew.
        List<AnimationState> m_States;
        int m_StatesOwner;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        List<AnimationState> States
        {
            get
            {
                if (m_States == null || m_StatesOwner != GetInstanceID())
                {
                    m_States = new List<AnimationState>();
                    m_StatesOwner = GetInstanceID();
                    if (clip != null && !m_Clips.Contains(clip)) { m_Clips.Insert(0, clip); m_Names.Insert(0, clip.name); }
                    for (int i = 0; i < m_Clips.Count; i++) m_States.Add(new AnimationState(this, m_Clips[i], m_Names[i]));
                }
                return m_States;
            }
        }

        public AnimationState this[string name] { get { foreach (var s in States) if (s.name == name) return s; return null; } }

        public AnimationClip GetClip(string name) { var s = this[name]; return s != null ? s.clip : null; }
        public void AddClip(AnimationClip clip, string newName) { m_Clips.Add(clip); m_Names.Add(newName); m_States = null; }
        public int GetClipCount() { return States.Count; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            // All other states stop, since this stub has no layers; Unity's Play by default stops
            // only the animations in the same layer.
            foreach (var s in States) if (s != state) s.Stop();
            state.Start();
            return true;
        }
        /// <summary>
        /// Here the state starts at once with no fade. In Unity, CrossFade fades it in and the
        /// others out over a time, 0.3 seconds by default.
        /// </summary>
        public bool CrossFade(string animation) { return Play(animation); }

        public void Stop() { foreach (var s in States) s.Stop(); }
        public void Stop(string name) { var s = this[name]; if (s != null) s.Stop(); }

        public bool isPlaying { get { foreach (var s in States) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

        // Nothing is posed, so sampling has no effect.
        public void Sample() { }

        public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
    }

    // A clip's play state; its time runs with Time.time while enabled, and a non-looping clip stops at its end.
    public class AnimationState
    {
        readonly Animation m_Owner;
        bool m_Enabled;
        float m_Time, m_Speed = 1f, m_Synced;
        WrapMode m_WrapMode;

        internal AnimationState(Animation owner, AnimationClip clip, string name) { m_Owner = owner; this.clip = clip; this.name = name; m_WrapMode = clip != null ? clip.wrapMode : WrapMode.Default; }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float weight { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        WrapMode EffectiveWrap { get { return m_WrapMode != WrapMode.Default ? m_WrapMode : m_Owner.wrapMode; } }

        void Sync()
        {
            float now = Time.time;
            if (m_Enabled)
            {
                m_Time += (now - m_Synced) * m_Speed;
                var w = EffectiveWrap;
                if ((w == WrapMode.Once || w == WrapMode.Default) && (m_Speed >= 0f ? m_Time >= length : m_Time <= 0f)) { m_Enabled = false; m_Time = 0f; weight = 0f; }
            }
            m_Synced = now;
        }

        internal void Start() { Sync(); m_Enabled = true; weight = 1f; m_Time = m_Speed >= 0f ? 0f : length; }
        internal void Stop() { m_Enabled = false; m_Time = 0f; weight = 0f; m_Synced = Time.time; }

        public bool enabled { get { Sync(); return m_Enabled; } set { Sync(); m_Enabled = value; } }
        public float time { get { Sync(); return m_Time; } set { Sync(); m_Time = value; } }
        public float speed { get { return m_Speed; } set { Sync(); m_Speed = value; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? m_Speed / length : 0f; } set { speed = value * length; } }
    }

    public class AnimationClip : Object
    {
        List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        // Kept with the clip; nothing plays them back.
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
    }

    public class AnimationEvent
    {
        public float time { get; set; }
        public string stringParameter { get; set; }
        public string functionName { get; set; }
    }
}
