/*
 * Runs a character's active skill. Begin reads the skill animation length, gathers every living
 * creature on the opposing side and hits each of them once. Update then counts the animation down
 * and, when it runs out, returns to kAttack, or plays the die animation if the character died
 * meanwhile. A hit deals Attack, scaled by the active skill's option and, for targets with a
 * symbol, by a percentage symbol stat. HP drops once, while the damage text is split across the
 * motion timings.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public class CharacterSkillProcessor : IStateProcessor {
	private Character m_parent = null;
	private List<Creature> m_enemies = null;
	private List<TargetData> m_targetList;

	private List<float> m_motionTiming;
	private AudioClipType m_skillAudioClipType;
	private float m_animationTime;

	private UIGame m_gameui;

	private BigInteger m_beforeAttackSpeedStat;
	private float m_beforeAttackSpeed;

	public CharacterSkillProcessor(Creature parent) {
		m_parent = parent as Character;
		Character character = parent as Character;
		// Motion timings come from the fourth char_motion entry, and the sound clip is picked by
		// offsetting the hero id from CharacterStartId.
		m_motionTiming = character.Hero.data.char_motion[3];   //protomotion
        m_skillAudioClipType = (AudioClipType)(character.Hero.id - GameConstant.CharacterStartId + 23);

		m_gameui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
	}

	public void Begin() {
				m_animationTime = m_parent.GetRenderer().GetLenth(CreatureAnimationType.kSkill);
		setTargetList();

		m_parent.GetRenderer().Play(CreatureAnimationType.kSkill, true,1);
		SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(m_skillAudioClipType));
		for (int i = 0; i < m_targetList.Count; i++) {
			attack(m_targetList[i].target);
		}
	}

	/// <summary>
	/// The list is rebuilt in place on each Begin. An enemy character targets the user group and
	/// any other character targets the enemy group. Dead creatures are left out, so isDie is false
	/// for every entry.
	/// </summary>
	private void setTargetList() {
		if (m_targetList == null) {
			m_targetList = new List<TargetData> ();
		}
		m_targetList.Clear();

		if (m_parent.IsEnemy () == true) {
			m_enemies = DungeonManager.Instance.GetCurrentDungeon ().GetUser ().GetCreatureGroup ().GetCreatures ();
		} else {
			m_enemies = DungeonManager.Instance.GetCurrentDungeon ().GetEnemy ().GetCreatureGroup ().GetCreatures ();
		}

		for (int i = 0; i < m_enemies.Count; i++) {
			if(m_enemies[i].IsDie()== true) continue;

			TargetData t;
			t.target = m_enemies[i];
			t.distance = Vector2.Distance(m_parent.GetRenderer().GetTransform().position, m_enemies[i].GetRenderer().GetTransform().position);
			t.isDie = m_enemies[i].IsDie();

			m_targetList.Add(t);
		}
	}

	public void Update(float dt) {
		if (m_animationTime > 0) {
			m_animationTime -= dt;

			// Only the tick that takes the timer below zero changes state; later ticks do nothing
			// because the outer check fails.
			if (m_animationTime < 0) {
				if (m_parent.IsDie() == false) {
					m_parent.ChangeState(CreatureState.kAttack, false);
				} else {
					m_parent.GetRenderer().Play(CreatureAnimationType.kDie, true, 1);
				}
			}
		}
	}

	private void attack(Creature target) {
		if (target == null || target.IsDie() == true) return;

		BigInteger damage = m_parent.Stat.GetCurrentStat(CreatureStatType.Attack);

		if (m_parent.currentActiveSkill != null) {
			damage = BigInteger.DoubleMultiplication(damage,m_parent.currentActiveSkill.option);
		}

		// The symbol stat acts as a percentage: Attack 200 with a symbol stat of 150 gives 200 ×
		// 150 × 0.01 = 300.
		if (target.GetSymbol() != (int)SymbolType.kNone) {
			BigInteger symbolOption = m_parent.Stat.GetCurrentStat(CommonLogic.GetSymbolStat(target.GetSymbol()));
			damage = BigInteger.DoubleMultiplication(damage * symbolOption,0.01);
		}
		
		if (damage <= 0) {
			return;
		}

		DungeonManager.Instance.GetCurrentDungeon().AttachHealthSlider(target);

		List<float> motionTiming = m_motionTiming;
		// With three timings, 300 damage shows 100 at each timing, while DecreaseHp receives the
		// full 300 once at the first timing.
		BigInteger dmg = (motionTiming.Count <= 1 ? damage : (damage/motionTiming.Count));
		// Capped at the target's current HP, this per-timing value is what the Attacked and
		// GetDamaged callbacks receive.
		BigInteger appliedDamage = dmg > target.Stat.CurrentHp ? target.Stat.CurrentHp : dmg;
		target.DecreaseHp(damage,motionTiming[0]);
		for (int i = 0; i < motionTiming.Count; i++) {
			UpdateTimer timer = new UpdateTimer ();
			timer.Start (motionTiming[i], delegate {
				// Checked when the timer fires because the target may have been disposed since the
				// hit.
				if(target.m_isDisposed == false && null!=m_gameui){
					m_gameui.DisplayDamageEffect (target.GetRenderer ().Dummy_Hit);
					m_gameui.DrawDamageText (target.GetRenderer ().Dummy_Hit.gameObject, dmg.ToAlphabetString ());
				}
			});
		}

		// The attack is counted on the user side whichever group the character belongs to.
		DungeonManager.Instance.GetCurrentDungeon().GetUser().AddAttackCount(m_parent);

		if (m_parent.Attacked != null) {
			m_parent.Attacked (appliedDamage);
		}

		if (target.GetDamaged != null) {
			target.GetDamaged (appliedDamage);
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
