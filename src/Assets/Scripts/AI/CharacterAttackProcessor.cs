using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

// 유저 캐릭터(펫은 PetAttackProcessor)의 공격. 치명타 확률(1/10000 단위)과 치명타 피해량(%)을 적용
public class CharacterAttackProcessor : IStateProcessor {
	private const int CriticalChanceMax = 10000;

	private Creature m_parent;
	private List<TargetData> m_targetList = new List<TargetData>();

	private float m_currentAttackDelay;
	private List<float> m_motionTiming;
	private List<float> m_criticalMotionTiming;
	private bool m_piercing;
	private AudioClipType m_normalAttackClip;

	private float m_attackDelay;
	private float m_attackRange;
	private Dungeon m_currentDungeon;
	private UIGame m_gameui;

	//스텟이 변했을 때만 값을 계산
	private BigInteger m_beforeAttackSpeedStat;
	private float m_beforeAttackSpeed;

	public CharacterAttackProcessor(Creature parent) {
		m_parent = parent;

		if (parent is Character) {
			CharacterData data = (parent as Character).Hero.data;
			m_motionTiming = data.char_motion[(int)CreatureAnimationType.kAttack];
			m_criticalMotionTiming = data.char_motion[(int)CreatureAnimationType.kCritical];
			m_normalAttackClip = (AudioClipType)(data.symbol - 1 + 15);
		} else {
			PetData data = (parent as PetCreature).Pet.data;
			m_motionTiming = data.monster_motion;
			m_criticalMotionTiming = data.monster_motion;
			m_piercing = data.piercing == 1;
			m_normalAttackClip = (AudioClipType)(data.symbol - 1 + 15);
		}
	}

	public void Begin() {
		m_currentDungeon = DungeonManager.Instance.GetCurrentDungeon();
		m_gameui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
		m_attackDelay = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackDelay).ToString()) * 0.01f;
		m_attackRange = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackRange).ToString()) * 0.01f;
		m_beforeAttackSpeedStat = m_parent.Stat.GetCurrentStat(CreatureStatType.AttackSpeed);
		m_beforeAttackSpeed = float.Parse(m_beforeAttackSpeedStat.ToString()) * 0.01f;

		setTargetList();

		m_parent.GetRenderer().Play(CreatureAnimationType.kIdle, false, 1);
		m_currentAttackDelay = getAttackDelayStat();
	}

	private void setTargetList() {
		m_targetList.Clear();

		List<Creature> enemies = m_parent.IsEnemy() ? m_currentDungeon.GetUser().GetCreatureGroup().GetCreatures() : m_currentDungeon.GetEnemy().GetCreatureGroup().GetCreatures();
		for (int i = 0; i < enemies.Count; i++) {
			if (enemies[i].IsDie()) continue;

			TargetData t;
			t.target = enemies[i];
			t.distance = Vector2.Distance(m_parent.GetRenderer().GetTransform().position, enemies[i].GetRenderer().GetTransform().position);
			t.isDie = false;

			m_targetList.Add(t);
		}
	}

	private float getAttackDelayStat() {
		BigInteger attackSpeedStat = m_parent.Stat.GetCurrentStat(CreatureStatType.AttackSpeed);

		if (m_beforeAttackSpeedStat != attackSpeedStat) {
			m_beforeAttackSpeedStat = attackSpeedStat;
			m_beforeAttackSpeed = float.Parse(attackSpeedStat.ToString()) * 0.01f;
		}

		return m_attackDelay / m_beforeAttackSpeed;
	}

	public void Update(float dt) {
		m_currentAttackDelay += dt;

		if (m_targetList.Count == 0) {
			if (m_currentAttackDelay >= getAttackDelayStat()) {
				m_parent.ChangeState(CreatureState.kRun);
			}
			return;
		}

		updateTargetData();

		if (m_currentAttackDelay < getAttackDelayStat()) return;

		bool attacked = false;
		float shortestDistance = float.MaxValue;
		for (int i = 0; i < m_targetList.Count; i++) {
			if (m_targetList[i].isDie == false) {
				shortestDistance = Mathf.Min(shortestDistance, m_targetList[i].distance);
			}
		}

		for (int i = 0; i < m_targetList.Count; i++) {
			TargetData t = m_targetList[i];
			if (t.isDie || shortestDistance > m_attackRange) continue;

			if (m_piercing) {
				if (t.distance <= m_attackRange * 2) {
					attack(t.target);
					attacked = true;
				}
			} else if (t.distance <= m_attackRange) {
				attack(t.target);
				attacked = true;
				break;
			}
		}

		if (attacked) {
			m_currentAttackDelay = 0;
		} else {
			m_parent.ChangeState(CreatureState.kIdleRun);
		}
	}

	private void updateTargetData() {
		for (int i = 0; i < m_targetList.Count; i++) {
			TargetData t = m_targetList[i];
			if (t.target.IsDie()) {
				t.isDie = true;
			} else {
				t.distance = Vector2.Distance(m_parent.GetRenderer().GetTransform().position, t.target.GetRenderer().GetTransform().position);
			}
			m_targetList[i] = t;
		}
		m_targetList.Sort((TargetData x1, TargetData x2) => x1.distance.CompareTo(x2.distance));
	}

	protected virtual float getAttackAnimationSpeed(float attackDelay, float animationTime) {
		return animationTime / attackDelay;
	}

	private void attack(Creature target) {
		BigInteger damage = m_parent.Stat.GetCurrentStat(CreatureStatType.Attack);

		if (target.GetSymbol() != 0) {
			BigInteger symbolOption = m_parent.Stat.GetCurrentStat(CommonLogic.GetSymbolStat(target.GetSymbol()));
			damage = BigInteger.DoubleMultiplication(damage * symbolOption, 0.01);
		}

		bool isCritical = m_parent.Stat.GetCurrentStat(CreatureStatType.CriticalChance) > Random.Range(0, CriticalChanceMax);
		if (isCritical) {
			damage = BigInteger.DoubleMultiplication(damage * m_parent.Stat.GetCurrentStat(CreatureStatType.CriticalDamage), 0.01);
		}

		if (damage <= 0) {
			return;
		}

		m_currentDungeon.AttachHealthSlider(target);

		CreatureAnimationType animationType = isCritical ? CreatureAnimationType.kCritical : CreatureAnimationType.kAttack;
		List<float> motionTiming = isCritical ? m_criticalMotionTiming : m_motionTiming;
		float attackAnimationSpeed = getAttackAnimationSpeed(getAttackDelayStat(), m_parent.GetRenderer().GetLenth(animationType));
		m_parent.GetRenderer().Play(animationType, true, attackAnimationSpeed);

		BigInteger dmg = motionTiming.Count <= 1 ? damage : damage / motionTiming.Count;
		BigInteger appliedDamage = damage > target.Stat.CurrentHp ? target.Stat.CurrentHp : damage;
		target.DecreaseHp(damage, motionTiming[0] / attackAnimationSpeed);

		for (int i = 0; i < motionTiming.Count; i++) {
			UpdateTimer timer = new UpdateTimer();
			timer.Start(motionTiming[i] / attackAnimationSpeed, delegate {
				if (target.m_isDisposed || null == m_gameui) return;

				if (isCritical) {
					m_gameui.DisplayCriticalDamageEffect(target.GetRenderer().Dummy_Hit);
					m_gameui.DrawCriticalDamageText(target.GetRenderer().Dummy_Hit.gameObject, dmg.ToAlphabetString());
				} else {
					m_gameui.DisplayDamageEffect(target.GetRenderer().Dummy_Hit);
					m_gameui.DrawDamageText(target.GetRenderer().Dummy_Hit.gameObject, dmg.ToAlphabetString());
				}
			});
		}

		SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(m_normalAttackClip));

		m_currentDungeon.GetUser().AddAttackCount(m_parent);
		if (isCritical) {
			m_currentDungeon.GetUser().AddCriticalAttackCount(m_parent);
		}

		if (m_parent.Attacked != null) {
			m_parent.Attacked(appliedDamage);
		}

		if (target.GetDamaged != null) {
			target.GetDamaged(appliedDamage);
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
