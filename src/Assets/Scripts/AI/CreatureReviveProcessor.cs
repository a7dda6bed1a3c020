/*
 * Revive state that keeps its creature; every step is a no-op and interruption is always allowed.
 */
using PelbeLor.Library;

public class CreatureReviveProcessor : IStateProcessor {
	private Creature m_parent;

	public CreatureReviveProcessor(Creature parent) {
		m_parent = parent;
	}

	public void Begin() {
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
