/*
 * Base for the overlay shown during scene changes. It survives the scene load, then runs the new
 * scene's initialize methods one at a time by sending each name as a message to the object named
 * SceneMaster. Each method gets Initialize as its callback: calling it with false reports partial
 * progress, and calling it with true moves on to the next method. After the last one, the bar is
 * set to full and the completion action runs half a second later. The same happens at once when
 * there are no methods or no SceneMaster. Subclasses supply the progress display and the start and
 * end animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public abstract class SceneTransition : MonoBehaviour
{
    protected List<string>  m_initializeMethodNames;
    /// <summary>
    /// Index of the next initialize method to call, which also equals the number of calls already
    /// made.
    /// </summary>
    protected int           m_totalCallCount;
    protected Action        InitializeCompleted;

    protected bool isAnimating;
    public bool IsAnimating { get { return isAnimating; } }

    [SerializeField]
    protected Canvas        m_canvas;

    private GameObject      masterObject;

    void Awake()
    {
        // Keeps the overlay alive across the scene load; it goes away only through DestroyObject.
        DontDestroyOnLoad(gameObject);
    }

    public abstract void SetProgressValue(float p, string d);
    public abstract void PlayAnimation();
    public abstract void EndAnimation(Action AnimationDone);
    public void DestroyObject()
    {
        Destroy(gameObject);
    }

    public virtual void StartTransition(List<string> initializeMethodNames, Action InitializeCompleted)
    {
        this.InitializeCompleted = InitializeCompleted;
        this.m_initializeMethodNames = initializeMethodNames;
        // An empty method list or a missing SceneMaster skips straight to the final step.
        if (m_initializeMethodNames.Count == 0 || null == MasterObject)
        {
            StartCoroutine("EndInitialization");
        }
        else
        {
            this.Initialize(true);
        }
    }

    private GameObject MasterObject
    {
        get
        {
            if (null == masterObject)
            {
                // Cached after a successful find; a null result is searched for again on the next
                // access.
                masterObject = GameObject.Find("SceneMaster");
            }
            return masterObject;
        }
    }

    protected void Initialize(bool done, float progress = 1f)
    {
        DateTime start = DateTime.UtcNow;
        if (done)
        {
            if (m_initializeMethodNames.Count - m_totalCallCount > 0)
            {
                // Initialize methods fill the upper half of the bar: with 4 methods, the call at
                // count 2 shows 0.5 + 2/4 * 0.5 = 0.75.
                float visualProgress = (m_totalCallCount <= 0) ? 0.5f : 0.5f + ((float)m_totalCallCount / m_initializeMethodNames.Count) * 0.5f;
                SetProgressValue(visualProgress, m_initializeMethodNames[m_totalCallCount]);
                // The count advances before the message is sent, so a method that calls back at
                // once already sees the next index.
                MasterObject.SendMessage(m_initializeMethodNames[m_totalCallCount++], new Action<bool, float>(Initialize));
            }
            else
            {
                StartCoroutine("EndInitialization");
            }
        }
        else
        {
            // Partial progress is placed inside the running method's slice: with 4 methods and
            // count 2, the slice runs from 0.625 to 0.75, so progress 0.5 shows 0.6875.
            float progress1 = 0.5f + ((float)(m_totalCallCount - 1) / m_initializeMethodNames.Count) * 0.5f;
            float progress2 = 0.5f + ((float)m_totalCallCount / m_initializeMethodNames.Count) * 0.5f;
            SetProgressValue(progress1 + (progress2 - progress1) * progress, string.Empty);
        }
    }

    public virtual void SetCanvasCamera()
    {
        if (null != m_canvas)
        {
            m_canvas.worldCamera = CommonLogic.FindCameraForLayer(gameObject.layer);
        }
    }

    IEnumerator EndInitialization()
    {
        SetProgressValue(1f, string.Empty);
        // The wait uses scaled time, which SceneManager sets to 1 before loading.
        yield return new WaitForSeconds(0.5f);
        InitializeCompleted();
    }

    public void SceneLoaded()
    {
        if (null != MasterObject)
        {
            // Tells the scene master that the transition has finished, after the end animation.
            MasterObject.SendMessage("SceneLoaded");
        }
    }
}
