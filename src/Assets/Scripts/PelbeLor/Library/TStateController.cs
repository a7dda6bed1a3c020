/*
 * Keeps state processors keyed by an enum value and forwards per-frame updates to the active one.
 * The constructor registers with the UpdateManager singleton and Dispose unregisters it, so Update
 * calls arrive from there. A state must be added with AddState before ChangeState can enter it,
 * and the enum value 0 means no state is active.
 */
using System.Collections.Generic;

namespace PelbeLor.Library {

public class TStateController<T> : IUpdatable, System.IDisposable where T : struct {
	private Dictionary<T, IStateProcessor> m_processorMap;
	private readonly T m_kInvalidState;
	private T m_currentState;
	private bool m_isDisposed;

	public T CurrentState {
		get {
			return m_currentState;
		}
	}

	public TStateController() {
		m_processorMap = new Dictionary<T, IStateProcessor>();
		// Enum.Parse with "0" gives the enum value 0, so T must be an enum type. That value is
		// reserved and is never run as a state.
		m_kInvalidState = (T)System.Enum.Parse (typeof (T), "0");
		m_currentState = m_kInvalidState;
		m_isDisposed = false;
		TMonoSingleton<UpdateManager>.Instance.AddUpdate (this);
	}

	~TStateController () {
		Dispose ();
	}

	public void Dispose() {
		if (m_isDisposed) {
			return;
		}
		TMonoSingleton<UpdateManager>.Instance.RemoveUpdate (this);
		m_isDisposed = true;
	}

	public void Update(float dt) {
		if (m_isDisposed) {
			return;
		}
		var invalidState = m_kInvalidState;
		if (invalidState.Equals (m_currentState)) {
			return;
		}
		if (!m_processorMap.ContainsKey (m_currentState)) {
			return;	
		}
		m_processorMap[m_currentState].Update(dt);
	}

	public IStateProcessor ChangeState(T state, bool isForce = false) {
        if (!m_processorMap.ContainsKey (state)) {
			return null;
		}
		var invalidState = m_kInvalidState;
		if (!invalidState.Equals(m_currentState)) {
			// Leaving the current state needs its processor to allow interruption unless isForce
			// is set. A refused change returns null and leaves the old state running.
			if (!isForce && !m_processorMap [m_currentState].IsInterruptable ()) {
				return null;
			}
			m_processorMap [m_currentState].End ();
		}
		m_currentState = state;
		m_processorMap [state].Begin ();
        return m_processorMap[state];
	}

	public void TimePause(T state, float time) {
		if (!m_processorMap.ContainsKey (state)) {
			return;
		}
		// Pause reaches the processor only when the given state is the active one; otherwise the
		// call is ignored.
		if (state.Equals (m_currentState)) {
			m_processorMap [state].Pause (time);
		}
	}

	public bool AddState(T state, IStateProcessor processor) {
		if (m_processorMap.ContainsKey (state)) {
			return false;
		}
		m_processorMap.Add (state, processor);
		return true;
	}

	public bool RemoveState(T state) {
		if (!m_processorMap.ContainsKey (state)) {
			return false;
		}
		// The active state stays registered so that the next ChangeState can still call End on its
		// processor.
		if (state.Equals(m_currentState)) {
			return false;
		}
		m_processorMap.Remove (state);
		return true;
	}
}
}
