using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// PlayerPrefs 에 값을 저장한다. 클래스 데이터는 BinaryFormatter 로 직렬화한 base64 문자열로 저장하고,
/// 읽을 때는 저장한 타입에서 닿는 게임 타입과 System.Collections.Generic 컬렉션만 허용한다.
/// </summary>
public static class PlayerPrefsSerializer
{
    private static Dictionary<Type, BinaryFormatter> m_formatters = new Dictionary<Type, BinaryFormatter>();

    public static void SetData<T>(string key, T data)
    {
        if (data == null)
        {
            PlayerPrefs.DeleteKey(key);
            return;
        }
        using (MemoryStream stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, data);
            PlayerPrefs.SetString(key, Convert.ToBase64String(stream.ToArray()));
        }
    }

    public static T GetData<T>(string key) where T : class
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }
        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key))))
        {
            return getFormatter(typeof(T)).Deserialize(stream) as T;
        }
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    private static BinaryFormatter getFormatter(Type rootType)
    {
        BinaryFormatter formatter;
        if (!m_formatters.TryGetValue(rootType, out formatter))
        {
            formatter = CreateFormatter(rootType);
            m_formatters.Add(rootType, formatter);
        }
        return formatter;
    }

    // 주어진 타입들에서 닿는 타입만 읽는 formatter.
    public static BinaryFormatter CreateFormatter(params Type[] rootTypes)
    {
        HashSet<Type> allowedTypes = new HashSet<Type>();
        foreach (Type rootType in rootTypes)
        {
            collectAllowedTypes(rootType, allowedTypes);
        }
        return new BinaryFormatter { Binder = new AllowedTypesBinder(new List<Type>(allowedTypes).ToArray()) };
    }

    // 저장된 타입에서 필드로 닿는 타입들. 컬렉션은 타입 인자와 직렬화될 때 함께 쓰이는 타입(KeyValuePair, 비교자)까지.
    private static void collectAllowedTypes(Type type, HashSet<Type> allowedTypes)
    {
        if (type.IsArray)
        {
            collectAllowedTypes(type.GetElementType(), allowedTypes);
            return;
        }
        if (type.IsPrimitive || type == typeof(string) || !allowedTypes.Add(type))
        {
            return;
        }
        if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
        {
            Type[] arguments = type.GetGenericArguments();
            foreach (Type argument in arguments)
            {
                collectAllowedTypes(argument, allowedTypes);
            }
            if (type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                collectAllowedTypes(typeof(KeyValuePair<,>).MakeGenericType(arguments), allowedTypes);
                object comparer = typeof(EqualityComparer<>).MakeGenericType(arguments[0]).GetProperty("Default").GetValue(null);
                allowedTypes.Add(comparer.GetType());
            }
            return;
        }
        if (type.Namespace != null && type.Namespace.StartsWith("System"))
        {
            return;
        }
        for (Type declaring = type; declaring != null; declaring = declaring.BaseType)
        {
            foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsNotSerialized)
                {
                    collectAllowedTypes(field.FieldType, allowedTypes);
                }
            }
        }
    }
}
