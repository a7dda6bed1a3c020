/*
 * Idle state for object creatures: Begin loops the idle animation at normal speed and, unlike the
 * creature idle state, does not check for disposal.
 */
using PelbeLor.Library;

public class ObjectIdleProcessor : IStateProcessor {
	private Creature m_parent;

	public ObjectIdleProcessor(Creature parent) {
		m_parent = parent;
	}

	public void Begin() {
		m_parent.GetRenderer().Play(CreatureAnimationType.kIdle, true,1);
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
