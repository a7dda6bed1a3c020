/*
 * Disappear state that stores its creature and does nothing on Begin, Update or End; it always
 * allows interruption.
 */
using PelbeLor.Library;

public class CreatureDisappearProcessor : IStateProcessor {
	private Creature m_parent;

	public CreatureDisappearProcessor(Creature parent) {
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
