using PelbeLor.Library;
using SPASProtocol;
using SPASUnity;
using System;
using System.Collections.Generic;

/// <summary>
/// 랭킹과 다른 유저의 공개 데이터: the server's rankings, my rows, and the public data of the ranked users,
/// kept for the ranking views (UserManager.userRanking).
/// </summary>
public class OtherUserServerData
{
    private static readonly string[] kRankingKeys = { "weeklyscore_season2", "monsterattack_season2", "petwar_season2" };

    public Dictionary<string, List<RankingInfo>> ServerRankingInfoDict = new Dictionary<string, List<RankingInfo>>();
    public Dictionary<string, long> ServerRankingLengthDict = new Dictionary<string, long>();

    private Dictionary<string, RankingInfo> m_myRankingInfoDict = new Dictionary<string, RankingInfo>();
    private Dictionary<string, Dictionary<string, OtherUserServerDataInfo>> m_userDataInfoDict = new Dictionary<string, Dictionary<string, OtherUserServerDataInfo>>();

    public OtherUserServerData()
    {
        for (int i = 0; i < kRankingKeys.Length; i++)
        {
            ServerRankingInfoDict[kRankingKeys[i]] = new List<RankingInfo>();
            ServerRankingLengthDict[kRankingKeys[i]] = 0;
        }
    }

    // kRankingKeys is in ContentsType order (kStage first).
    public static string ConverContentsTypeToKey(ContentsType type)
    {
        int index = type - ContentsType.kStage;
        return index >= 0 && index < kRankingKeys.Length ? kRankingKeys[index] : string.Empty;
    }

    private static void callback(Action<bool, RequestErrorType> result, bool success, RequestErrorType error)
    {
        if (null != result)
        {
            result(success, error);
        }
    }

    #region 랭킹

    public void RequestRankingSetScore(string rankingKey, double score, Action<bool, RequestErrorType> result = null)
    {
        SPASUnityManager.Instance.RankingSetScore(rankingKey, score,
            () => callback(result, true, RequestErrorType.None),
            (error) => callback(result, false, error));
    }

    /// <summary>
    /// 내 랭킹: my row as a list (empty when unranked); with useCache the last answer is given without asking the server.
    /// </summary>
    public void RequestMyRanking(string rankingKey, bool useCache, Action<bool, List<RankingInfo>, RequestErrorType> result)
    {
        RankingInfo cachedInfo;
        if (useCache && m_myRankingInfoDict.TryGetValue(rankingKey, out cachedInfo))
        {
            result(true, null != cachedInfo ? new List<RankingInfo> { cachedInfo } : new List<RankingInfo>(), RequestErrorType.None);
            return;
        }

        SPASUnityManager.Instance.RankingMy(rankingKey,
            (rankingList, totalCount) =>
            {
                m_myRankingInfoDict[rankingKey] = rankingList.Count > 0 ? rankingList[0] : null;
                ServerRankingLengthDict[rankingKey] = totalCount;
                result(true, rankingList, RequestErrorType.None);
            },
            (error) => result(false, null, error));
    }

    /// <summary>
    /// 내 랭킹 정보: asks the server; null when unranked. When the server cannot be reached, the last known row.
    /// </summary>
    public void GetMyRankingInfo(string rankingKey, Action<RankingInfo> result)
    {
        RequestMyRanking(rankingKey, false, (success, rankingList, error) =>
        {
            RankingInfo myRankingInfo;
            m_myRankingInfoDict.TryGetValue(rankingKey, out myRankingInfo);
            result(myRankingInfo);
        });
    }

    /// <summary>
    /// 전체 랭킹: the rows of ranks from .. from + count - 1 into ServerRankingInfoDict, then the ranked users'
    /// public data of both keys (FindUserDataInfo).
    /// </summary>
    public void RequestTotalRankingInfo(string rankingKey, string firstUserDataKey, string secondUserDataKey, Action<bool, RequestErrorType> result, int from, int count)
    {
        SPASUnityManager.Instance.RankingList(rankingKey, from, count,
            (rankingList, totalCount) =>
            {
                ServerRankingInfoDict[rankingKey] = rankingList;
                ServerRankingLengthDict[rankingKey] = totalCount;
                List<string> userIds = rankingList.ConvertAll(x => x.UserID);
                requestUserPublicData(firstUserDataKey, userIds, (success, error) =>
                {
                    if (success)
                    {
                        requestUserPublicData(secondUserDataKey, userIds, result);
                    }
                    else
                    {
                        callback(result, false, error);
                    }
                });
            },
            (error) => callback(result, false, error));
    }

    /// <summary>
    /// 지난 랭킹 보상: my rank in the period before the last reset and that period's number of users.
    /// Unranked then: not a success, with the error kSuccess (no reward, nothing to show).
    /// </summary>
    public void RequestBeforeRankingReward(string rankingKey, Action<bool, RequestErrorType, long, long> result)
    {
        SPASUnityManager.Instance.RankingBeforeMy(rankingKey,
            (rankingList, totalCount) =>
            {
                if (rankingList.Count > 0)
                {
                    result(true, RequestErrorType.None, rankingList[0].Rank, totalCount);
                }
                else
                {
                    result(false, RequestErrorType.kSuccess, 0, totalCount);
                }
            },
            (error) => result(false, error, 0, 0));
    }

    #endregion

    #region 펫 대전 매칭

    public void RequestRankingMatchDataSave(string rankingKey, string encodedData, double score, Action<bool, RequestErrorType> result = null)
    {
        SPASUnityManager.Instance.RankingMatchDataSave(rankingKey, encodedData, score,
            () => callback(result, true, RequestErrorType.None),
            (error) => callback(result, false, error));
    }

    /// <summary>
    /// 상대 검색: opponentCount users scored within minScore .. maxScore, widened by rangeAdd up to searchCount times.
    /// </summary>
    public void RequestOpponents(string rankingKey, double minScore, double maxScore, double rangeAdd, int searchCount, int opponentCount, Action<bool, List<RankingMatchInfo>, RequestErrorType> result)
    {
        SPASUnityManager.Instance.RankingMatchSearch(rankingKey, minScore, maxScore, rangeAdd, searchCount, opponentCount,
            (opponents) => result(true, opponents, RequestErrorType.None),
            (error) => result(false, null, error));
    }

    #endregion

    #region 유저 공개 데이터

    public void RequestUserPublicDataSave(string dataKey, string encodedData, Action<bool, RequestErrorType> result = null)
    {
        SPASUnityManager.Instance.UserPublicDataSave(dataKey, encodedData,
            () => callback(result, true, RequestErrorType.None),
            (error) => callback(result, false, error));
    }

    private void requestUserPublicData(string dataKey, List<string> userIds, Action<bool, RequestErrorType> result)
    {
        SPASUnityManager.Instance.UserPublicData(dataKey, userIds,
            (userPublicDataList) =>
            {
                Dictionary<string, OtherUserServerDataInfo> infoDict;
                if (!m_userDataInfoDict.TryGetValue(dataKey, out infoDict))
                {
                    infoDict = new Dictionary<string, OtherUserServerDataInfo>();
                    m_userDataInfoDict[dataKey] = infoDict;
                }
                for (int i = 0; i < userPublicDataList.Count; i++)
                {
                    infoDict[userPublicDataList[i].UserID] = new OtherUserServerDataInfo(userPublicDataList[i]);
                }
                callback(result, true, RequestErrorType.None);
            },
            (error) => callback(result, false, error));
    }

    public OtherUserServerDataInfo FindUserDataInfo(string dataKey, string userId)
    {
        Dictionary<string, OtherUserServerDataInfo> infoDict;
        OtherUserServerDataInfo info;
        if (m_userDataInfoDict.TryGetValue(dataKey, out infoDict) && infoDict.TryGetValue(userId, out info))
        {
            return info;
        }
        return null;
    }

    #endregion

    /// <summary>
    /// 몬스터 습격 오늘의 버프: the passive of the weekday of today's reset (global values monsterbattle_passive_1..7,
    /// Sunday first); -1 when that day has none.
    /// </summary>
    public int GetMonsterAttackTodayPassiveID(DateTime todayResetTime)
    {
        GlobalValueData globalValue = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData;
        double[] passiveIds =
        {
            globalValue.monsterbattle_passive_1, globalValue.monsterbattle_passive_2, globalValue.monsterbattle_passive_3,
            globalValue.monsterbattle_passive_4, globalValue.monsterbattle_passive_5, globalValue.monsterbattle_passive_6,
            globalValue.monsterbattle_passive_7,
        };
        int passiveId = (int)passiveIds[(int)todayResetTime.DayOfWeek];
        return 0 != passiveId ? passiveId : -1;
    }
}
