/*
 * Models an ordinary dungeon monster in battle on top of the Creature base. Its attack and health
 * come from the creature info, and its other stats from the monster table row for the creature's
 * id. It never revives: its revive time is the current client UTC time and its revive cost is zero
 * crystals. Passives aimed at the current dungeon's enemies are recorded in bob, and while the
 * monster is alive they raise or lower its attack or max health. Dispose tears down the state
 * controller, returns the renderer to the monster group manager and detaches UI and effects.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

public class NormalMonsterCreature : Creature
{
    public NormalMonsterCreature(NormalMonsterRenderer renderer, CreatureInfo info) : base(renderer, info)
    {
    }

    public override bool CanRevive()
    {
        return false;
    }

    public override DateTime GetReviveTime()
    {
        return TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
    }

    public override CreatureType GetCreatureType()
    {
        return CreatureType.kNormalMonster;
    }

    public override ulong GetCreatureInstanceId()
    {
        return m_creatureInfo.instanceId;
    }

    public override CostType GetCostType()
    {
        return CostType.kCrystal;
    }

    public override BigInteger GetCost()
    {
        return 0;
    }

    public override void ResetReviveTime()
    {
    }

    /// <summary>
    /// A repeat call returns at once because m_isDisposed is checked first. The flag is set just
    /// before the Disposed event fires, so handlers already see this creature as disposed. The
    /// dungeon time buff effect is switched off only after those handlers have run.
    /// </summary>
    public override void Dispose()
    {
        if (m_isDisposed)
            return;

        m_stateController.Dispose();

        // The renderer is handed to the monster group manager's FreeMonsterRenderer rather than
        // destroyed here.
        TMonoSingleton<MonsterGroupManager>.Instance.FreeMonsterRenderer(m_renderer);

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
        foreach (EffectFuncData data in m_appliedEffects.Values)
        {
            if (null != data.effect)
                data.effect.OffAndSetParent();
        }

        for (int index = 0; index < m_appliedEffect2List.Count; index++)
        {
            if (null != m_appliedEffect2List[index])
                m_appliedEffect2List[index].OffAndSetParent();
        }

        m_isDisposed = true;

        if (Disposed != null)
            Disposed();

        if (null != m_dungeonTimeBuffEffect)
        {
            m_dungeonTimeBuffEffect.OffAndSetParent();
            m_dungeonTimeBuffEffect = null;
        }
    }

    public override bool ToTarget(Passive passive)
    {
        // 패시브 추가.
        bob.Add(passive);

        switch (passive.targetType)
        {
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
                {
                    // 죽어있지 않으면
                    if (!IsDie())
                        addPassiveStatBuff(passive, CreatureStatType.Attack, true);
                }
                break;
            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                {
                    // 죽어있지 않으면
                    if (!IsDie())
                    {
                        addPassiveStatBuff(passive, CreatureStatType.MaxHealth, true);
                        // Changing max health can leave current HP above the new maximum, so it is
                        // clamped; for example 900 HP against a maximum cut to 800 becomes 800.
                        if (Stat.CurrentHp > Stat.MaxHp)
                            Stat.CurrentHp = Stat.MaxHp;
                    }
                }
                break;
        }

        return true;
    }

    public override bool EndPassive(Passive passive)
    {
        // 패시브 제거.
        bob.Remove(passive);

        switch (passive.targetType)
        {
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
                {
                    // 죽어있지 않으면
                    if (!IsDie())
                        removePassiveStatBuff(passive, CreatureStatType.Attack, true);
                }
                break;
            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                {
                    // 죽어있지 않으면
                    if (!IsDie())
                    {
                        removePassiveStatBuff(passive, CreatureStatType.MaxHealth, true);
                        // Same clamp as in ToTarget. It matters when removing a health buff lowers
                        // the maximum below current HP.
                        if (Stat.CurrentHp > Stat.MaxHp)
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
        // Table lookup by the creature's id. Attack delay, range, move speed and symbol come from
        // this row, while attack and health come from the instance info.
        var monsterData = TMonoSingleton<LogicDataManager>.Instance.MonsterDataStorage.MonsterDataDict[m_creatureInfo.id];

        m_symbol = monsterData.symbol;
        m_stat = new CreatureStat();
        m_stat.InitializeStats(m_creatureInfo.attack, m_creatureInfo.health, monsterData.attack_delay, true);
        m_stat.SetInitializeStat(CreatureStatType.AttackRange, monsterData.attack_range);
        m_stat.SetInitializeStat(CreatureStatType.MoveSpeed, monsterData.move_speed);

        CommonLogic.SetDefaultSymbolStat(m_stat, monsterData.symbol);
    }
}
