/*
 * Loads the monster_pos_group table two ways: by numeric row key, and as per-dungeon lists sorted
 * by `last_stage_id`. The sorted lists define consecutive stage ranges, and the two calculation
 * methods walk them from the first row upward. They multiply a per-level factor for each level up
 * to the requested one. Both methods read the lists through LogicDataManager.Instance, not through
 * this object's own fields. So they see whatever storage that manager holds, and `Load` must have
 * run on it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

[Serializable]
public class MonsterPosGroupDataStorage : LogicDataStorageBase
{
	private const string m_kPlistFileName = "monster_pos_group";

    Dictionary<int, MonsterPosGroupData> m_monsterPosGroupDataDict;
    
    /// <summary>
    /// Each list holds every row of one dungeon type, ordered by ascending last_stage_id after Load
    /// finishes.
    /// </summary>
    Dictionary<DungeonType, List<MonsterPosGroupData>> m_dungeonTypeMonsterPosGroupDataDict;
    
    public Dictionary<int, MonsterPosGroupData> MonsterPosGroupDataDict => m_monsterPosGroupDataDict;

    public Dictionary<DungeonType, List<MonsterPosGroupData>> DungeonTypeMonsterPosGroupDataDict => m_dungeonTypeMonsterPosGroupDataDict;

    public MonsterPosGroupDataStorage(string path)
    {
        this.Load<MonsterPosGroupDataStorage>(path + MonsterPosGroupDataStorage.m_kPlistFileName, true);
    }

    public override void Load(PList plist)
    {
        m_monsterPosGroupDataDict = new Dictionary<int, MonsterPosGroupData>();
        m_dungeonTypeMonsterPosGroupDataDict = new Dictionary<DungeonType, List<MonsterPosGroupData>>();
        
        foreach (var target in plist)
        {
            var monsterPosGroupData = MonsterPosGroupData.LoadFromPlist((PList)target.Value);
            m_monsterPosGroupDataDict.Add(int.Parse(target.Key), monsterPosGroupData);

            // The raw int is cast without a range check, so an unnamed number still becomes its
            // own dictionary key.
            var dungeonType = (DungeonType) monsterPosGroupData.dungeon_type;

            if (!m_dungeonTypeMonsterPosGroupDataDict.ContainsKey(dungeonType)) {
                m_dungeonTypeMonsterPosGroupDataDict.Add(dungeonType, new List<MonsterPosGroupData>());
            }
            m_dungeonTypeMonsterPosGroupDataDict[dungeonType].Add(monsterPosGroupData);
        }

        // Only enum values 0 to 11 are sorted; rows whose dungeon_type is 12 or higher stay in
        // file order.
        const int enumDungeonTypeCount = 12;
        for (int i = 0; i < enumDungeonTypeCount; ++i)
        {
            var dungeonType = (DungeonType) i;

            if (!m_dungeonTypeMonsterPosGroupDataDict.ContainsKey(dungeonType))
            {
                continue;
            }
            
            // Sorting is what lets the calculation methods treat list order as increasing stage
            // ranges.
            m_dungeonTypeMonsterPosGroupDataDict[dungeonType].Sort((x1, x2) => x1.last_stage_id.CompareTo(x2.last_stage_id));
        }
    }

    /// <summary>
    /// Multiplies each row's monster_atk_add and monster_hp_add once per level from 2 to level,
    /// using the row whose range covers that level. Levels past the last row's bound keep using the
    /// last row. Example: rows (last 10, ×1.1) and (last 20, ×1.2) with level 15 give atk = 1.1^9 ×
    /// 1.2^5. Level 1 or below leaves both at 1. The dungeon type must have a list, since the
    /// Dictionary indexer throws on a missing key.
    /// </summary>
    public void GetAdjustDungeonLevelValue(DungeonType dungeonType, int level, out double atk, out double hp)
    {
        atk = 1;
        hp = 1;
        
        var dataIndex = 0;
        var dungeonPosDataList =
            LogicDataManager.Instance.MonsterPosGroupDataStorage.DungeonTypeMonsterPosGroupDataDict[dungeonType];
        // Each pass jumps i to the end of the current row's span; the loop's own increment then
        // starts the next row one level later.
        for (int i = 2; i <= level; i++)
        {
            // With a later row available the span stops at the row's bound or at level, whichever
            // is smaller. The last row always runs to level, which also keeps dataIndex inside the
            // list.
            var maxPosLevel = dataIndex + 1 < dungeonPosDataList.Count
                ? Math.Min(level, dungeonPosDataList[dataIndex].last_stage_id)
                : level;

            // The exponent maxPosLevel - (i - 1) counts the levels i..maxPosLevel, e.g. 10 - 1 = 9
            // for levels 2 to 10.
            atk *= Math.Pow(dungeonPosDataList[dataIndex].monster_atk_add, maxPosLevel - (i - 1));
            hp *= Math.Pow(dungeonPosDataList[dataIndex].monster_hp_add, maxPosLevel - (i - 1));
            i = maxPosLevel;
            ++dataIndex;
        }
    }

    /// <summary>
    /// 일반 던전 레벨에 따른 몬스터 킬 보상 배율을 가져온다.
    /// </summary>
    public double GetNormalDungeonMonsterKillRewardRate(int dungeonLevel)
    {
        // Needs at least one kNormal row; a missing key makes the indexer throw and an empty list
        // makes the index access throw.
        var dungeonPosDataList =
            LogicDataManager.Instance.MonsterPosGroupDataStorage.DungeonTypeMonsterPosGroupDataDict[
                DungeonType.kNormal];
        var dataIndex = 0;
        double remunerationRate = 1;
        // Unlike the stat adjustment, level 1 also contributes a factor, so level 0 returns 1 and
        // level 1 returns the first row's percentage times 0.01.
        for (int i = 1; i <= dungeonLevel; i++)
        {
            if (i <= dungeonPosDataList[dataIndex].last_stage_id)
            {
                remunerationRate *= dungeonPosDataList[dataIndex].monsterkill_cost_add * 0.01d;
            }
            else
            {
                // At most one row is advanced per level, which relies on sorted rows with no gaps.
                // Example: rows (last 10, 110) and (last 20, 120) at level 12 give 1.1^10 × 1.2^2.
                if (dataIndex + 1 < dungeonPosDataList.Count)
                {
                    ++dataIndex;
                    remunerationRate *= dungeonPosDataList[dataIndex].monsterkill_cost_add * 0.01d;
                }
                else
                {
                    // Past the last row's bound its percentage keeps applying to every remaining
                    // level.
                    remunerationRate *= dungeonPosDataList[dataIndex].monsterkill_cost_add * 0.01d;
                }
            }
        }

        return remunerationRate;
    }
}
