/*
 * Appear state that stores its creature and does nothing on Begin, Update or End; it always allows
 * interruption.
 */
using PelbeLor.Library;

public class CreatureAppearProcessor : IStateProcessor {
	private Creature m_parent;

	private CreatureAppearProcessor() { }

	public CreatureAppearProcessor(Creature parent) {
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
