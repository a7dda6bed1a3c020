/*
 * Shows a screen overlay with an open and a close animation. Opended_Animator and Closed_Animator
 * run the matching stored callback, which is never cleared, and the root object is hidden only
 * after the close callback returns.
 */
using System;
using UnityEngine;

public class ScreenEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject m_objectRoot;

    [SerializeField]
    private Animator m_animator;

    private Action m_openTaskDone;
    private Action m_closeTaskDone;

    public void Open(Action taskDone)
    {
        m_openTaskDone = taskDone;

        m_objectRoot.SetActive(true);

        m_animator.Play("Screen_effect_Start", 0, 0.0f);
    }

    public void Close(Action taskDone)
    {
        m_closeTaskDone = taskDone;

        m_animator.Play("Screen_effect_End", 0, 0.0f);
    }

    public void Opended_Animator()
    {
        if (null != m_openTaskDone)
        {
            m_openTaskDone();
        }
    }

    public void Closed_Animator()
    {
        if(null != m_closeTaskDone)
        {
            m_closeTaskDone();
        }

        m_objectRoot.SetActive(false);
    }
}
