// Stand-in for Unity's UnityEngine.Events (engine not available here): UnityAction and UnityEvent.
// Listeners added at run time are not saved with a prefab, so Instantiate gives the copy none.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_listeners.ToArray()) call(arg0);
        }
    }
}
