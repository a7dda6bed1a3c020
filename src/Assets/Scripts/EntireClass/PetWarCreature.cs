/*
 * Pet creature for pet-war battles. An enemy pet is built from the creature info's id, grade,
 * level and passives instead of being looked up in the user's pets, and stats are always
 * initialized from total values. SetPetPassiveTargets points each passive at a given player and
 * reruns the cumulative condition checks.
 */
using System.Collections.Generic;
using DSClientData;
using PelbeLor.Library;

/// <summary>
/// 펫 전쟁 데이터를 위한 펫 전투 오브젝트 Creature 클래스.
/// </summary>
public class PetWarCreature : PetCreature
{
    /// <summary>
    /// 펫 전투 오브젝트 Creature 클래스.
    /// </summary>
    public PetWarCreature(PetRenderer renderer, CreatureInfo info) : base(renderer, info)
    {
    }

    /// <summary>
    /// 펫 엔티티 가져오기.
    /// </summary>
    protected override Pet getPet()
    {
        if (m_creatureInfo.isPetWarEnemy)
        {
            var listPassives = new List<PassiveSkillInfo>();
            // passiveIds and passiveLevels are read by the same index, and an id of 0 is skipped.
            // Ids {3, 0, 7} with levels {2, 0, 5} give two passives: 3 at level 2 and 7 at level
            // 5.
            for (int index = 0; index < m_creatureInfo.passiveIds.Count; index++)
            {
                if (m_creatureInfo.passiveIds[index] != 0)
                {
                    var info = new PassiveSkillInfo();
                    info.id = m_creatureInfo.passiveIds[index];
                    info.level = m_creatureInfo.passiveLevels[index];

                    listPassives.Add(info);
                }
            }

            var pet = new Pet(m_creatureInfo.id, m_creatureInfo.grade, m_creatureInfo.level, listPassives);
            return pet;
        }

        // Pets that are not pet-war enemies fall back to the lookup in the user's pet list.
        return base.getPet();
    }

    /// <summary>
    /// 파괴자.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
    }

    public override PlayerType GetPlayerType()
    {
        return PlayerType.kUser;
    }

    /// <summary>
    /// 프로퍼티 초기화.
    /// </summary>
    protected override void initializeProperty()
    {
        m_stat = new CreatureStat();

        m_symbol = Pet.data.symbol;
        m_stat.InitializeStats(new BigInteger(Pet.TotalAttack.ToString("0")),
                               new BigInteger(Pet.TotalHP.ToString("0")),
                               Pet.data.gradeData[Pet.grade].attack_delay,
                               true);
        m_stat.SetInitializeStat(CreatureStatType.AttackRange, Pet.data.gradeData[Pet.grade].attack_range);
        m_stat.SetInitializeStat(CreatureStatType.MoveSpeed, Pet.data.gradeData[Pet.grade].move_speed);

        CommonLogic.SetDefaultSymbolStat(m_stat, Pet.data.symbol);
    }

    public void SetPetPassiveTargets(Player player)
    {
        for (int index = 0; index < Pet.passives.Count; index++)
        {
            Pet.passives[index].SetPetWarModeTargets(player);

            // Each passive is retargeted first, then checked against the user's cumulative passive
            // conditions.
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.CheckCumulativeConditions(Pet.passives[index]);
        }
    }
}
