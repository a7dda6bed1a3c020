/*
 * Enemy creature used in monster-attack dungeons. It cannot revive and costs nothing. Its stats
 * come from the monster data table plus fixed range and speed. Dungeon-wide passives raise or
 * lower its Attack or MaxHealth while it is alive, and a max-health change clamps current HP.
 * Dispose releases its renderer to MonsterGroupManager along with all attached UI and effects. A
 * separate buff effect can be attached or removed through the two public effect methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterAttackEnemyCreature : Creature
{
	/// <summary>
	/// Buff effect attached to this creature, created on the first PlayEnemyBuffEffect call and
	/// reused after that.
	/// </summary>
	private EffectFunc m_enemyBuffEffect;

	/// <summary>
	/// Every passive received through ToTarget, including ones that arrive after death. It is
	/// emptied only by EndPassive.
	/// </summary>
	private List<Passive> m_appliedPassives = new List<Passive>();

	public MonsterAttackEnemyCreature(NormalMonsterRenderer renderer, CreatureInfo info)
		: base(renderer, info)
	{
	}

	public override bool CanRevive()
	{
		return false;
	}

	public override DateTime GetReviveTime()
	{
		// Revival is impossible, so the revive time is simply the current UTC time.
		return PelbeLor.Library.TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
	}

	public override CreatureType GetCreatureType()
	{
		return CreatureType.kMonsterAttackEnemy;
	}

	public override ulong GetCreatureInstanceId()
	{
		return m_creatureInfo.instanceId;
	}

	public override CostType GetCostType()
	{
		return CostType.kCrystal;
	}

	public override PelbeLor.Library.BigInteger GetCost()
	{
		return 0;
	}

	public override void ResetReviveTime()
	{
	}

	public override void Dispose()
	{
		// The m_isDisposed guard makes repeated calls harmless. The flag is set only after
		// everything is released, just before the Disposed event fires.
		if (!m_isDisposed)
		{
			if (null != m_enemyBuffEffect)
			{
				m_enemyBuffEffect.OffAndSetParent();
				m_enemyBuffEffect = null;
			}
			m_stateController.Dispose();
			// The renderer goes back to the monster pool instead of being destroyed.
			PelbeLor.Library.TMonoSingleton<MonsterGroupManager>.Instance.FreeMonsterRenderer(m_renderer);
			if (null != healthSlider)
			{
				healthSlider.Remove();
				healthSlider = null;
			}
			if (null != symbolMarkUI)
			{
				symbolMarkUI.Remove();
				symbolMarkUI = null;
			}
			foreach (EffectFuncData value in m_appliedEffects.Values)
			{
				if (null != value.effect)
				{
					value.effect.OffAndSetParent();
				}
			}
			for (int i = 0; i < m_appliedEffect2List.Count; i++)
			{
				if (null != m_appliedEffect2List[i])
				{
					m_appliedEffect2List[i].OffAndSetParent();
				}
			}
			if (null != m_dungeonTimeBuffEffect)
			{
				m_dungeonTimeBuffEffect.OffAndSetParent();
				m_dungeonTimeBuffEffect = null;
			}
			m_isDisposed = true;
			if (Disposed != null)
			{
				Disposed();
			}
		}
	}

	public override bool ToTarget(Passive passive)
	{
		m_appliedPassives.Add(passive);
		switch (passive.targetType)
		{
		case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
			// Stat buffs change only on living creatures. A passive received after death is still
			// recorded but never applied.
			if (!IsDie())
			{
				addPassiveStatBuff(passive, CreatureStatType.Attack, true);
			}
			break;
		case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
			if (!IsDie())
			{
				addPassiveStatBuff(passive, CreatureStatType.MaxHealth, true);
				// A buff that lowers max health would otherwise leave current HP above the new
				// maximum.
				if (Stat.CurrentHp > Stat.MaxHp)
				{
					Stat.CurrentHp = Stat.MaxHp;
				}
			}
			break;
		}
		return true;
	}

	public override bool EndPassive(Passive passive)
	{
		m_appliedPassives.Remove(passive);
		switch (passive.targetType)
		{
		case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
			// Removal is skipped if the creature has died since the buff was applied.
			if (!IsDie())
			{
				removePassiveStatBuff(passive, CreatureStatType.Attack, true);
			}
			break;
		case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
			if (!IsDie())
			{
				removePassiveStatBuff(passive, CreatureStatType.MaxHealth, true);
				if (Stat.CurrentHp > Stat.MaxHp)
				{
					Stat.CurrentHp = Stat.MaxHp;
				}
			}
			break;
		}
		return true;
	}

	public override PlayerType GetPlayerType()
	{
		return PlayerType.kNormalDungeonEnemy;
	}

	protected override void initializeProperty()
	{
		// The dictionary indexer throws KeyNotFoundException if the monster id is not in the
		// table.
		MonsterData monsterData = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.MonsterDataStorage.MonsterDataDict[m_creatureInfo.id];
		m_symbol = monsterData.symbol;
		m_stat = new CreatureStat();
		m_stat.InitializeStats(m_creatureInfo.attack, m_creatureInfo.health, monsterData.attack_delay, true);
		// Range 100 in hundredths is 1.0 world unit once the battle processors scale it by 0.01.
		m_stat.SetInitializeStat(CreatureStatType.AttackRange, 100);
		// Move speed 400 is built from its decimal string and becomes 4.0 units per second after
		// the 0.01 scaling.
		m_stat.SetInitializeStat(CreatureStatType.MoveSpeed, new PelbeLor.Library.BigInteger(400.0.ToString("0"), 10));
		CommonLogic.SetDefaultSymbolStat(m_stat, monsterData.symbol, 0);
	}

	public void PlayEnemyBuffEffect()
	{
		if (!IsDie())
		{
			// Fetched only once, so repeated calls just re-parent the same effect.
			if (null == m_enemyBuffEffect)
			{
				m_enemyBuffEffect = PelbeLor.Library.TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.AttackBuff_effect);
			}
			// The effect is parented to the renderer and centred on it so that it follows the
			// creature.
			m_enemyBuffEffect.transform.SetParent(GetRenderer().GetTransform());
			m_enemyBuffEffect.transform.localPosition = Vector3.zero;
		}
	}

	public void ResetEnemyBuffEffect()
	{
		// The effect is turned off and the reference is cleared, so the next PlayEnemyBuffEffect
		// fetches a new one.
		if (null != m_enemyBuffEffect)
		{
			m_enemyBuffEffect.OffAndSetParent();
			m_enemyBuffEffect = null;
		}
	}
}
