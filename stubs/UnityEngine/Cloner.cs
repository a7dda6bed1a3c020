// Stand-in for Unity's Object.Instantiate copying (engine not available here): a deep copy of a
// GameObject tree; each component's serialized fields are copied, references into the copied tree
// are pointed at the copies. Awake/OnEnable run on the copy once it is complete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly object Skip = new object();

        // Unity serializes public and [SerializeField] fields; the stand-in's own classes keep all but [NonSerialized].
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            return f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_gameObject;
            if (source == null) return original.ShallowCopy();

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component from) CopyFields(from, pair.Value, from.GetType(), map);
            }
            copy.name = source.name + "(Clone)";
            Vector3 world = source.m_transform.position, local = source.m_transform.localPosition;
            copy.m_transform.Attach(parent);
            if (parent == null || worldPositionStays) copy.m_transform.position = world;
            else copy.m_transform.localPosition = local;
            PlayerLoop.RefreshTree(copy);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name)
            {
                m_activeSelf = source.m_activeSelf,
                m_placeholder = source.m_placeholder,
                m_placeholderDepth = source.m_placeholderDepth,
                tag = source.tag,
                layer = source.layer,
            };
            map[source] = copy;
            map[source.m_transform] = copy.m_transform;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                PlayerLoop.Attach(copy, component);
                map[c] = component;
            }
            foreach (Transform child in source.m_transform.m_children)
            {
                CopyTree(child.m_gameObject, map).m_transform.Attach(copy.m_transform);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!IsSerialized(f)) continue;
                    object value = CopyValue(f.GetValue(from), map, 0);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is ValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = value.GetType();
            if (depth > 8) return Skip;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CopyValue(array.GetValue(i), map, depth + 1);
                    if (element != Skip) result.SetValue(element, i);
                }
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element = CopyValue(item, map, depth + 1);
                    result.Add(element == Skip ? null : element);
                }
                return result;
            }
            if (type.IsSerializable && !(value is Delegate) && type.Assembly != typeof(object).Assembly)
            {
                object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, result, type, map);
                return result;
            }
            return Skip;
        }
    }
}
