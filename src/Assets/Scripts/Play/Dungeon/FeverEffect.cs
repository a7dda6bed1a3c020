/*
 * Plays a timed speed-up effect. Play forces the game time scale to the given speed, starts the
 * intro animation and launches the stopTimer coroutine. The coroutine counts the duration down in
 * real seconds, then calls stop to play the outro, restore the time scale and invoke the stored
 * callback. A wall-clock end time, checked every few seconds, can end the effect early.
 */
using PelbeLor.Library;
using System;
using System.Collections;
using UnityEngine;

public class FeverEffect : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    private Action m_taskDone;
    private DateTime m_endTime;
    private bool m_fever;
    private float m_endTimeCheckTime = 5.0f;

    public bool IsFever()
    {
        return m_fever;
    }

    public bool IsPlaying()
    {
        // Tracks whether the object is active, so it stays true after stop until Off deactivates
        // it.
        return gameObject.activeSelf;
    }

    public void Play(bool fever, float speed, double duration, Action taskDone)
    {
        m_fever = fever;
        m_endTime = ClientTimeManager.Instance.UtcTime.AddSeconds(duration);
        m_taskDone = taskDone;

        gameObject.SetActive(true);

        ClientTimeManager.Instance.ForceTimeScaleSetting(true, speed);

        m_animator.Play("SpeedSkip_Effect_Start", 0, 0.0f);

        // Stopping by name first cancels any countdown left from an earlier Play, so a second call
        // replaces the timer instead of running two.
        StopCoroutine("stopTimer");
        StartCoroutine("stopTimer", duration);
    }

    IEnumerator stopTimer(double duration)
    {
        float endTimeCheckTimer = m_endTimeCheckTime;
        while (0 < duration)
        {
            if (0 < Time.timeScale)
            {
                // Time.deltaTime is scaled, so dividing by the scale gives real seconds: at speed
                // 5 a scaled delta of 0.1 counts as 0.02 real seconds, and nothing is counted
                // while the scale is 0.
                duration -= (Time.deltaTime / Time.timeScale);
                endTimeCheckTimer -= (Time.deltaTime / Time.timeScale);
            }

            yield return null;

            if (endTimeCheckTimer <= 0)
            {
                endTimeCheckTimer = m_endTimeCheckTime;
                checkEndTime();
            }
        }

        stop();
    }

    private void checkEndTime()
    {
        if (m_endTime < ClientTimeManager.Instance.UtcTime)
        {
            StopCoroutine("stopTimer");
            stop();
        }
    }

    public void Off()
    {
        gameObject.SetActive(false);
    }

    void stop()
    {
        m_animator.Play("SpeedSkip_Effect_End", 0, 0.0f);
        ClientTimeManager.Instance.ForceTimeScaleSetting(false, 0);

        if (null != m_taskDone)
        {
            m_taskDone();
        }
    }

    public void ForceStop()
    {
        // Unlike stop, this never invokes the stored callback.
        if (IsPlaying())
        {
            m_animator.Play("SpeedSkip_Effect_End", 0, 0.0f);
            ClientTimeManager.Instance.ForceTimeScaleSetting(false, 0);
        }
    }
}
