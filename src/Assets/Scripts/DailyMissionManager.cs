/*
 * Tracks daily missions and achievements and drives the game UI's new-mission indicator.
 * Initialize must run first, because every other member reads the list and dictionaries it builds.
 * It loads saved daily mission states and drops entries no longer in mission data. It adds
 * backdated entries for new daily missions, groups unrewarded achievements by group, and loads a
 * cumulative count per goal type. AddMissionCount is the input path: it advances matching daily
 * entries and the cumulative count, saves both, may light the indicator, and reports achievement
 * progress to the Social platform. CheckCanReceiveMissionReward recomputes the indicator, and the
 * two Receive methods record claimed rewards.
 */
using PelbeLor.Library;
using System.Collections.Generic;

public class DailyMissionManager : TMonoSingleton<DailyMissionManager>
{
    /// <summary>
    /// Holds the persisted daily state of each mission; every change is written back with
    /// ClientSaveData.SaveDailyMissionInfoList.
    /// </summary>
    public DSClientData.DailyMissionInfoList DailyMissionInfoList;
    /// <summary>
    /// Holds the cumulative progress per goal type. After Initialize it has a key for every
    /// MissionGoalType, so lookups by a defined enum value cannot miss.
    /// </summary>
    public Dictionary<MissionGoalType, BigInteger> m_missionGoalCountDict;
    /// <summary>
    /// Lists the unrewarded achievements of each group. Only element 0 of each list is treated as
    /// the group's current achievement, so list order, taken from the enumeration of
    /// MissionDataDict, decides which comes first.
    /// </summary>
    Dictionary<int/*group*/, List<MissionData>> RemainingAchievements;
    /// <summary>
    /// Compared with each achievement's open_stage; AddMissionCount only ever raises it.
    /// </summary>
    int m_lastClearedStage;

    public override void Initialize()
    {
        m_lastClearedStage = ClientSaveData.LoadLastNormalDungeonLevel();

        RemainingAchievements = new Dictionary<int, List<MissionData>>();

        DailyMissionInfoList = ClientSaveData.LoadDailyMissionInfoList();
        if (DailyMissionInfoList == null)
        {
            DailyMissionInfoList = new DSClientData.DailyMissionInfoList();
        }

        // Later code indexes MissionDataDict by dailyMissionId directly and would throw
        // KeyNotFoundException on a stale id, so saved entries whose id is missing are dropped
        // here.
        DailyMissionInfoList.dailyMissionInfoList.RemoveAll((x) => { return !LogicDataManager.Instance.MissionDataStorage.MissionDataDict.ContainsKey(x.dailyMissionId); });

        // Mission data type codes; entries of any other type are ignored.
        int dailyMissionType = 1;
        int achievementType = 2;

        foreach(MissionData aData in LogicDataManager.Instance.MissionDataStorage.MissionDataDict.Values)
        {
            if (aData.type == dailyMissionType)
            {
                DSClientData.DailyMissionInfo aInfo = DailyMissionInfoList.dailyMissionInfoList.Find((x) => { return x.dailyMissionId == aData.id; });
                if (aInfo == null)
                {
                    aInfo = new DSClientData.DailyMissionInfo();
                    aInfo.dailyMissionId = aData.id;
                    aInfo.count = 0;
                    // Both times start two days back, so the new entry compares earlier than
                    // today's reset time and reads as neither counted nor rewarded today.
                    aInfo.lastCountingTime = ClientTimeManager.Instance.UtcTime.AddDays(-2.0);
                    aInfo.lastRewardReceivedTime = ClientTimeManager.Instance.UtcTime.AddDays(-2.0);
                    DailyMissionInfoList.dailyMissionInfoList.Add(aInfo);
                }
                
            }
            else if (aData.type == achievementType)
            {
                // A group gets a list even when all its achievements are rewarded, so empty lists
                // exist and every reader checks Count > 0 first.
                if (!RemainingAchievements.ContainsKey(aData.Group))
                {
                    RemainingAchievements.Add(aData.Group, new List<MissionData>() );
                }
                
                if (!ClientSaveData.CheckMissionRewardReceived(aData.id))
                {
                    RemainingAchievements[aData.Group].Add(aData);
                }
            }
        }

        m_missionGoalCountDict = new Dictionary<MissionGoalType, BigInteger>();
        foreach(MissionGoalType aType in System.Enum.GetValues(typeof(MissionGoalType)))
        {
            m_missionGoalCountDict.Add( aType, ClientSaveData.LoadMissionCount(aType) );
        }
    }

    public override void Destroy()
    {
    }

    public BigInteger GetMissionGoalCount(MissionGoalType type)
    {
        return m_missionGoalCountDict[type];
    }

    /// <summary>
    /// Shows the indicator if any daily mission met its goal, was counted since today's reset and
    /// was not rewarded since then. It also shows it if any group's current achievement is open at
    /// the last cleared stage and has its goal count reached. Otherwise it hides the indicator.
    /// Without a game UI it only evaluates.
    /// </summary>
    public void CheckCanReceiveMissionReward()
    {
        UIGame game = PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;

        for (int i = 0; i < DailyMissionInfoList.dailyMissionInfoList.Count; i++)
        {
            var aMissionData = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.MissionDataStorage.MissionDataDict[DailyMissionInfoList.dailyMissionInfoList[i].dailyMissionId];
            if (DailyMissionInfoList.dailyMissionInfoList[i].count >= aMissionData.goal_count && DailyMissionInfoList.dailyMissionInfoList[i].lastRewardReceivedTime < ClientTimeManager.Instance.TodayResetTime && DailyMissionInfoList.dailyMissionInfoList[i].lastCountingTime >= ClientTimeManager.Instance.TodayResetTime )
            {
                if (null != game)
                {
                    game.EnableNewMissionImage(true);
                }
                return;
            }
        }

        foreach (var aVal in RemainingAchievements.Values)
        {
            // The cast requires goal_type to be a defined MissionGoalType value, or the dictionary
            // lookup throws.
            if (aVal.Count > 0 && aVal[0].open_stage <= m_lastClearedStage && aVal[0].goal_count <= m_missionGoalCountDict[(MissionGoalType)aVal[0].goal_type])
            {
                if (null != game)
                {
                    game.EnableNewMissionImage(true);
                }
                return;
            }
        }

        if (null != game)
        {
            game.EnableNewMissionImage(false);
        }
        return;
    }

    public void AddMissionCount(MissionGoalType goalType, BigInteger count)
    {
        int lastClearedStageFromServer = PelbeLor.Library.TMonoSingleton<UserManager>.Instance.LastClearNormalDungeonLevel;
        // Takes the server level minus one when that is higher: local 10 and server 15 give 14,
        // while server 5 keeps 10.
        m_lastClearedStage = UnityEngine.Mathf.Max(m_lastClearedStage, lastClearedStageFromServer - 1);

        bool isChanged = false;
        int goalTypeInt = (int)goalType;

        for (int i = 0; i < DailyMissionInfoList.dailyMissionInfoList.Count; i++)
        {
            var aMissionData = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.MissionDataStorage.MissionDataDict[DailyMissionInfoList.dailyMissionInfoList[i].dailyMissionId];
            if (aMissionData.goal_type == goalTypeInt)
            {
                DailyMissionInfoList.dailyMissionInfoList[i].AddCount(count, PelbeLor.Library.TMonoSingleton<ClientTimeManager>.Instance.UtcTime);

                if (DailyMissionInfoList.dailyMissionInfoList[i].count >= aMissionData.goal_count && DailyMissionInfoList.dailyMissionInfoList[i].lastRewardReceivedTime < ClientTimeManager.Instance.TodayResetTime)
                {
                    UIGame game = PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
                    if (null != game)
                    {
                        game.EnableNewMissionImage(true);
                    }
                }

                isChanged = true;
            }
        }

        if (isChanged)
        {
            // Saves only if some daily entry matched the goal type.
            ClientSaveData.SaveDailyMissionInfoList(DailyMissionInfoList);
        }

        // The cumulative count grows on every call, whether or not a daily mission matched.
        m_missionGoalCountDict[goalType] += count;
        ClientSaveData.SaveMissionCount(goalType, m_missionGoalCountDict[goalType]);

        foreach (var aVal in RemainingAchievements.Values)
        {
            // Only achievements of this goal type are checked, the indicator changes only in the
            // game scene, and the loop stops at the first qualifying group.
            if (aVal.Count > 0 && aVal[0].goal_type == goalTypeInt && aVal[0].open_stage <= m_lastClearedStage && aVal[0].goal_count <= m_missionGoalCountDict[goalType])
            {
                if (SceneManager.Instance.CurrentScene == SceneType.kGame)
                {
                    UIGame game = PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
                    if (null != game)
                    {
                        game.EnableNewMissionImage(true);
                    }
                }
                break;
            }
        }

        Dictionary<int, AchivementData> AchievementDataDictionary;

        // Progress is reported only for an authenticated local user and for goal types that have
        // achievement definitions.
        if ( UnityEngine.Social.localUser.authenticated && PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.AchivementDataStorage.AchivementTypeDataDict.TryGetValue(((int)goalType), out AchievementDataDictionary))
        {
            // The BigInteger reaches double through its string form, so very large counts keep
            // their magnitude but lose precision.
            double goalcount = double.Parse(m_missionGoalCountDict[goalType].ToString());
            foreach (AchivementData aAchievemnetData in AchievementDataDictionary.Values)
            {
                double progress = goalcount >= aAchievemnetData.clear_goal ? 100.0 : (double)(goalcount / (float)aAchievemnetData.clear_goal);
                // Reports a percent of clear_goal: a count of 30 against 120 reports 25, and
                // counts past the goal report more than 100.
                UnityEngine.Social.ReportProgress(aAchievemnetData.google, goalcount / (float)aAchievemnetData.clear_goal * 100, null);
            }
        }
    }

    public void ReceiveDailyMissionReward(int missionId)
    {
        // missionId must have a daily entry; otherwise FindDailyMissionInfo returns null and the
        // next line throws.
        DSClientData.DailyMissionInfo info = FindDailyMissionInfo(missionId);
        info.lastRewardReceivedTime = PelbeLor.Library.TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        ClientSaveData.SaveDailyMissionInfoList(DailyMissionInfoList);
    }

    public void ReceiveAchievementReward(int missionId)
    {
        // The saved flag excludes this achievement on the next Initialize. The list in memory
        // drops it only when it heads its group, so claiming a group's second entry leaves the
        // list unchanged until reload.
        ClientSaveData.SaveMissionRewardReceived(missionId);

        foreach (var aVal in RemainingAchievements.Values)
        {
            if(aVal.Count > 0 && aVal[0].id == missionId)
            {
                aVal.RemoveAt(0);
                break;
            }
        }
    }

    public DSClientData.DailyMissionInfo FindDailyMissionInfo(int missionId)
    {
        // List.Find returns null when no entry has the id.
        return DailyMissionInfoList.dailyMissionInfoList.Find((x) => { return x.dailyMissionId == missionId; });
    }
}
