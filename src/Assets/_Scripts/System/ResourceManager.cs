using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

// Loads assets from Resources, keeping each loaded asset until the next scene initializes it again.
public class ResourceManager : TMonoSingleton<ResourceManager>
{
    private Dictionary<string, Object> m_loadedResources;

    public override void Initialize()
    {
        m_loadedResources = new Dictionary<string, Object>();
    }

    public T Load<T>(string path) where T : Object
    {
        Object resource;
        if (false == m_loadedResources.TryGetValue(path, out resource))
        {
            resource = Resources.Load<T>(path);
            m_loadedResources.Add(path, resource);
        }
        return resource as T;
    }
}
