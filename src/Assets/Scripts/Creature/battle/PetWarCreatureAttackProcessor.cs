/*
 * Runs a pet-war creature's attack state. Begin builds a list of the live opponents and starts the
 * attack cooldown. Each Update refreshes their distances and, once the cooldown has run, hits the
 * nearest one in range, or every one within double range for piercing pets. attack() applies the
 * whole damage at once, then shows it split across the pet's motion timings using timers. The
 * cooldown depends on the current AttackSpeed stat and is re-read on every check, so speed buffs
 * take effect mid-fight.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetWarCreatureAttackProcessor : PelbeLor.Library.IStateProcessor
{
	private Creature m_parent;

	/// <summary>
	/// The opponent group's creature list, fetched again on each setTargetList call.
	/// </summary>
	private List<Creature> m_enemies;

	/// <summary>
	/// Snapshot of the opponents that were alive when Begin ran. It is never rebuilt during the
	/// state, so opponents that appear later are not included.
	/// </summary>
	private List<TargetData> m_targetList;

	/// <summary>
	/// Seconds since the last hit. It starts at the full delay in Begin, so the first hit can land
	/// on the first Update.
	/// </summary>
	private float m_currentAttackDelay;

	private bool m_targetIsReady;

	/// <summary>
	/// Per-hit offsets into the attack animation. The count also sets how many pieces the shown
	/// damage is split into.
	/// </summary>
	private List<float> m_motionTiming;

	private bool m_piercing;

	private AudioClipType m_normalAttackClip;

	private float m_attackDelay;

	private float m_attackRange;

	private UIGame m_gameui;

	private PelbeLor.Library.BigInteger m_beforeAttackSpeedStat;

	private float m_beforeAttackSpeed;

	private DungeonPet m_petDungeon;

	public PetWarCreatureAttackProcessor(Creature parent)
	{
		m_parent = parent;
		m_petDungeon = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon() as DungeonPet;
		PetWarCreature petWarCreature = parent as PetWarCreature;
		m_motionTiming = petWarCreature.Pet.data.monster_motion;
		m_piercing = petWarCreature.Pet.data.piercing == 1;
		// Maps the pet symbol onto AudioClipType by offset: symbol 1 gives enum value 15, symbol 2
		// gives 16.
		m_normalAttackClip = (AudioClipType)(petWarCreature.Pet.data.symbol - 1 + 15);
		// Stats are stored in hundredths: AttackDelay 150 becomes 1.5 and AttackRange 100 becomes
		// 1.0 world units.
		m_attackDelay = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackDelay).ToString()) * 0.01f;
		m_attackRange = float.Parse(m_parent.Stat.GetCurrentStat(CreatureStatType.AttackRange).ToString()) * 0.01f;
		m_gameui = PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
		// Seeds the AttackSpeed cache that getAttackDelayStat compares against.
		m_beforeAttackSpeedStat = m_parent.Stat.GetCurrentStat(CreatureStatType.AttackSpeed);
		m_beforeAttackSpeed = float.Parse(m_beforeAttackSpeedStat.ToString()) * 0.01f;
	}

	public void Begin()
	{
		setTargetList();
		m_parent.GetRenderer().Play(CreatureAnimationType.kIdle, false, 1f);
		// Starting at the full delay lets the creature strike at once instead of waiting one
		// cycle.
		m_currentAttackDelay = getAttackDelayStat();
	}

	private void setTargetList()
	{
		if (m_targetList == null)
		{
			m_targetList = new List<TargetData>();
		}
		m_targetList.Clear();
		if (m_parent.IsEnemy())
		{
			m_enemies = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetUser().GetCreatureGroup().GetCreatures();
		}
		else
		{
			m_enemies = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetEnemy().GetCreatureGroup().GetCreatures();
		}
		// Dead opponents are left out. The isDie flag can only become true later, in
		// updateTargetData.
		for (int i = 0; i < m_enemies.Count; i++)
		{
			if (!m_enemies[i].IsDie())
			{
				TargetData item = new TargetData
				{
					target = m_enemies[i],
					distance = Vector2.Distance(m_parent.GetRenderer().GetTransform().position, m_enemies[i].GetRenderer().GetTransform().position),
					isDie = m_enemies[i].IsDie()
				};
				m_targetList.Add(item);
			}
		}
	}

	/// <summary>
	/// Delay in seconds divided by speed. AttackDelay 1.5 with AttackSpeed 1.0 gives 1.5 s, and
	/// AttackSpeed 2.0 gives 0.75 s. The stat is parsed again only when its BigInteger value
	/// changes.
	/// </summary>
	private float getAttackDelayStat()
	{
		PelbeLor.Library.BigInteger currentStat = m_parent.Stat.GetCurrentStat(CreatureStatType.AttackSpeed);
		if (m_beforeAttackSpeedStat != currentStat)
		{
			m_beforeAttackSpeedStat = currentStat;
			m_beforeAttackSpeed = float.Parse(currentStat.ToString()) * 0.01f;
			return m_attackDelay / m_beforeAttackSpeed;
		}
		return m_attackDelay / m_beforeAttackSpeed;
	}

	public void Update(float dt)
	{
		m_currentAttackDelay += dt;
		if (m_targetList.Count == 0)
		{
			// With no opponents alive at Begin, the creature waits out one delay and then goes
			// back to running.
			if ((double)m_currentAttackDelay >= (double)getAttackDelayStat())
			{
				m_parent.ChangeState(CreatureState.kRun);
			}
		}
		else
		{
			// Distances must be fresh and sorted before the nearest-target and range checks below.
			updateTargetData();
			if (!(m_currentAttackDelay >= getAttackDelayStat()))
			{
				return;
			}
			bool flag = false;
			float num = float.MaxValue;
			// Finds the nearest live distance. If every target is dead it stays float.MaxValue, so
			// the range check fails and nothing is hit.
			for (int i = 0; i < m_targetList.Count; i++)
			{
				TargetData targetData = m_targetList[i];
				if (!targetData.isDie)
				{
					num = Mathf.Min(num, m_targetList[i].distance);
				}
			}
			for (int j = 0; j < m_targetList.Count; j++)
			{
				TargetData targetData = m_targetList[j];
				// No one is hit unless the nearest live target is within range. A piercing pet's
				// double range only widens the set of targets once that first condition holds.
				if (targetData.isDie || !(num <= m_attackRange))
				{
					continue;
				}
				if (m_piercing)
				{
					TargetData targetData2 = m_targetList[j];
					if (targetData2.distance <= m_attackRange * 2f)
					{
						attack(m_targetList[j].target);
						flag = true;
					}
					continue;
				}
				TargetData targetData3 = m_targetList[j];
				// The list is sorted by distance, so the first live target within range is the
				// nearest one, and the break limits a non-piercing pet to a single hit.
				if (targetData3.distance <= m_attackRange)
				{
					attack(m_targetList[j].target);
					flag = true;
					break;
				}
			}
			// A successful hit restarts the cooldown. Otherwise nothing was in reach after the
			// delay, so the creature leaves for kIdleRun.
			if (flag)
			{
				m_currentAttackDelay = 0f;
			}
			else if (m_currentAttackDelay >= getAttackDelayStat())
			{
				m_parent.ChangeState(CreatureState.kIdleRun);
			}
		}
	}

	private void updateTargetData()
	{
		for (int i = 0; i < m_targetList.Count; i++)
		{
			TargetData value = m_targetList[i];
			if (m_targetList[i].target.IsDie())
			{
				value.isDie = true;
				m_targetList[i] = value;
			}
			else
			{
				value.distance = Vector2.Distance(m_parent.GetRenderer().GetTransform().position, m_targetList[i].target.GetRenderer().GetTransform().position);
				m_targetList[i] = value;
			}
		}
		// Dead entries keep their last distance, so they stay in the sorted list, and the loops
		// skip them through isDie.
		m_targetList.Sort((TargetData x1, TargetData x2) => x1.distance.CompareTo(x2.distance));
	}

	protected virtual float getAttackAnimationSpeed(float attackDelay, float animationTime)
	{
		// Playback rate that makes the attack clip last exactly one delay: a 1.0 s clip with a 0.5
		// s delay plays at speed 2.
		return animationTime / attackDelay;
	}

	private void attack(Creature target)
	{
		if (target == null || target.IsDie())
		{
			if (m_currentAttackDelay >= getAttackDelayStat())
			{
				m_parent.ChangeState(CreatureState.kIdleRun);
			}
			return;
		}
		// The dungeon-wide pet multiplier is applied only when it differs from 1.0.
		double attackValue = m_petDungeon.GetPetAttackValue();
		PelbeLor.Library.BigInteger currentStat = m_parent.Stat.GetCurrentStat(CreatureStatType.Attack);
		if (target.GetSymbol() != 0)
		{
			// The symbol stat is a percentage: Attack 1000 against a target whose symbol stat is
			// 150 becomes 1500.
			currentStat = PelbeLor.Library.BigInteger.DoubleMultiplication(currentStat * m_parent.Stat.GetCurrentStat(CommonLogic.GetSymbolStat(target.GetSymbol())), 0.01);
		}
		if (attackValue != 1.0)
		{
			currentStat = PelbeLor.Library.BigInteger.DoubleMultiplication(currentStat, attackValue);
		}
		// Zero or negative damage cancels the whole attack, including the animation, sound and
		// events.
		if (currentStat <= 0)
		{
			return;
		}
		PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().AttachHealthSlider(target);
		float lenth = m_parent.GetRenderer().GetLenth(CreatureAnimationType.kAttack);
		float attackDelayStat = getAttackDelayStat();
		float attackAnimationSpeed = getAttackAnimationSpeed(attackDelayStat, lenth);
		m_parent.GetRenderer().Play(CreatureAnimationType.kAttack, true, attackAnimationSpeed);
		// Per-hit value that is shown on screen. For example, 1000 damage with 4 motion timings
		// shows 250 on each hit, and with one timing or none it shows the full amount.
		PelbeLor.Library.BigInteger bigInteger = (m_motionTiming.Count <= 1) ? currentStat : (currentStat / m_motionTiming.Count);
		// The value passed to the Attacked and GetDamaged events is one hit's share, capped at the
		// target's HP before the damage lands.
		PelbeLor.Library.BigInteger overKillDamage = (bigInteger <= target.Stat.CurrentHp) ? bigInteger : target.Stat.CurrentHp;
		// The target loses the full damage now, and the timers below only show it.
		target.DecreaseHp(currentStat);
		int i;
		for (i = 0; i < m_motionTiming.Count; i++)
		{
			PelbeLor.Library.UpdateTimer updateTimer = new PelbeLor.Library.UpdateTimer();
			// Each timing is divided by the playback speed: an offset of 0.4 at speed 2 fires
			// after 0.2 s. The callback checks whether the target was disposed in the meantime.
			updateTimer.Start((double)(m_motionTiming[i] / attackAnimationSpeed), delegate
			{
				if (!target.m_isDisposed && null != m_gameui)
				{
					m_gameui.DisplayDamageEffect(target.GetRenderer().Dummy_Hit);
					if (m_parent.IsEnemy())
					{
						m_gameui.DrawOpponentDamageText(target.GetRenderer().Dummy_Hit.gameObject, bigInteger.ToAlphabetString());
					}
					else
					{
						m_gameui.DrawDamageText(target.GetRenderer().Dummy_Hit.gameObject, bigInteger.ToAlphabetString());
					}
				}
			});
		}
		PelbeLor.Library.TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(m_normalAttackClip));
		PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetUser().AddAttackCount(m_parent);
		if (m_parent.Attacked != null)
		{
			m_parent.Attacked(overKillDamage);
		}
		if (target.GetDamaged != null)
		{
			target.GetDamaged(overKillDamage);
		}
	}

	public void End()
	{
	}

	public bool IsInterruptable()
	{
		return true;
	}

	public void Pause(float time)
	{
	}
}
