/*
 * Idle state for creatures: Begin loops the idle animation at normal speed, but only while the
 * creature is not disposed; the other steps do nothing.
 */
using PelbeLor.Library;

public class CreatureIdleProcessor : IStateProcessor {
	private Creature m_parent;

	public CreatureIdleProcessor(Creature parent) {
		m_parent = parent;
	}

	public void Begin() {
		if (m_parent.m_isDisposed == false) {
			m_parent.GetRenderer ().Play (CreatureAnimationType.kIdle, true, 1);	//protomotion
		}
	}

	public void Update(float dt) {

	}

	public void End() {
	}

	public bool IsInterruptable() {
		return true;
	}

	public void Pause(float time) {
	}
}
