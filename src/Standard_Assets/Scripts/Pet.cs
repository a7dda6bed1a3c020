/*
 * Holds one owned pet's growth state and derives its attack and HP from table data. It reports
 * itself as an enabled passive owner only while the pet is enabled and its revive cooldown has
 * passed. A pet is built from a saved growth record or from raw values, and its table rows are
 * looked up by data id and by symbol and grade. Stats are recomputed after every level,
 * stat-level, grade or reincarnation change. Death, revive-time resets and growth are written back
 * through SavePetData, and static comparers give the orderings used for pet lists.
 */
using PelbeLor.Library;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pet : IPassiveOwner
{
    public PetType petType;
    /// <summary>
    /// Tells apart individual pets that share a data id; it is the owner id for passives and the
    /// last tie-break in every sort.
    /// </summary>
    public ulong instanceId;
    public Int32 id;
    public PetData data;
    public PetStatusData statusData;
    public Int32 grade;
    public Int32 awaken;
    public Int32 level;
    public Int32 statLevel;
    /// <summary>
    /// Stack size; egg-type pets with the same data id share one object and raise this instead of
    /// being added again.
    /// </summary>
    public Int32 count;
    public List<Passive> passives;
    /// <summary>
    /// Moment after which the pet can act again; DateTime.MinValue or any past time means it is
    /// already revivable.
    /// </summary>
    public DateTime reviveTime;
    /// <summary>
    /// Flat and rate adjustments handed to the player's cooldown calculation in Die; nothing in
    /// this class sets them.
    /// </summary>
    public double adjustReviveCooltimeValue;
    public double adjustReviveCooltimeRateValue;

    public Action<Passive> StartPassiveEvent;

    public Action<Int32> LevelUpEvent;
    public Action<Int32> StatLevelUpEvent;
    public Action<Int32> GradeUpEvent;
    public Action<Pet> DieEvent;

    /// <summary>
    /// Base stats come from level and grade, the _status pair from stat level, and the totals add
    /// both.
    /// </summary>
    private Double m_attack;
    private Double m_hp;
    private Double m_attack_status;
    private Double m_hp_status;

    /// <summary>
    /// Changed only through EnablePet and DisablePet, and starts false in both constructors.
    /// </summary>
    private Boolean isEnabled;

    /// <summary>
    /// Restores a pet from a saved growth record. Egg-type pets skip the status lookup and stat
    /// calculation, so their stat fields stay at zero and statusData stays null.
    /// </summary>
    public Pet(DSClientData.PetGrowthInfo info)
    {
        instanceId = info.instanceId;
        id = info.dataId;
        grade = info.grade;
        level = info.petLevel;
        count = info.count;
        reviveTime = info.reviveTime;
        awaken = info.awaken;
        statLevel = info.statLevel;
        isEnabled = false;

        data = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[id];
        petType = (PetType)data.pet_type;
        addPetPassive(info.passiveInfos);

        if (petType != PetType.kEgg)
        {
            updateStatusData();
            UpdateStat();
        }
    }

    /// <summary>
    /// Builds a pet from raw values with a count of one and no cooldown; the data id doubles as the
    /// instance id, so two pets built this way with the same id share one instance id.
    /// </summary>
    public Pet(Int32 dataId, Int32 grade, Int32 level, List<DSClientData.PassiveSkillInfo> passiveInfos)
    {
        instanceId = (UInt64)dataId;
        id = dataId;
        this.grade = grade;
        this.level = level;
        count = 1;
        reviveTime = DateTime.MinValue;
        isEnabled = false;

        data = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[id];
        petType = (PetType)data.pet_type;

        if (petType != PetType.kEgg)
        {
            updateStatusData();
            UpdateStat();
        }

        addPetPassive(passiveInfos);
    }

    public CreatureType GetCreatureType()
    {
        return CreatureType.kPet;
    }

    public Int32 GetCreatureId()
    {
        return id;
    }

    /// <summary>
    /// Strictly later than reviveTime, so a pet whose revive time equals the current time is still
    /// waiting.
    /// </summary>
    public Boolean CanRevive()
    {
        return TMonoSingleton<ClientTimeManager>.Instance.UtcTime > reviveTime;
    }

    public DateTime GetReviveTime()
    {
        return reviveTime;
    }

    public void StartPassive(Passive passive)
    {
        if (StartPassiveEvent != null)
        {
            StartPassiveEvent(passive);
        }
    }

    public PassiveOwnerType GetOwnerType()
    {
        return PassiveOwnerType.kPet;
    }

    public UInt64 GetOwnerId()
    {
        return instanceId;
    }

    public Boolean EnableOwner()
    {
        return isEnabled && CanRevive();
    }

    #region 스탯 연산
    public Double TotalAttack
    {
        get { return m_attack + m_attack_status; }
    }

    public Double TotalHP
    {
        get { return m_hp + m_hp_status; }
    }

    public Double OriginalAttack
    {
        get { return m_attack; }
    }

    public Double OriginalHP
    {
        get { return m_hp; }
    }
    #endregion

    #region 펫 스탯 스텟

    /// <summary>
    /// Status rows are keyed by symbol and then by grade, so this must run again whenever grade
    /// changes, and before UpdateStat reads statusData.
    /// </summary>
    private void updateStatusData()
    {
        statusData = TMonoSingleton<LogicDataManager>.Instance.PetStatusDataStorage.PetStatusDataDict[data.symbol][grade];
    }
    #endregion

    #region 패시브 관련

    /// <summary>
    /// Walks grades 1 through max_grade inclusive and creates one passive for each grade whose
    /// passive id is nonzero. A saved level is reused when the saved list has that id; otherwise
    /// the passive starts at level 0, so passives of grades not yet reached are still present.
    /// </summary>
    private void addPetPassive(List<DSClientData.PassiveSkillInfo> passiveInfos)
    {
        passives = new List<Passive>();

        for (Int32 i = 1; i <= data.max_grade; i++)
        {
            Int32 passiveId = data.gradeData[i].passive;

            if (passiveId != 0)
            {
                DSClientData.PassiveSkillInfo info = passiveInfos.Find(x => x.id == passiveId);

                if (info != null)
                {
                    passives.Add(new Passive(info.id, info.level, this));
                }
                else
                {
                    passives.Add(new Passive(passiveId, 0, this));
                }
            }

        }
    }

    public void AddCount(Int32 count)
    {
        this.count += count;
    }

    public void EnablePet()
    {
        isEnabled = true;
    }

    public void DisablePet()
    {
        isEnabled = false;
    }

    #endregion

    /// <summary>
    /// Starts the revive cooldown: the grade's table cooldown in seconds is adjusted by the player
    /// for this pet's symbol, added to the current UTC time, saved, and only then announced through
    /// DieEvent.
    /// </summary>
    public void Die()
    {
        Int32 reviveCooltime = data.gradeData[grade].revive_cooltime;
        reviveCooltime = TMonoSingleton<UserManager>.Instance.userPlayer.CalculatePetReviveCooltime((SymbolType)data.symbol, reviveCooltime, adjustReviveCooltimeValue, adjustReviveCooltimeRateValue);
        reviveTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(reviveCooltime);

        SavePetData();

        if (DieEvent != null)
        {
            DieEvent(this);
        }
    }

    /// <summary>
    /// Ends a running cooldown at once; a pet that can already revive is left untouched and not
    /// saved again.
    /// </summary>
    public void ResetReviveTime()
    {
        if (CanRevive() == false)
        {
            reviveTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            SavePetData();
        }
    }

    /// <summary>
    /// Clears the cooldown and the stat level while keeping level and grade; unlike Die and
    /// ResetReviveTime it does not save.
    /// </summary>
    public void ReincarnationPet()
    {
        reviveTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        statLevel = 0;

        if (petType != PetType.kEgg)
        {
            updateStatusData();
            UpdateStat();
        }
    }

    /// <summary>
    /// Base stats grow by a percentage per level: attack 100 with attack_add 110 at level 3 gives
    /// 100 × 1.1² = 121, and level 1 always gives the table value. Status stats come from
    /// CommonLogic.CalculateCost with the stat level and the status row's curve, so statusData must
    /// already be set.
    /// </summary>
    public void UpdateStat()
    {
        m_attack = data.gradeData[grade].attack * Math.Pow(data.gradeData[grade].attack_add * 0.01, level - 1);
        m_hp = data.gradeData[grade].hp * Math.Pow(data.gradeData[grade].hp_add * 0.01, level - 1);

        m_attack_status = CommonLogic.CalculateCost(statLevel, statusData.attack, statusData.attack_add, statusData.attack_add_decrease, (Int32)statusData.attack_add_decrease_range);
        m_hp_status = CommonLogic.CalculateCost(statLevel, statusData.hp, statusData.hp_add, statusData.hp_add_decrease, (Int32)statusData.hp_add_decrease_range);
    }

    /// <summary>
    /// The stat-level cap scales with grade: with a global rate of 20, grade 3 allows 60.
    /// </summary>
    public Int32 GetStatMaxLevel()
    {
        return grade * (Int32)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pet_grade_status_rate;
    }

    /// <summary>
    /// Stats are recomputed before the event fires, so listeners already see the updated totals.
    /// </summary>
    public void LevelUp(Int32 addLevel = 1)
    {
        level += addLevel;
        UpdateStat();

        if (LevelUpEvent != null)
        {
            LevelUpEvent(level);
        }
    }

    /// <summary>
    /// Same order as LevelUp: stats first, then StatLevelUpEvent with the new stat level.
    /// </summary>
    public void StatLevelUp(Int32 addLevel = 1)
    {
        statLevel += addLevel;
        UpdateStat();

        if (StatLevelUpEvent != null)
        {
            StatLevelUpEvent(statLevel);
        }
    }

    /// <summary>
    /// Promotes one grade and restarts at level 1 and stat level 0. The collection entry is
    /// recorded and the status row for the new grade is loaded before UpdateStat reads it.
    /// Listeners are told next, and an analytics event is logged last.
    /// </summary>
    public void GradeUp()
    {
        grade++;
        statLevel = 0;
        level = 1;
        TMonoSingleton<UserManager>.Instance.userPet.AddCollectionData(this);
        updateStatusData();
        UpdateStat();

        if (GradeUpEvent != null)
        {
            GradeUpEvent(grade);
        }

        DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetPetGradeUpCategory(this), DSGoogleAnalyticsV4Support.GetPetGradeAction(this), id.ToString(), 1);
    }

    /// <summary>
    /// Cost grows like the base stats: levelup_cost 50 with levelup_cost_add 120 at level 3 gives
    /// 50 × 1.2² = 72, before the player's symbol-based adjustment.
    /// </summary>
    public Double GetLevelUpCost()
    {
        Double levelUpCost = data.gradeData[grade].levelup_cost * Math.Pow(data.gradeData[grade].levelup_cost_add * 0.01, level - 1);
        return TMonoSingleton<UserManager>.Instance.userPlayer.CalculateLevelUpPetCost((SymbolType)data.symbol, levelUpCost);
    }

    public Boolean IsMaxLevel()
    {
        return level >= data.gradeData[grade].max_level;
    }

    public Boolean IsMaxGrade()
    {
        return grade >= data.max_grade;
    }

    /// <summary>
    /// Revive cost falls in quarters as the cooldown runs down, measured as remaining seconds over
    /// the grade's table cooldown. Cooldowns of 10 seconds or less always charge the full cost.
    /// </summary>
    public BigInteger GetReviveCost()
    {
        BigInteger reviveCost = data.gradeData[grade].revive_cost;
        Int32 maxReviveTime = data.gradeData[grade].revive_cooltime;

        if (maxReviveTime <= 10)
        {
            return reviveCost;
        }

        // Example: a table cooldown of 100 s with 60 s left gives 0.6, which lands in the 75%
        // tier; a pet already past its revive time has a negative ratio and pays 25%.
        double remainTime = (reviveTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime).TotalSeconds;
        Double reviveRateTime = remainTime / maxReviveTime;

        if (reviveRateTime > 0.75f)
        {
            return reviveCost;
        }
        else if (reviveRateTime > 0.5f)
        {
            return BigInteger.DoubleMultiplication(reviveCost, 0.75f);
        }
        else if (reviveRateTime > 0.25f)
        {
            return BigInteger.DoubleMultiplication(reviveCost, 0.5f);
        }

        return BigInteger.DoubleMultiplication(reviveCost, 0.25f);
    }

    #region 데이터 세이브 & 삭제

    /// <summary>
    /// Writes a full snapshot of the growth fields plus each passive's id and level; the first
    /// constructor reads this record back.
    /// </summary>
    public void SavePetData()
    {
        DSClientData.PetGrowthInfo info = new DSClientData.PetGrowthInfo();
        info.instanceId = instanceId;
        info.dataId = id;
        info.awaken = awaken;
        info.grade = grade;
        info.petLevel = level;
        info.statLevel = statLevel;
        info.count = count;
        info.reviveTime = reviveTime;

        for (Int32 i = 0; i < passives.Count; i++)
        {
            DSClientData.PassiveSkillInfo passiveInfo = new DSClientData.PassiveSkillInfo();
            passiveInfo.id = passives[i].id;
            passiveInfo.level = passives[i].level;

            info.passiveInfos.Add(passiveInfo);
        }

        ClientSaveData.SavePetGrowthInfo(info);
    }

    /// <summary>
    /// Builds the same snapshot as SavePetData and hands it to the removal call instead.
    /// </summary>
    public void RemovePetData()
    {
        DSClientData.PetGrowthInfo info = new DSClientData.PetGrowthInfo();
        info.instanceId = instanceId;
        info.dataId = id;
        info.awaken = awaken;
        info.grade = grade;
        info.petLevel = level;
        info.statLevel = statLevel;
        info.count = count;
        info.reviveTime = reviveTime;

        for (Int32 i = 0; i < passives.Count; i++)
        {
            DSClientData.PassiveSkillInfo passiveInfo = new DSClientData.PassiveSkillInfo();
            passiveInfo.id = passives[i].id;
            passiveInfo.level = passives[i].level;

            info.passiveInfos.Add(passiveInfo);
        }

        ClientSaveData.RemovePetGrowthInfo(info);
    }
    #endregion


    #region 정렬

    /// <summary>
    /// Ascending comparers order by the main key, then grade ascending, then data id descending,
    /// then instance id descending, so pets that tie on every stat still get a fixed order.
    /// </summary>
    public static Int32 SortByLevel(Pet pet1, Pet pet2)
    {
        if (pet1.level == pet2.level)
        {
            if (pet1.grade == pet2.grade)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.grade.CompareTo(pet2.grade);
        }
        return pet1.level.CompareTo(pet2.level);
    }

    /// <summary>
    /// Desc variants name their parameters in reverse, which flips every comparison in the chain,
    /// tie-breaks included: here level and grade descend while data id and instance id ascend.
    /// </summary>
    public static Int32 SortByLevelDesc(Pet pet2, Pet pet1)
    {
        if (pet1.level == pet2.level)
        {
            if (pet1.grade == pet2.grade)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.grade.CompareTo(pet2.grade);
        }
        return pet1.level.CompareTo(pet2.level);
    }

    /// <summary>
    /// Same chain as SortByLevel with TotalAttack as the main key; only exact double equality sends
    /// the comparison on to grade.
    /// </summary>
    public static Int32 SortByAttackPower(Pet pet1, Pet pet2)
    {
        if (pet1.TotalAttack == pet2.TotalAttack)
        {
            if (pet1.grade == pet2.grade)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.grade.CompareTo(pet2.grade);
        }
        return pet1.TotalAttack.CompareTo(pet2.TotalAttack);
    }

    public static Int32 SortByAttackPowerDesc(Pet pet2, Pet pet1)
    {
        if (pet1.TotalAttack == pet2.TotalAttack)
        {
            if (pet1.grade == pet2.grade)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.grade.CompareTo(pet2.grade);
        }
        return pet1.TotalAttack.CompareTo(pet2.TotalAttack);
    }

    public static Int32 SortByHealth(Pet pet1, Pet pet2)
    {
        if (pet1.TotalHP == pet2.TotalHP)
        {
            if (pet1.grade == pet2.grade)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.grade.CompareTo(pet2.grade);
        }
        return pet1.TotalHP.CompareTo(pet2.TotalHP);
    }

    public static Int32 SortByHealthDesc(Pet pet2, Pet pet1)
    {
        if (pet1.TotalHP == pet2.TotalHP)
        {
            if (pet1.grade == pet2.grade)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.grade.CompareTo(pet2.grade);
        }
        return pet1.TotalHP.CompareTo(pet2.TotalHP);
    }

    /// <summary>
    /// Symbol is the exception: this comparer sorts symbol descending, then level ascending, then
    /// data id and instance id descending, and its Desc variant reverses each of those.
    /// </summary>
    public static Int32 SortBySymbol(Pet pet1, Pet pet2)
    {
        if (pet1.data.symbol == pet2.data.symbol)
        {
            if (pet1.level == pet2.level)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.level.CompareTo(pet2.level);
        }
        return pet2.data.symbol.CompareTo(pet1.data.symbol);
    }

    public static Int32 SortBySymbolDesc(Pet pet2, Pet pet1)
    {
        if (pet1.data.symbol == pet2.data.symbol)
        {
            if (pet1.level == pet2.level)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.level.CompareTo(pet2.level);
        }
        return pet2.data.symbol.CompareTo(pet1.data.symbol);
    }

    /// <summary>
    /// Pet type descending, then grade ascending, then data id and instance id descending.
    /// </summary>
    public static Int32 SortByType(Pet pet1, Pet pet2)
    {
        if (pet1.petType == pet2.petType)
        {
            if (pet1.grade == pet2.grade)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.grade.CompareTo(pet2.grade);
        }
        return pet2.petType.CompareTo(pet1.petType);
    }

    public static Int32 SortByTypeDesc(Pet pet2, Pet pet1)
    {
        if (pet1.petType == pet2.petType)
        {
            if (pet1.grade == pet2.grade)
            {
                if (pet1.id == pet2.id)
                {
                    return pet2.instanceId.CompareTo(pet1.instanceId);
                }
                return pet2.id.CompareTo(pet1.id);
            }
            return pet1.grade.CompareTo(pet2.grade);
        }
        return pet2.petType.CompareTo(pet1.petType);
    }
    #endregion
}
