// Stand-in for Unity's script messaging (engine not available here): Awake/Start/Update and SendMessage
// find the script's methods by name, of any access, in the class or its base classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method with that name and that many parameters.
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (s_cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_cache[key] = found;
            return found;
        }

        internal static object Call(Component target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            return m == null ? null : Invoke(m, target, null);
        }

        internal static object Call(Component target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            return m == null ? null : Invoke(m, target, new[] { arg });
        }

        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static IEnumerator CallForRoutine(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m == null || value == null) m = Find(target.GetType(), name, 0) ?? m;
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Invoke(m, target, args) as IEnumerator;
        }

        // SendMessage: calls the method on every script of an active object.
        internal static void Send(GameObject go, string name, object value, bool noValue)
        {
            if (Object.IsDead(go) || !go.activeInHierarchy) return;
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                MethodInfo withArg = Find(c.GetType(), name, 1);
                MethodInfo noArg = Find(c.GetType(), name, 0);
                MethodInfo m = noValue ? noArg ?? withArg : (withArg != null && Accepts(withArg, value) ? withArg : noArg);
                if (m == null) continue;
                received = true;
                Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        private static bool Accepts(MethodInfo m, object value)
        {
            Type p = m.GetParameters()[0].ParameterType;
            return value == null ? !p.IsValueType : p.IsInstanceOfType(value);
        }
    }
}
