/*
 * A player whose passive hooks always succeed, which tracks no play time and earns no reward cost.
 */
using PelbeLor.Library;
using System;
using System.Collections.Generic;

public class PetPlayer : Player
{
    private List<Passive> m_appliedPassives = new List<Passive>();

    public PetPlayer(PlayerInfo info) : base(info)
    { }

    public override Boolean IsApplied(Passive passive)
    {
        return m_appliedPassives.Contains(passive);
    }

    public override Boolean ToTarget(Passive passive)
    {
        return true;
    }

    public override Boolean EndPassive(Passive passive)
    {
        return true;
    }

    public override void updatePlayTime(Double dt)
    {
    }

    /// <summary>
    /// Replaces the base counter without calling it, so m_attackCount stays unchanged; each attack
    /// adds 1 to every user passive with the kGetDamageRate condition.
    /// </summary>
    public override void AddAttackCount(Creature creature)
    {
        List<Passive> passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveConditionType.kGetDamageRate);

        for (Int32 i = 0; i < passives.Count; i++)
        {
            passives[i].AddConditionCount(1.0);
        }
    }

    /// <summary>
    /// Pets yield no reward: zero with CostType.kInvalid.
    /// </summary>
    public override double GetRewardCost(MonsterPosGroupData posGroupData, out CostType costType)
    {
        costType = CostType.kInvalid;
        return 0.0f;
    }
}
