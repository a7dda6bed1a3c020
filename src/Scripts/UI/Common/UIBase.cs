/*
 * Base for screen UIs. Subclasses supply the lifecycle methods. The base brings a UI to the front
 * on display, toggles its active state, closes it on a back press while active, and raises one
 * static closed event shared by all instances.
 */
using System;
using UnityEngine;

public abstract class UIBase : MonoBehaviour, IUI
{
    #region override function

    public abstract void Initialize();
    public abstract void Dispose();
    public abstract void Open();
    public abstract void Close();
    public abstract UIType GetUIType();

    #endregion //override function

    #region [public-event]
    public static event Action ClosedEvent;

    #endregion [public-event]

    #region [protected-function]

    /// <summary>
    /// Calls Initialize only while m_isInitialized is false; nothing in this class sets the flag,
    /// so setting it is up to subclasses.
    /// </summary>
    protected void checkInitialize()
    {
        if(false == m_isInitialized)
        {
            Initialize();
        }
    }
    
    protected void SendClosedEvent()
    {
        if (null != ClosedEvent)
        {
            ClosedEvent();
        }
    }

    #endregion //[protected-function]

    protected bool m_isInitialized = false;

    #region [public-function]

    public virtual void Display(int type = 0)
    {
        // Moving to the last sibling draws this UI above the others under the same parent.
        transform.SetSiblingIndex(transform.parent.childCount - 1);
        if(false == IsActive())
        {
            gameObject.SetActive(true);
        }
    }

    public virtual void Hide()
    {
        if(true == IsActive())
        {
            gameObject.SetActive(false);
        }
    }

    public virtual bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public virtual bool OnBackPressed()
    {
        if (IsActive())
        {
            Close();
            return true;
        }
        return false;
    }
    #endregion //[public-function]    
}
