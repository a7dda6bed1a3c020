/*
 * Damaged state that keeps its creature, does nothing on Begin, Update or End, and is always
 * interruptable.
 */
using PelbeLor.Library;

public class CreatureDamagedProcessor : IStateProcessor {
	private Creature m_parent;

	public CreatureDamagedProcessor(Creature parent) {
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
