/*
 * Death handling for monster-attack mode: Begin plays the die animation at DieAnimationSpeed and,
 * after the scaled length, sends the died event and removes the health slider. Unlike
 * CreatureDieProcessor, it neither disposes the creature nor checks for a revive.
 */
using PelbeLor.Library;

public class MonsterAttackCreatureDieProcessor : IStateProcessor {
	private Creature m_parent = null;
	private UpdateTimer m_updateTimer;

	public MonsterAttackCreatureDieProcessor(Creature parent) {
		m_parent = parent;
		m_updateTimer = new UpdateTimer ();
	}

	public void Begin() {
		float length = m_parent.GetRenderer ().GetLenth (CreatureAnimationType.kDie) / GameConstant.DieAnimationSpeed;
		m_parent.GetRenderer ().Play (CreatureAnimationType.kDie, true, GameConstant.DieAnimationSpeed);
		// A running timer is finished first, so only one callback is pending at a time.
		if (m_updateTimer.IsRun) {
			m_updateTimer.ForceFinish ();
		}
		m_updateTimer.Start (length, delegate {
			if (m_parent != null) {
				m_parent.SendDiedEvent ();
				m_parent.RemoveHealthSlider ();	
			}
		});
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
