/*
 * Keeps named pools of GameObjects and hands out components from them. Intialize must run before
 * AddPool, since the dictionary is created there.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PelbeLor.Library;

public class UIGamePool : MonoBehaviour
{
    private Dictionary<string, ObjectPool<GameObject>> m_gameUIPool;
    public Transform uiParent, objectParent;

    public void Intialize()
    {
        m_gameUIPool = new Dictionary<string, ObjectPool<GameObject>>();
    }

    public void AddPool(string key, int defaultCount, Func<GameObject, bool> Reuser, Func<GameObject> CreateFunc, Action<GameObject> InitializeFunc,
        Action<GameObject> Destroyer)
    {
        // Dictionary.Add throws if the key is already registered.
        m_gameUIPool.Add(key, new ObjectPool<GameObject>(defaultCount, Reuser, CreateFunc, InitializeFunc, Destroyer));
    }

    public T NextFreeObject<T>(string key)
    {
        // An unregistered key throws KeyNotFoundException; otherwise the popped object's component
        // of type T is returned.
        return m_gameUIPool[key].PopObject().GetComponent<T>();
    }
}
