/*
 * Keeps every active Passive of the user in three indexes at once: by condition type, by owner
 * type and by target type. The constructor fills each index with an empty list for every enum
 * value, so the lookups below never miss a key. AddPassive registers a passive in all three lists,
 * then sets its targets and runs CheckCumulativeConditions. RemovePassive takes it out of all
 * three and ends it. CheckCumulativeConditions counts pets, character passives, daily mission
 * clears, reincarnations or treasures and feeds the count to the passive, and the class also acts
 * as the IPassiveOwner of reward passives.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Implements IPassiveOwner so that reward passives can be created with this object as their owner,
/// which files them under PassiveOwnerType.kReward.
/// </summary>
[System.Serializable]
public class UserPassive : IPassiveOwner
{

    /// <summary>
    /// Index by condition type; AddPassive looks for duplicates here, and GetPassive searches here
    /// using the table's condition_type.
    /// </summary>
    Dictionary<PassiveConditionType, List<Passive>> m_userPassives;
    /// <summary>
    /// Index by the owner's type, read from passive.owner.GetOwnerType() when a passive is added
    /// and again when it is removed, so the owner must report the same type both times.
    /// </summary>
    Dictionary<PassiveOwnerType, List<Passive>> m_ownerPassiveList;
    /// <summary>
    /// Index by target type, kept in step with the other two lists by AddPassive and RemovePassive.
    /// </summary>
    Dictionary<PassiveTargetType, List<Passive>> m_targetPassiveList;

    /// <summary>
    /// Builds all three indexes up front, one empty list per enum value, so every dictionary
    /// indexer below can read and add without a ContainsKey check.
    /// </summary>
    public UserPassive()
    {
        m_ownerPassiveList = new Dictionary<PassiveOwnerType, List<Passive>>();
        // Enum.GetValues walks every declared value, so even unused types get a list; a value cast
        // from outside the enum would still throw KeyNotFoundException.
        foreach (PassiveOwnerType type in System.Enum.GetValues(typeof(PassiveOwnerType)))
        {
            m_ownerPassiveList.Add(type, new List<Passive>());
        }

        m_userPassives = new Dictionary<PassiveConditionType, List<Passive>>();
        foreach (PassiveConditionType type in System.Enum.GetValues(typeof(PassiveConditionType)))
        {
            m_userPassives.Add(type, new List<Passive>());
        }
        m_targetPassiveList = new Dictionary<PassiveTargetType, List<Passive>>();
        foreach (PassiveTargetType type in System.Enum.GetValues(typeof(PassiveTargetType)))
        {
            m_targetPassiveList.Add(type, new List<Passive>());
        }
    }

    /// <summary>
    /// Part of IPassiveOwner; reward passives need no start step from this owner, so the body is
    /// empty.
    /// </summary>
    public void StartPassive(Passive passive)
    {
    }

    /// <summary>
    /// Every passive created with this object as owner is indexed under kReward, which is how
    /// UpdateRewardPassiveInfo and RemoveRewardPassiveInfo find them again.
    /// </summary>
    public PassiveOwnerType GetOwnerType()
    {
        return PassiveOwnerType.kReward;
    }

    /// <summary>
    /// Reward passives share owner id 0, so GetPassive(dataId, ownerId) finds them with ownerId 0.
    /// </summary>
    public ulong GetOwnerId()
    {
        return 0;
    }

    /// <summary>
    /// Part of IPassiveOwner; this owner always reports itself as enabled.
    /// </summary>
    public bool EnableOwner()
    {
        return true;
    }

    /// <summary>
    /// Brings one reward passive in line with the info: it finds or creates the local passive,
    /// raises its level up to info.passiveLevel and registers it through AddPassive.
    /// </summary>
    public void UpdateRewardPassiveInfo(DSClientData.RewardPassiveInfo info)
    {
        // The dictionary indexer throws KeyNotFoundException if passiveId has no table row, before
        // any state is touched.
        var passiveData = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[info.passiveId];
        var targetType = (PassiveTargetType)passiveData.target_type;
        // A game-speed reward is matched by target type instead of by id, so a new speed buff with
        // a different id still replaces the old one and only one stays registered.
        bool isGameSpeedBuff = targetType == PassiveTargetType.kGameSpeed_Fix;

        // Searches only the kReward owner list, so passives with the same id from other owners are
        // never picked up here.
        Passive localPassive = m_ownerPassiveList[PassiveOwnerType.kReward].Find((Passive x) =>
        {
            if (isGameSpeedBuff)
                return x.targetType == targetType;

            return x.id == info.passiveId;
        });

        // An existing speed buff is removed from all indexes and ended, then a fresh passive is
        // built at the new level, so the old buff does not stay in effect next to the new one.
        if (isGameSpeedBuff && localPassive != null)
        {
            RemovePassive(localPassive);
            
            localPassive = new Passive(info.passiveId, info.passiveLevel, this);
        }
        else if (localPassive == null)
        {
            // No match: a new passive is built with this object as owner, so it is filed under
            // kReward.
            localPassive = new Passive(info.passiveId, info.passiveLevel, this);
        }

        // The counter starts from the level once and steps one level at a time; for example level
        // 2 and passiveLevel 5 call LevelUp(1) three times, and a passiveLevel at or below the
        // current level changes nothing, so levels never go down here.
        for (var i = localPassive.level; i < info.passiveLevel; i++)
        {
            localPassive.LevelUp(1);
        }

        // For a passive that was found, AddPassive swaps it in if Passive.IsEqual matches, and it
        // reruns SetTargets and CheckCumulativeConditions either way.
        AddPassive(localPassive);
    }

    /// <summary>
    /// Matches by id within the kReward owner list only; an id that is not held is ignored.
    /// </summary>
    public void RemoveRewardPassiveInfo(DSClientData.RewardPassiveInfo info)
    {
        Passive localPassive = m_ownerPassiveList[PassiveOwnerType.kReward].Find((Passive x) => x.id == info.passiveId);

        if (localPassive != null)
            RemovePassive(localPassive);
    }

    /// <summary>
    /// Registers a passive, or replaces an equal entry, and then refreshes its targets and
    /// condition count.
    /// </summary>
    public void AddPassive(Passive passive)
    {
        bool isFound = false;
        // Equality is decided by Passive.IsEqual, and only the list for the passive's own
        // condition type is searched.
        for (int i = 0; i < m_userPassives[passive.conditionType].Count; i++)
        {
            if (Passive.IsEqual(m_userPassives[passive.conditionType][i], passive))
            {
                m_userPassives[passive.conditionType][i] = passive;
                isFound = true;
                break;
            }
        }

        // The passive is appended to all three indexes only when no equal entry was found, so a
        // replacement never adds a second entry to the owner or target lists.
        if (!isFound)
        {
            m_userPassives[passive.conditionType].Add(passive);
            m_ownerPassiveList[passive.owner.GetOwnerType()].Add(passive);
            m_targetPassiveList[passive.targetType].Add(passive);
        }

        // Targets are set before the condition count is computed, and this runs for both new and
        // replaced passives.
        passive.SetTargets();
        CheckCumulativeConditions(passive);
    }

    /// <summary>
    /// Raises a passive's level by addLevel, recomputes its condition count only when it goes from
    /// level 0 to 1 or more, and always sends an analytics event.
    /// </summary>
    public void LevelUpPassive(Passive passive, int addLevel = 1)
    {
        int prevLevel = passive.level;
        passive.LevelUp(addLevel);
        // Going from 0 to a positive level is the point at which the passive turns on; later
        // level-ups skip the recount.
        if (prevLevel == 0 && passive.level >= 1)
        {
            CheckCumulativeConditions(passive);
        }
        postGALog(passive, addLevel);
    }

    /// <summary>
    /// Picks an analytics category from the owner type and logs the passive id and the level step.
    /// </summary>
    void postGALog(Passive passive, int addLevel)
    {
        var logCategory = AnalyticsCategory.None;
        var logAction = AnalyticsAction.None;
        // Only character owners get an action, taken from their owner id; pet, treasure and
        // buff-store owners log with AnalyticsAction.None.
        if (passive.owner.GetOwnerType() == PassiveOwnerType.kCharacter)
        {
            logCategory = AnalyticsCategory.LevelUp_CharacterPassive;
            logAction = DSGoogleAnalyticsV4Support.GetCharacterAction(passive.owner.GetOwnerId());
        }
        else if (passive.owner.GetOwnerType() == PassiveOwnerType.kPet)
        {
            logCategory = AnalyticsCategory.LevelUp_PetPassive;
        }
        else if (passive.owner.GetOwnerType() == PassiveOwnerType.kTreasure)
        {
            logCategory = AnalyticsCategory.LevelUp_Treasure;
        }
        else if (passive.owner.GetOwnerType() == PassiveOwnerType.kBuffStore)
        {
            logCategory = AnalyticsCategory.LevelUp_StoreBuff;
        }

        // Owner types not listed above, such as kReward or kReincarnation, still log, with both
        // category and action left at None.
        DSGoogleAnalyticsV4Support.LogEvent(logCategory, logAction, passive.id.ToString(), addLevel);
    }

    /// <summary>
    /// 최초 생성 또는 레벨업 시 조건에 따른 작업들을 해야한다.
    /// </summary>
    public void CheckCumulativeConditions(Passive passive)
    {
        // Only the condition types listed below get a count; any other type gets no
        // AddConditionCount call at all.
        switch (passive.conditionType)
        {
            case PassiveConditionType.kPetCollectionCount_Infinite_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Wand:

            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Wand:

            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Wand:

            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Wand:

            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Wand:

            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Wand:

            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Wand:
                {
                    // The outer cases only group the pet collection types, and this inner switch
                    // picks the filter: all pets, one symbol, one grade, or grade together with
                    // symbol.
                    switch (passive.conditionType)
                    {
                        case PassiveConditionType.kPetCollectionCount_Infinite_All:
                            {
                                // Counts every pet the user owns, with no grade or symbol filter.
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Hammer:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Sword:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Bow:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Wand:
                            {
                                // cId is the distance from the Hammer value, so Hammer counts pets
                                // with symbol 1 and a type whose enum value is Hammer plus 2
                                // counts symbol 3; this depends on the four weapon values
                                // following Hammer in the enum.
                                int cId = (int)passive.conditionType - (int)PassiveConditionType.kPetCollectionCount_Infinite_Hammer;
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.data.symbol == cId + 1;
                                }).Count);
                            }
                            break;

                        // The _All grade cases count pets with that exact grade, whatever their
                        // symbol.
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_All:
                            {
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 1;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Hammer:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Sword:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Wand:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Bow:
                            {
                                // The same offset rule as above, measured from this grade's Hammer
                                // value, and both grade and symbol must match.
                                int cId = (int)passive.conditionType - (int)PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Hammer;
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 1 && x.data.symbol == cId + 1;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_All:
                            {
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 2;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Hammer:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Sword:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Wand:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Bow:
                            {
                                int cId = (int)passive.conditionType - (int)PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Hammer;
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 2 && x.data.symbol == cId + 1;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_All:
                            {
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 3;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Hammer:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Sword:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Wand:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Bow:
                            {
                                int cId = (int)passive.conditionType - (int)PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Hammer;
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 3 && x.data.symbol == cId + 1;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_All:
                            {
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 4;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Hammer:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Sword:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Wand:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Bow:
                            {
                                int cId = (int)passive.conditionType - (int)PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Hammer;
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 4 && x.data.symbol == cId + 1;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_All:
                            {
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 5;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Hammer:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Sword:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Wand:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Bow:
                            {
                                int cId = (int)passive.conditionType - (int)PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Hammer;
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 5 && x.data.symbol == cId + 1;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_All:
                            {
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 6;
                                }).Count);
                            }
                            break;

                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Hammer:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Sword:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Wand:
                        case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Bow:
                            {
                                int cId = (int)passive.conditionType - (int)PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Hammer;
                                passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) =>
                                {
                                    return x.grade == 6 && x.data.symbol == cId + 1;
                                }).Count);
                            }
                            break;
                    }
                }
                break;

            // Counts character-owned passives that are at level 1 or more.
            case PassiveConditionType.kEnableCharacterPassiveCount_Infinite_All:
                {
                    passive.AddConditionCount(m_ownerPassiveList[PassiveOwnerType.kCharacter].FindAll((Passive x) =>
                    {
                        return x.level > 0;
                    }).Count);
                }
                break;

            case PassiveConditionType.kEnableCharacterPassiveCount_Infinite_Hammer:
            case PassiveConditionType.kEnableCharacterPassiveCount_Infinite_Sword:
            case PassiveConditionType.kEnableCharacterPassiveCount_Infinite_Bow:
            case PassiveConditionType.kEnableCharacterPassiveCount_Infinite_Wand:
                {
                    // The enum value minus 512 gives the index that is compared with the owner id;
                    // for example a value of 513 gives index 1, which matches owners whose id is
                    // CharacterStartId + 1.
                    var conditionTypeIndex = (ulong)(int)passive.conditionType - 512ul;

                    passive.AddConditionCount(m_ownerPassiveList[PassiveOwnerType.kCharacter].FindAll((Passive x) =>
                    {
                        // The owner id is cast to long so the subtraction can go below zero
                        // without wrapping.
                        return x.level > 0 &&
                        (long)x.owner.GetOwnerId() - GameConstant.CharacterStartId == (long)conditionTypeIndex;
                    }).Count);
                }
                break;

            case PassiveConditionType.kDungeonClearLevelCount_Infinite_All:
                {
                    // Adds up the daily mission goal counts of normal stages and of all six
                    // dungeon kinds into one total.
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearNormalStage);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonSoulStone);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonGold);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonHammer);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonSword);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonBow);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonWand);
                    // The total passes through its string form into a double before it reaches
                    // AddConditionCount.
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            case PassiveConditionType.kDungeonClearLevelCount_Infinite_Normal:
                {
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearNormalStage);
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            case PassiveConditionType.kDungeonClearLevelCount_Infinite_SoulStone:
                {
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonSoulStone);
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            case PassiveConditionType.kDungeonClearLevelCount_Infinite_Gold:
                {
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonGold);
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            // Sums only the four weapon dungeon clears, leaving out normal, soul stone and gold.
            case PassiveConditionType.kDungeonClearLevelCount_Infinite_AllGradeUp:
                {
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonHammer);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonSword);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonBow);
                    count += PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonWand);
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            case PassiveConditionType.kDungeonClearLevelCount_Infinite_GradeUpHammer:
                {
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonHammer);
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            case PassiveConditionType.kDungeonClearLevelCount_Infinite_GradeUpSword:
                {
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonSword);
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            case PassiveConditionType.kDungeonClearLevelCount_Infinite_GradeUpBow:
                {
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonBow);
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            case PassiveConditionType.kDungeonClearLevelCount_Infinite_GradeUpWand:
                {
                    var count = PelbeLor.Library.TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount(MissionGoalType.kClearDungeonWand);
                    passive.AddConditionCount(System.Double.Parse(count.ToString()));
                }
                break;
            // A passive with no condition still gets a count call, with zero.
            case PassiveConditionType.kNone:
                {
                    passive.AddConditionCount(0);
                }
                break;
            // Reads the user's reincarnation count straight from UserManager.
            case PassiveConditionType.kReincarnationCount_Infinite:
                {
                    passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.reincarnationCount);
                }
                break;
            // Counts every treasure the user holds.
            case PassiveConditionType.kTreasureCollectionCount_Infinite_All:
                {
                    passive.AddConditionCount(PelbeLor.Library.TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count);
                }
                break;
        }
    }

    /// <summary>
    /// Recounts active character passives for every kEnableCharacterPassiveCount_Infinite_All
    /// passive; the per-weapon variants are not touched here and are only recounted through
    /// CheckCumulativeConditions.
    /// </summary>
    public void RefreshCharacterPassiveCountCondition()
    {
        var passives = GetPassives(PassiveConditionType.kEnableCharacterPassiveCount_Infinite_All);

        for (int i = 0; i < passives.Count; i++)
        {
            // The count uses the same level > 0 filter as CheckCumulativeConditions, so both give
            // the same number for the same state.
            passives[i].AddConditionCount(m_ownerPassiveList[PassiveOwnerType.kCharacter].FindAll((Passive x) => x.level > 0).Count);
        }
    }

    /// <summary>
    /// Removes and ends every character-owned passive.
    /// </summary>
    public void ClearCharacterPassives()
    {
        // Works on a copy because RemovePassive deletes from this same owner list, and walking the
        // live list by index would skip every second entry.
        List<Passive> list = new List<Passive>(m_ownerPassiveList[PassiveOwnerType.kCharacter]);
        for (int i = 0; i < list.Count; i++)
        {
            RemovePassive(list[i]);
        }
    }

    /// <summary>
    /// Unregisters a passive from all three indexes and ends it.
    /// </summary>
    public void RemovePassive(Passive passive)
    {
        // List.Remove only returns false for an entry that is missing, so removing a passive that
        // was never added just reaches EndPassive.
        m_userPassives[passive.conditionType].Remove(passive);
        m_ownerPassiveList[passive.owner.GetOwnerType()].Remove(passive);
        m_targetPassiveList[passive.targetType].Remove(passive);
        // EndPassive runs after the passive has left every index.
        passive.EndPassive();
    }

    /// <summary>
    /// Returns the live internal list, not a copy, so adding to it or removing from it skips the
    /// other two indexes.
    /// </summary>
    public List<Passive> GetPassives(PassiveConditionType type)
    {
        return m_userPassives[type];
    }

    /// <summary>
    /// Live list for one owner type; the same no-copy rule applies.
    /// </summary>
    public List<Passive> GetPassives(PassiveOwnerType type)
    {
        return m_ownerPassiveList[type];
    }

    /// <summary>
    /// Live list for one target type; the same no-copy rule applies.
    /// </summary>
    public List<Passive> GetPassives(PassiveTargetType type)
    {
        return m_targetPassiveList[type];
    }

    /// <summary>
    /// Finds the first registered passive with this data id, searching only the condition list
    /// given by the table row's condition_type; returns null when none is registered.
    /// </summary>
    public Passive GetPassive(int dataId)
    {
        // Throws KeyNotFoundException for a data id that has no table row, instead of returning
        // null.
        var passiveData = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[dataId];
        var tmpList = GetPassives((PassiveConditionType)passiveData.condition_type);
        for (int i = 0; i < tmpList.Count; i++)
        {
            if (tmpList[i].id == dataId)
            {
                return tmpList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same search, but the owner id must also match, which tells apart entries that share a data
    /// id but belong to different owners.
    /// </summary>
    public Passive GetPassive(int dataId, ulong ownerId)
    {
        var passiveData = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[dataId];
        var tmpList = GetPassives((PassiveConditionType)passiveData.condition_type);
        for (int i = 0; i < tmpList.Count; i++)
        {
            // Reward passives all report owner id 0, so ownerId 0 is the id to pass for them.
            if (tmpList[i].id == dataId && tmpList[i].owner.GetOwnerId() == ownerId)
            {
                return tmpList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 필드에서 타겟 속성이 변경되는 경우에만 사용.
    /// </summary>
    public void UpdateCurrentPassiveTargets()
    {
        // Runs SetTargets and then CheckCumulativeConditions on every registered passive; neither
        // call changes the lists, so walking the dictionary values here is fine.
        foreach (var value in m_userPassives.Values)
        {
            for (int i = 0; i < value.Count; i++)
            {
                value[i].SetTargets();
                CheckCumulativeConditions(value[i]);
            }
        }
    }

    /// <summary>
    /// Swaps the whole reincarnation passive set: old ones are cleared first, then one passive per
    /// group entry is created at the given level; an empty list just clears.
    /// </summary>
    public void ChangeReincarnationPassives(List<PassiveGroupData> passiveGroupDataList, int level)
    {
        ClearReincarnationPassives();
        // One owner object is shared by all the new passives, and its type must be kReincarnation
        // so that ClearReincarnationPassives finds them later.
        ReincarnationPassiveOwner reonwer = new ReincarnationPassiveOwner();

        for (int i = 0; i < passiveGroupDataList.Count; i++)
        {
            Passive passive = new Passive(passiveGroupDataList[i].passive_id, level, reonwer);
            AddPassive(passive);
            // ApplyPassive runs only after AddPassive has registered the passive and set its
            // targets.
            passive.ApplyPassive();
        }
    }

    /// <summary>
    /// Removes and ends every passive in the kReincarnation owner list.
    /// </summary>
    public void ClearReincarnationPassives()
    {
        // Copies the list first because RemovePassive shrinks the owner list while the loop walks
        // it.
        var list = new List<Passive>();
        for (int i = 0; i < m_ownerPassiveList[PassiveOwnerType.kReincarnation].Count; i++)
        {
            list.Add(m_ownerPassiveList[PassiveOwnerType.kReincarnation][i]);
        }

        for (int i = 0; i < list.Count; i++)
        {
            RemovePassive(list[i]);
        }
    }
}
