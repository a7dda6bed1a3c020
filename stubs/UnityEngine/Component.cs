// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (engine not available here).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_enabledState;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.m_transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(string type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        // Engine callbacks; MonoBehaviour turns them into the script's messages.
        internal virtual bool EnabledFlag
        {
            get { return true; }
        }

        internal virtual void EngineAwake()
        {
        }

        internal virtual void EngineEnable()
        {
        }

        internal virtual void EngineDisable()
        {
        }

        internal virtual void EngineDestroy()
        {
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                PlayerLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && m_gameObject.activeInHierarchy; }
        }

        internal override bool EnabledFlag
        {
            get { return m_enabled; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Messages.CallForRoutine(this, methodName, value);
            return routine == null ? null : Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutine.Stop(this, c => c.m_methodName == methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutine.Stop(this, c => c == routine);
        }

        public void StopAllCoroutines()
        {
            Coroutine.Stop(this, c => true);
        }

        internal override void EngineAwake()
        {
            Messages.Call(this, "Awake");
        }

        internal override void EngineEnable()
        {
            Messages.Call(this, "OnEnable");
        }

        internal override void EngineDisable()
        {
            Messages.Call(this, "OnDisable");
        }

        internal override void EngineDestroy()
        {
            Messages.Call(this, "OnDestroy");
        }
    }
}
