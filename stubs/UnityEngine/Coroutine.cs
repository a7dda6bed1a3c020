// Stand-in for Unity's coroutines and yield instructions (engine not available here).
// A coroutine runs at once to its first yield, then resumes in the frame loop after Update:
// null = next frame; WaitForSeconds = scaled time; a Coroutine or nested IEnumerator = when it ends;
// WWW, AsyncOperation and other CustomYieldInstructions = when done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_waitUntil;

        public WaitForSecondsRealtime(float time)
        {
            m_waitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_waitUntil; }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal readonly string m_methodName;
        private object m_wait;
        private float m_waitUntil;
        private int m_readyFrame;
        private bool m_done;
        private readonly List<Coroutine> m_waiters = new List<Coroutine>();

        private Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_routine = routine;
            m_methodName = methodName;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null || Object.IsDead(owner)) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            s_running.Add(c);
            c.Resume();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (c.m_owner == (object)owner && match(c)) c.m_done = true;
            }
            s_running.RemoveAll(c => c.m_done);
        }

        internal static void Clear()
        {
            s_running.Clear();
        }

        internal static void RunFrame()
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (c.m_done || c.m_readyFrame > Time.frameCount) continue;
                bool ready;
                switch (c.m_wait)
                {
                    case null: ready = true; break;
                    case WaitForSeconds _: ready = Time.time >= c.m_waitUntil; break;
                    case Coroutine _: ready = false; break;
                    case CustomYieldInstruction custom: ready = !custom.keepWaiting; break;
                    case AsyncOperation op: ready = op.isDone; break;
                    default: ready = true; break;
                }
                if (ready) c.Resume();
            }
            s_running.RemoveAll(c => c.m_done);
        }

        // Runs the routine until it yields something to wait for, or ends.
        private void Resume()
        {
            while (!m_done)
            {
                bool more;
                try
                {
                    more = m_routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (m_done) return;
                if (!more)
                {
                    Finish();
                    return;
                }
                object current = m_routine.Current;
                m_readyFrame = Time.frameCount + 1;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    current = Start(m_owner, nested, null);
                }
                if (current is Coroutine child)
                {
                    if (child.m_done) continue;
                    child.m_waiters.Add(this);
                }
                if (current is WaitForSeconds wait) m_waitUntil = Time.time + wait.m_seconds;
                m_wait = current;
                return;
            }
        }

        private void Finish()
        {
            m_done = true;
            foreach (Coroutine waiter in m_waiters.ToArray())
            {
                if (!waiter.m_done && waiter.m_wait == this) waiter.Resume();
            }
            m_waiters.Clear();
        }
    }
}
