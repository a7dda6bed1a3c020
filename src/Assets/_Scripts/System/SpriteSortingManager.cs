using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

// Draws sprite objects shown over the UI (characters in popups) in front of it: each pushed object's
// renderers get sorting orders from the minimum sorting order up, the object pushed last on top.
public class SpriteSortingManager : TMonoSingleton<SpriteSortingManager>
{
    public enum SortingType
    {
        kNone,  // the renderers keep their hierarchy order
        kZ,     // the renderers nearer the camera (smaller z) are drawn on top
    }

    private List<KeyValuePair<GameObject, SortingType>> m_sortingObjects;
    private int m_minimumSortingOrder;

    public override void Initialize()
    {
        m_sortingObjects = new List<KeyValuePair<GameObject, SortingType>>();
    }

    public void SetMinimumSortingOrder(int sortingOrder)
    {
        m_minimumSortingOrder = sortingOrder;
    }

    public void PushFront(GameObject target, SortingType sortingType = SortingType.kNone)
    {
        m_sortingObjects.Add(new KeyValuePair<GameObject, SortingType>(target, sortingType));
        refreshSortingOrders();
    }

    public void Pop(GameObject target)
    {
        m_sortingObjects.RemoveAll(x => x.Key == target);
        refreshSortingOrders();
    }

    private void refreshSortingOrders()
    {
        int sortingOrder = m_minimumSortingOrder;
        foreach (KeyValuePair<GameObject, SortingType> sortingObject in m_sortingObjects)
        {
            List<Renderer> renderers = new List<Renderer>(sortingObject.Key.GetComponentsInChildren<Renderer>(true));
            if (SortingType.kZ == sortingObject.Value)
            {
                renderers.Sort((a, b) => b.transform.position.z.CompareTo(a.transform.position.z));
            }
            foreach (Renderer renderer in renderers)
            {
                renderer.sortingOrder = sortingOrder++;
            }
        }
    }
}
