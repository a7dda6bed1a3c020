// Stand-in for Unity's scene components Camera, Canvas, CanvasGroup, Renderer, SpriteRenderer and
// AudioSource (engine not available here): they hold their state; nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_enabled = new List<Camera>();

        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        // The enabled cameras of the scene.
        public static Camera[] allCameras
        {
            get
            {
                s_enabled.RemoveAll(c => !c);
                return s_enabled.ToArray();
            }
        }

        // The camera tagged "MainCamera" (or named "Main Camera"); one is made when the scene has none.
        public static Camera main
        {
            get
            {
                Camera found = allCameras.FirstOrDefault(c => c.tag == "MainCamera" || c.name == "Main Camera");
                return found ?? new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            }
        }

        // An orthographic view: the screen height shows 2 x orthographicSize world units around the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float scale = Screen.height / (2f * orthographicSize);
            Vector3 d = position - transform.position;
            return new Vector3(d.x * scale + Screen.width / 2f, d.y * scale + Screen.height / 2f, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float scale = Screen.height / (2f * orthographicSize);
            Vector3 p = transform.position;
            return new Vector3((position.x - Screen.width / 2f) / scale + p.x, (position.y - Screen.height / 2f) / scale + p.y, position.z + p.z);
        }

        internal override void EngineEnable()
        {
            s_enabled.Add(this);
        }

        internal override void EngineDisable()
        {
            s_enabled.Remove(this);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        private Material m_material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material material
        {
            get { return m_material ?? (m_material = new Material { name = name }); }
            set { m_material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    // Clips are blank (no sound data, length 0): a play that does not loop ends once its delay has passed.
    public class AudioSource : Behaviour
    {
        private bool m_playing;
        private bool m_paused;
        private float m_endTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying => m_playing && !m_paused && (loop || Time.realtimeSinceStartup <= m_endTime);

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            m_playing = clip != null;
            m_paused = false;
            m_endTime = Time.realtimeSinceStartup + delay;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void Pause()
        {
            m_paused = true;
        }

        public void UnPause()
        {
            m_paused = false;
        }
    }
}
