/*
 * Run state for normal monsters: Begin plays the looping run animation and stores the enemy
 * group's creature list. Update does nothing, so this processor never moves the creature or leaves
 * the state by itself.
 */
using System.Collections.Generic;
using PelbeLor.Library;

public class NormalMonsterRunProcessor : IStateProcessor {
	private Creature m_parent;
	private List<Creature> m_targetList;

	public NormalMonsterRunProcessor(Creature parent) {
		m_parent = parent;
	}

	public void Begin() {
		m_targetList = DungeonManager.Instance.GetCurrentDungeon().GetEnemy().GetCreatureGroup().GetCreatures();

		m_parent.GetRenderer().Play(CreatureAnimationType.kRun, true,1);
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
