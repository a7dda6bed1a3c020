/*
 * Die state for object creatures: Begin plays the die animation and starts a 2-second countdown.
 * Update sends the died event once, on the tick that brings the countdown to zero or below.
 */
using PelbeLor.Library;

public class ObjectDieProcessor : IStateProcessor {
	private Creature m_parent = null;
	private float m_diedDelay = 2.0f;

	public ObjectDieProcessor(Creature parent) {
		m_parent = parent;
	}

	public void Begin() {
		m_parent.GetRenderer().Play(CreatureAnimationType.kDie, true,1);
		// The countdown is reset here so that entering the state again restarts the full 2
		// seconds.
		m_diedDelay = 2.0f;
	}

	public void Update(float dt) {
		if (m_diedDelay > 0.0f) {
			m_diedDelay -= dt;
			if (m_diedDelay <= 0) {
				m_parent.SendDiedEvent();
			}
		}
	}

	public void End() {
	}

	public bool IsInterruptable() {
		return true;
	}

	public void Pause(float time) {
	}
}
