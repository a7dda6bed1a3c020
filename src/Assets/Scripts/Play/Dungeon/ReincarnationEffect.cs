/*
 * Plays a two-stage animation with two callbacks. Step1Done and AnimationDone each run their
 * stored callback at most once per Play, and AnimationDone also clears the public IsPlaying flag,
 * which Off leaves unchanged.
 */
using System;
using UnityEngine;

public class ReincarnationEffect : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    private Action m_taskDone;
    private Action m_step1Done;

    public bool IsPlaying;

    public void Play(Action step1Done, Action taskDone)
    {
        IsPlaying = true;

        m_step1Done = step1Done;
        m_taskDone = taskDone;

        gameObject.SetActive(true);

        m_animator.Play("Reincarnation", 0, 0.0f);
    }

    public void Off()
    {
        gameObject.SetActive(false);
    }

    public void Step1Done()
    {
        if (null != m_step1Done)
        {
            m_step1Done();
            m_step1Done = null;            
        }
    }

    public void AnimationDone()
    {
        if (null != m_taskDone)
        {
            m_taskDone();
            m_taskDone = null;
        }

        IsPlaying = false;
    }
}
