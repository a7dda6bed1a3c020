// Stand-in for Unity's UnityEngine.Animator (engine not available here). The animation clips are
// assets that are not here; the data file Resources/AnimatorClips.txt names each clip (state) the
// code plays, one a line: "<clip> <length seconds> <events>", '#' starts a comment. <events> is "-"
// or a comma list of "Method" (called at the clip's end) or "Method@seconds". A played clip runs
// by Time.deltaTime x speed; each event is sent as a message (SendMessage) to the Animator's object,
// or, for an Animator made to fill a field, to the object of the component owning that field.
// The event "!SetActive" is no message: the clip switches its own object off (an animated IsActive key).
// An unknown clip has length 0 and no events. Disabling the Animator or its object drops the clip.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class RuntimeAnimatorController : Object
    {
        // The clips this stand-in knows: all of AnimatorClips.txt.
        public AnimationClip[] animationClips
        {
            get
            {
                var clips = new List<AnimationClip>();
                foreach (KeyValuePair<string, Animator.Clip> pair in Animator.Clips())
                {
                    clips.Add(new AnimationClip { name = pair.Key, length = pair.Value.m_length });
                }
                return clips.ToArray();
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;

        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }

        public bool IsName(string name)
        {
            return m_name == name;
        }
    }

    public class Animator : Behaviour
    {
        internal sealed class Clip
        {
            internal float m_length;
            internal readonly List<KeyValuePair<float, string>> m_events = new List<KeyValuePair<float, string>>();
        }

        private static TextAsset s_source;
        private static Dictionary<string, Clip> s_clips = new Dictionary<string, Clip>();

        internal GameObject m_eventReceiver;
        [NonSerialized] private string m_state;
        [NonSerialized] private Clip m_clip;
        [NonSerialized] private float m_time;
        [NonSerialized] private RuntimeAnimatorController m_controller;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller ?? (m_controller = new RuntimeAnimatorController { name = name }); }
            set { m_controller = value; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!isActiveAndEnabled) return;
            if (stateName == m_state && float.IsNegativeInfinity(normalizedTime)) return;
            Clips().TryGetValue(stateName, out m_clip);
            m_state = stateName;
            m_time = float.IsNegativeInfinity(normalizedTime) || m_clip == null ? 0f : normalizedTime * m_clip.m_length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = m_clip?.m_length ?? 0f;
            return new AnimatorStateInfo
            {
                m_name = m_state,
                length = length,
                normalizedTime = m_state == null ? 0f : length > 0f ? m_time / length : 1f,
            };
        }

        internal void Tick(float deltaTime)
        {
            if (m_clip == null) return;
            Clip clip = m_clip;
            float from = m_time;
            m_time += deltaTime * speed;
            foreach (KeyValuePair<float, string> e in clip.m_events)
            {
                if (e.Key > from && e.Key <= m_time)
                {
                    GameObject receiver = m_eventReceiver != null ? m_eventReceiver : gameObject;
                    if (e.Value == "!SetActive") gameObject.SetActive(false);
                    else receiver.SendMessage(e.Value, null);
                    if (m_clip != clip || !m_enabledState) return;
                }
            }
        }

        internal override void EngineDisable()
        {
            m_state = null;
            m_clip = null;
        }

        internal static Dictionary<string, Clip> Clips()
        {
            TextAsset source = Resources.Load<TextAsset>("AnimatorClips");
            if (source == s_source) return s_clips;
            s_source = source;
            s_clips = new Dictionary<string, Clip>();
            foreach (string line in source == null ? new string[0] : source.text.Split('\n'))
            {
                string[] words = line.Split('#')[0].Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2) continue;
                var clip = new Clip { m_length = float.Parse(words[1], CultureInfo.InvariantCulture) };
                if (words.Length > 2 && words[2] != "-")
                {
                    foreach (string e in words[2].Split(','))
                    {
                        string[] parts = e.Split('@');
                        float time = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : clip.m_length;
                        clip.m_events.Add(new KeyValuePair<float, string>(time, parts[0]));
                    }
                    clip.m_events.Sort((a, b) => a.Key.CompareTo(b.Key));
                }
                s_clips[words[0]] = clip;
            }
            return s_clips;
        }
    }
}
