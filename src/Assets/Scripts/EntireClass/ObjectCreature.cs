using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

/// <summary>
/// 몬스터 전투 오브젝트 Creature 클래스.
/// </summary>
public class ObjectCreature : Creature
{
    /// <summary>
    /// 적용 중인 패시브 리스트.
    /// </summary>
    private List<Passive> m_appliedPassives = new List<Passive>();

    /// <summary>
    /// 몬스터 전투 오브젝트 Creature 클래스.
    /// </summary>
    public ObjectCreature(ObjectRenderer renderer, CreatureInfo info) : base(renderer, info)
    {
        // Fixed world position, set after the base constructor has run.
        renderer.SetPosition(new Vector3(-9.0f, -1.5f, 0.0f));
    }

    /// <summary>
    /// 즉시 부활 가능한가?
    /// </summary>
    /// <returns>부활 가능/불가</returns>
    public override bool CanRevive()
    {
        return false;
    }

    /// <summary>
    /// 부활 시간을 반환.
    /// </summary>
    public override DateTime GetReviveTime()
    {
        return TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
    }

    /// <summary>
    /// Creature 종류.
    /// </summary>
    public override CreatureType GetCreatureType()
    {
        return CreatureType.kObject;
    }

    /// <summary>
    /// Creature 인스턴스 아이디 반환.
    /// </summary>
    public override ulong GetCreatureInstanceId()
    {
        return m_creatureInfo.instanceId;
    }

    /// <summary>
    /// 부활 화폐 Type을 반환.
    /// </summary>
    public override CostType GetCostType()
    {
        return CostType.kCrystal;
    }

    /// <summary>
    /// 부활 화폐 Value를 반환.
    /// </summary>
    public override BigInteger GetCost()
    {
        return 0;
    }

    /// <summary>
    /// 부활 대기까지 남은 시간을 초기화.
    /// </summary>
    public override void ResetReviveTime()
    {
    }

    /// <summary>
    /// 파괴자.
    /// </summary>
    public override void Dispose()
    {
        // The health slider is removed only after Disposed is raised, so handlers still see it.
        if (m_isDisposed)
            return;

        m_stateController.Dispose();

        m_isDisposed = true;

        if (Disposed != null)
            Disposed();

        if (null != healthSlider)
        {
            healthSlider.Remove();
            healthSlider = null;
        }
    }

    /// <summary>
    /// 패시브 대상.
    /// </summary>
    public override bool ToTarget(Passive passive)
    {
        // Passives are only recorded here. No stat of this object changes.
        m_appliedPassives.Add(passive);
        return true;
    }

    /// <summary>
    /// 패시브 대상에서 제거.
    /// </summary>
    public override bool EndPassive(Passive passive)
    {
        // List.Remove drops only the first matching entry. A passive that was never added is
        // ignored.
        m_appliedPassives.Remove(passive);
        return true;
    }

    /// <summary>
    /// 플레이어 종류
    /// </summary>
    public override PlayerType GetPlayerType()
    {
        // Reported as a user-side player even though it is a battle object.
        return PlayerType.kUser;
    }

    /// <summary>
    /// 프로퍼티 초기화.
    /// </summary>
    protected override void initializeProperty()
    {
        // Zero attack and zero attack delay. Max health is the global monsterbattle_object_hp
        // value, cast to int before conversion.
        m_stat = new CreatureStat();
        m_stat.InitializeStats(new BigInteger(0),
                               new BigInteger((int)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.
                                   monsterbattle_object_hp), new BigInteger(0), true);
    }

    public override void PlayGetDamagedAction()
    {
        // A dead object plays no hit animation, so the die animation is not replaced.
        if (IsDie())
            return;

        m_renderer.Play(CreatureAnimationType.kGetDamaged, true);
    }
}
