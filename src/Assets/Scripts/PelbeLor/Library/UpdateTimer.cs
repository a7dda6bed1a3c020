/*
 * Counts a duration down to zero and then runs a callback, driven by Update calls from
 * UpdateManager. Start stores the time and callback, sets the run flag and registers the timer.
 * Stop and Resume only remove and re-add that registration, so the remaining time survives a
 * pause. At zero, or on ForceFinish, the timer unregisters, clears the flag, invokes the callback
 * and disposes itself if autoDispose was set.
 */
using System;
using UnityEngine;

namespace PelbeLor.Library
{
    public class UpdateTimer : IUpdatable, IDisposable
    {
        private double m_time;
        private double m_updateTime;
        private bool m_isRun;
        private bool m_isTimeScale;
        private bool m_autoDispose;

        private Action m_finishCallback;
        private bool m_isDisposed;

        public UpdateTimer()
        {
            m_isRun = false;
            m_isDisposed = false;
            m_isTimeScale = false;
            m_updateTime = 0;
        }

        public bool IsRun { get { return m_isRun; } }

        public double RemainTime { get { return m_updateTime; } }

        public void Dispose()
        {
            // Repeated Dispose calls, such as one from autoDispose followed by an explicit one, do
            // nothing.
            if (m_isDisposed == true)
            {
                return;
            }

            UpdateManager.Instance.RemoveUpdate(this);

            m_finishCallback = null;
            m_isRun = false;
            m_isDisposed = true;
        }

        public void Start(double time, Action finishCallback, bool isTimeScale = false, bool autoDispose = false)
        {
            m_isTimeScale = isTimeScale;
            m_autoDispose = autoDispose;
            SetTime(time, finishCallback);
            Start();
        }

        public void Start()
        {
            UpdateManager.Instance.AddUpdate(this);
        }

        /// <summary>
        /// Marks the timer as running but does not register it with UpdateManager, so Start() must
        /// follow for Update to be called.
        /// </summary>
        public void SetTime(double time, Action finishCallback)
        {
            m_time = time;
            m_isRun = true;

            m_updateTime = m_time;
            m_finishCallback = finishCallback;
        }

        public void Stop()
        {
            UpdateManager.Instance.RemoveUpdate(this);
        }

        public void Resume()
        {
            UpdateManager.Instance.AddUpdate(this);
        }

        public void ForceFinish()
        {
            finish();
        }

        private void finish()
        {
            Stop();
            m_isRun = false;

            m_finishCallback();

            if (m_autoDispose == true) 
            {
                Dispose();
            }
        }

        public void Update(float dt)
        {
            // After finish this flag is false, so Resume alone does not restart a finished timer.
            if (m_isRun == false)
            {
                return;
            }

            // With scaling on, dt is divided by the time scale: at 0.5, a dt of 0.02 subtracts
            // 0.04. A zero scale skips the division.
            if (m_isTimeScale == true && Time.timeScale != 0)
            {
                dt = dt / Time.timeScale;
            }

            m_updateTime -= dt;

            if (0 >= m_updateTime)
            {
                finish();
            }
        }
    }
}
