/*
 * Attack loop for an ordinary monster. Begin gathers the user's creatures, plus the object
 * creature in monster-attack dungeons, into target data and sets the attack timer to a full delay.
 * Update adds elapsed time and re-measures distances. Once the delay is reached it strikes the
 * nearest target in range, or every target within double range for piercing monsters, and
 * otherwise switches to kRun. The delay comes from the AttackDelay and AttackSpeed stats and the
 * dungeon's enemy speed buff. Object targets lose 1 HP per hit, while creatures take buffed damage
 * scaled by the symbol stat.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public class NormalMonsterAttackProcessor : IStateProcessor {
	private Creature m_parent;
	private List<Creature> m_enemies;
	private List<TargetData> m_targetList;

	private float m_currentAttackDelay;
	private bool m_targetIsReady;
	private List<float> m_motionTiming;

	private bool m_piercing;
	private float m_attackDelay;
	private float m_attackRange;
	private Dungeon m_currentDungeon;

	private UIGame m_gameui;

	private UpdateTimer m_updateTimer;
	//스텟이 변했을 때만 값을 계산
	private BigInteger m_beforeAttackSpeedStat;
	private float m_beforeAttackSpeed;

	public NormalMonsterAttackProcessor(Creature parent) {
		m_parent = parent;
		m_updateTimer = new UpdateTimer ();
		m_enemies = new List<Creature>();

		m_currentDungeon = DungeonManager.Instance.GetCurrentDungeon();

		// The dictionary indexer throws KeyNotFoundException if the monster id has no entry.
		MonsterData monsterData = LogicDataManager.Instance.MonsterDataStorage.MonsterDataDict [parent.GetInfo().id];
		m_motionTiming = monsterData.monster_motion;
		// Piercing is on only when the data value is exactly 1.
		m_piercing = (monsterData.piercing == 1 ? true : false);
		// Both stats are in hundredths: an AttackDelay of 150 gives 1.5 seconds.
		m_attackDelay = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackDelay).ToString()) * 0.01f;
		m_attackRange = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackRange).ToString()) * 0.01f;

		m_gameui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;

		m_beforeAttackSpeedStat = m_parent.Stat.GetCurrentStat (CreatureStatType.AttackSpeed);
		m_beforeAttackSpeed = float.Parse (m_beforeAttackSpeedStat.ToString ()) * 0.01f;
	}

	public void Begin() {
		m_enemies.Clear ();
		m_enemies.AddRange(DungeonManager.Instance.GetCurrentDungeon().GetUser().GetCreatureGroup().GetCreatures());

		Dungeon dungeon = DungeonManager.Instance.GetCurrentDungeon ();
		if (dungeon.GetDungeonType () == DungeonType.kMonsterAttack) {
			DungeonMonsterAttack monsterattack = dungeon as DungeonMonsterAttack;
			m_enemies.Add(monsterattack.GetObjectCreature ());
		}
		setTargetList ();

		m_parent.GetRenderer().Play(CreatureAnimationType.kIdle, false,1);
		// Starting at a full delay lets the first Update attack at once.
		m_currentAttackDelay = getAttackDelayStat();
	}

	/// <summary>
	/// Dead creatures are skipped when the list is built. Living ones get their starting distance.
	/// </summary>
	private void setTargetList() {
		if (m_targetList == null) {
			m_targetList = new List<TargetData> ();
		}
		m_targetList.Clear();
		for(int i = 0; i < m_enemies.Count; i++){
			if(m_enemies[i].IsDie() == true) continue;
		
			TargetData t;
			t.target = m_enemies[i];
			t.distance = Vector2.Distance(m_parent.GetRenderer().GetTransform().position, m_enemies[i].GetRenderer().GetTransform().position);
			t.isDie = m_enemies[i].IsDie();

			m_targetList.Add(t);
		}
	}

	/// <summary>
	/// The delay is AttackDelay / (AttackSpeed / 100 × enemyAttackSpeedBuff). A delay of 1.5, a
	/// speed stat of 200 and a buff of 1 give 1.5 / 2.0 = 0.75 s. The string parse is redone only
	/// when the stat value changes. A speed of 0 makes the float division give infinity, so the
	/// delay is never reached.
	/// </summary>
	private float getAttackDelayStat() {
		BigInteger attackSpeedStat = m_parent.Stat.GetCurrentStat(CreatureStatType.AttackSpeed);

		if (m_beforeAttackSpeedStat != attackSpeedStat) {
			m_beforeAttackSpeedStat = attackSpeedStat;
			m_beforeAttackSpeed = float.Parse (attackSpeedStat.ToString ()) * 0.01f;
			return m_attackDelay / (m_beforeAttackSpeed * m_currentDungeon.enemyAttackSpeedBuff);
		}

		return m_attackDelay / (m_beforeAttackSpeed * m_currentDungeon.enemyAttackSpeedBuff);
	}

	public void Update(float dt) {
		m_currentAttackDelay += dt;

		// With no targets from Begin, the monster waits one delay and then goes back to running.
		if (m_targetList.Count == 0) {
			if (m_currentAttackDelay >= getAttackDelayStat()) {
				m_parent.ChangeState (CreatureState.kRun, false);
			}
		} else {
			updateTargetData ();
			
			if (m_currentAttackDelay >= getAttackDelayStat()) {
				bool attacked = false;
				// The nearest living distance gates the whole attack. If even that target is out
				// of range, nothing is hit and the monster switches to running.
				float shortestDistance = float.MaxValue;
				for (int i = 0; i < m_targetList.Count; i++) {
					TargetData t = m_targetList [i];
					if (t.isDie == false) {
						shortestDistance = Mathf.Min(shortestDistance, m_targetList [i].distance);
					}
				}

				for (int i = 0; i < m_targetList.Count; i++) {
					TargetData t = m_targetList [i];
					if (t.isDie == false && shortestDistance <= m_attackRange) {
						// A piercing monster hits every living target within twice the range, so a
						// range of 1.5 reaches targets up to 3.0 away. A non-piercing monster hits
						// the first in-range entry in sorted order and stops.
						if (m_piercing == true) {
							if (m_targetList [i].distance <= m_attackRange * 2) {
								attack (m_targetList [i].target);
								attacked = true;
							}
						} else if (m_targetList [i].distance <= m_attackRange) {
							attack (m_targetList [i].target);
							attacked = true;
							break;
						}
					}
				}

				if (attacked == true) {
					// The timer resets only after a hit, so the next swing waits a full delay.
					m_currentAttackDelay = 0;
				} else {
					m_parent.ChangeState (CreatureState.kRun, false);
				}
			}
		}
	}

	/// <summary>
	/// Living targets get fresh distances, and the list is sorted nearest first. The non-piercing
	/// branch relies on this order.
	/// </summary>
	private void updateTargetData() {
		int shortestIndex = -1;
		float distance = float.MaxValue;

		for (int i = 0; i < m_targetList.Count; ++i) {
			TargetData t = m_targetList [i];
			if (t.target.IsDie()){
				t.isDie = true;
			} else {
				t.distance = Vector2.Distance (m_parent.GetRenderer ().GetTransform ().position, m_targetList [i].target.GetRenderer ().GetTransform ().position);
				m_targetList [i] = t;
			}
		}
		m_targetList.Sort (delegate (TargetData x1, TargetData x2) {
			return x1.distance.CompareTo(x2.distance);
		});
	}

	private void attack(Creature target) {
		// A missing or dead target sends the monster back to running instead of attacking.
		if (target == null || target.IsDie () == true) {
			m_parent.ChangeState (CreatureState.kRun, false);
			return;
		}

		// Object targets always lose exactly 1 HP per hit, and the text shows "1".
		if (target.GetCreatureType() == CreatureType.kObject) {
			DungeonManager.Instance.GetCurrentDungeon().AttachHealthSlider(target);

			float animationLength = m_parent.GetRenderer().GetLenth(CreatureAnimationType.kAttack);
			float attackDelay = getAttackDelayStat();

			// The attack clip speeds up to fit the delay: a 1.0 s clip with a 0.5 s delay plays at
			// 2×. If the delay is not shorter than the clip, it plays at normal speed.
			float attackAnimationSpeed = attackDelay < animationLength ? animationLength / attackDelay : 1;
			m_parent.GetRenderer().Play(CreatureAnimationType.kAttack, true, attackAnimationSpeed);

			target.DecreaseHp(1);

			if (m_updateTimer.IsRun) {
				m_updateTimer.ForceFinish ();
			}
			// The hit visuals fire at the first motion timing scaled by that speed, so 0.4 s
			// becomes 0.2 s at 2×.
			m_updateTimer.Start (m_motionTiming [0] / attackAnimationSpeed, delegate {
				if(target.m_isDisposed == false){
					if (null != m_gameui) {
						m_gameui.DisplayDamageEffect (target.GetRenderer ().Dummy_Hit);
						m_gameui.DrawOpponentDamageText (target.GetRenderer ().Dummy_Hit.gameObject, "1");
					}
					target.PlayGetDamagedAction ();
				}
			});
		} else {
			// Damage for a creature target is Attack × enemyAttackBuff, then × symbol stat / 100
			// if the target has a symbol. Zero or negative damage skips the animation and the hit.
			BigInteger damage = BigInteger.DoubleMultiplication(m_parent.Stat.GetCurrentStat (CreatureStatType.Attack), m_currentDungeon.enemyAttackBuff);

			if (target.GetSymbol() != (int)SymbolType.kNone) {
				BigInteger symbolOption = m_parent.Stat.GetCurrentStat(CommonLogic.GetSymbolStat(target.GetSymbol()));
				damage = BigInteger.DoubleMultiplication(damage * symbolOption,0.01);
			}
			
			if (damage <= 0) {
				return;
			}

			DungeonManager.Instance.GetCurrentDungeon().AttachHealthSlider(target);

			float animationLength = m_parent.GetRenderer().GetLenth(CreatureAnimationType.kAttack);
			float attackDelay = getAttackDelayStat();

			float attackAnimationSpeed = attackDelay < animationLength ? animationLength / attackDelay : 1;
			m_parent.GetRenderer().Play(CreatureAnimationType.kAttack, true, attackAnimationSpeed);

			BigInteger dmg = damage > target.Stat.CurrentHp ? target.Stat.CurrentHp : damage;

			target.DecreaseHp(damage, m_motionTiming[0]);

			// A running timer is ended before the new one starts, so only the latest hit effect is
			// pending.
			if (m_updateTimer.IsRun) {
				m_updateTimer.ForceFinish ();
			}
			m_updateTimer.Start (m_motionTiming [0] / attackAnimationSpeed, delegate {
				if(target.m_isDisposed == false && null != m_gameui){
					m_gameui.DisplayDamageEffect (target.GetRenderer ().Dummy_Hit);
					m_gameui.DrawOpponentDamageText (target.GetRenderer ().Dummy_Hit.gameObject, damage.ToAlphabetString());
				}
			});

			// The hit counts for the enemy side, and both callbacks receive the uncapped damage.
			DungeonManager.Instance.GetCurrentDungeon().GetEnemy().AddAttackCount(m_parent);

			if (m_parent.Attacked != null) {
				m_parent.Attacked (damage);
			}

			if (target.GetDamaged != null) {
				target.GetDamaged (damage);
			}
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
