// Stand-in for Unity's UnityEngine.Object (engine not available here): names, fake-null, Instantiate, Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextInstanceId;

        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] private string m_name;
        [NonSerialized] private int m_instanceId = ++s_nextInstanceId;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        // Unity's "fake null": a destroyed object compares equal to null.
        internal static bool IsDead(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool deadA = IsDead(a), deadB = IsDead(b);
            return deadA || deadB ? deadA && deadB : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        public override bool Equals(object other)
        {
            return other == null ? IsDead(this) : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return IsDead(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false);
        }

        // Destruction happens at the end of the current frame, as in Unity.
        public static void Destroy(Object obj)
        {
            PlayerLoop.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            PlayerLoop.DestroyNow(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.m_dontDestroyOnLoad = true;
            }
        }

        // Active, enabled components of a type in the scene (used by the host and tests).
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in PlayerLoop.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c) && !c.m_destroyed && (!(c is Behaviour b) || b.enabled)) result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_instanceId = ++s_nextInstanceId;
            return copy;
        }
    }
}
