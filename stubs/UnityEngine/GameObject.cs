// Stand-in for Unity's UnityEngine.GameObject (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal readonly RectTransform m_transform;
        [NonSerialized] internal bool m_activeSelf = true;
        // A placeholder stands for scene or prefab content that is not here: it makes what is asked of it.
        [NonSerialized] internal bool m_placeholder;
        [NonSerialized] internal int m_placeholderDepth;
        // A loaded prefab (Resources.Load): outside the scene, its behaviours never run.
        [NonSerialized] internal bool m_asset;
        [NonSerialized] internal bool m_dontDestroyOnLoad;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            PlayerLoop.Register(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf) return false;
                Transform parent = m_transform.m_parent;
                return parent == null ? !m_asset : parent.m_gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            PlayerLoop.RefreshTree(this);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = FindComponent(type);
            if (found == null && m_placeholder)
            {
                found = Placeholder.Make(this, type);
            }
            return found;
        }

        public Component GetComponent(string type)
        {
            Type t = Placeholder.FindType(type);
            if (t != null) return GetComponent(t);
            return m_components.Find(c => c.GetType().Name == type);
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed) result.Add(t);
            }
            return result.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                CollectInChildren(child.m_gameObject, includeInactive, result);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return PlayerLoop.AddComponent(this, componentType);
        }

        public void SendMessage(string methodName)
        {
            Messages.Send(this, methodName, null, true);
        }

        public void SendMessage(string methodName, object value)
        {
            Messages.Send(this, methodName, value, false);
        }

        // Finds an active object by name, or by a path of names ("A/B"; a leading '/' means a root).
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in PlayerLoop.AllObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.m_transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.m_parent;
                    match = t != null && t.m_gameObject.name == parts[i];
                }
                if (match && (!fromRoot || t.m_parent == null)) return go;
            }
            return null;
        }
    }
}
