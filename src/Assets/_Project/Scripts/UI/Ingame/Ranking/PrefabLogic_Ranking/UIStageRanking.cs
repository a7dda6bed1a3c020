/*
 * Stage ranking panel. Initialize binds a recycling vertical scroll list to the weekly score
 * entries cached by UserManager and fetches the player's own entry to show rank, score and the
 * reward band it earns. Each visible cell is filled through updateCell. A cell's button opens a
 * floating popup, aligned with that cell, showing the user's pet party, and any vertical scroll
 * closes it. While the component is enabled, a coroutine rewrites the time left until the next
 * weekly reset every frame.
 */
using SPASProtocol;
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStageRanking : MonoBehaviour {
    [SerializeField] private RectTransform m_rectTransformPetParty;
    [SerializeField] private List<GameObject> m_objectListEmptyPetPartySlot;
    [SerializeField] private List<UIPetSimpleListCell> m_simplePetSlotList;
    [SerializeField] private LoopVerticalScrollRect m_scrollRect;
    [SerializeField] private Text m_textMyRanking;
    [SerializeField] private Text m_textMyScore;
    [SerializeField] private List<UIRankingReward> m_rankingRewardList;
    [SerializeField] private Text m_textScoreName;
    [SerializeField] private Text m_textRemainingRankingResetTime;

    /// <summary>
    /// The cached list from UserManager; the scroll list's cell indices index straight into it.
    /// </summary>
    List<RankingInfo> m_stageRankingInfos;
    /// <summary>
    /// Index of the row whose pet party popup is open, or -1 for none. Initialize calls
    /// closePetPartyUI, so the starting 0 never survives initialisation.
    /// </summary>
    int m_currentSelectedPetPartyIndex = 0;
    /// <summary>
    /// Localised labels cached by Initialize and read every frame by the countdown coroutine.
    /// </summary>
    string remainigTimeString;
    string days;
    string hours;
    string minutes;
    string seconds;

    public void Initialize() {
        m_stageRankingInfos = TMonoSingleton<UserManager>.Instance.userRanking.ServerRankingInfoDict["weeklyscore_season2"];
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "StageRanking Cell";
        // A null cached list gives an empty scroll list instead of throwing on Count.
        m_scrollRect.totalCount = ((m_stageRankingInfos == null) ? 0 : m_stageRankingInfos.Count);

        m_textScoreName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_rank_beststage");

        closePetPartyUI();

        remainigTimeString = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_rank_resettime");
        days = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_days");
        hours = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_hours");
        minutes = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_minutes");
        seconds = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_seconds");

        // The reply arrives through a callback, so the own-score area may update after the cells.
        // A null entry is passed as rank 0 and score 0, which SetMyScore shows as dashes.
        TMonoSingleton<UserManager>.Instance.userRanking.GetMyRankingInfo("weeklyscore_season2", (RankingInfo myRankingInfo) => {
            long length = TMonoSingleton<UserManager>.Instance.userRanking.ServerRankingLengthDict["weeklyscore_season2"];
            if (myRankingInfo == null) {
                SetMyScore(0, 0, length);
            }
            else {
                SetMyScore(myRankingInfo.Rank, myRankingInfo.Score, length);
            }
        });

        RefillCells();
    }
    /// <summary>
    /// Rank 0 and score 0 each display '-'. CommonLogic.GetRankingReward picks the reward band from
    /// ContentsRankDataDict key 1; a null result hides every reward slot, otherwise the band's
    /// package fills the slots in order.
    /// </summary>
    public void SetMyScore(long myRank, double score, long totalUsers) {
        m_textMyRanking.text = string.Format("{0} : {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_rank"), myRank != 0 ? myRank.ToString() : "-");
        m_textMyScore.text = string.Format("{0} : {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_rank_beststage"), score != 0 ? score.ToString("0") : "-");

        ContentsRankData contentsRankingData = CommonLogic.GetRankingReward(myRank, totalUsers, TMonoSingleton<LogicDataManager>.Instance.ContentsRankDataStorage.ContentsRankDataDict[1]);

        if (contentsRankingData != null) {
            List<PackageTableTargetData> rewardList = TMonoSingleton<LogicDataManager>.Instance.PackageTableDataStorage.PackageTableDataDict[contentsRankingData.rank_reward].packageTableTargetList;

            for (int a = 0; a < m_rankingRewardList.Count; ++a) {
                if (a < rewardList.Count) {
                    m_rankingRewardList[a].SetReward((CostType)rewardList[a].type, rewardList[a].count, rewardList[a].id);
                    m_rankingRewardList[a].gameObject.SetActive(true);
                }
                else {
                    m_rankingRewardList[a].gameObject.SetActive(false);
                }
            }
        }
        else {
            for (int a = 0; a < m_rankingRewardList.Count; ++a) {
                m_rankingRewardList[a].gameObject.SetActive(false);
            }
        }
    }
    public void RefreshCells() {
        m_scrollRect.RefreshCells();
    }
    public void RefillCells(int startIndex = 0) {
        m_scrollRect.RefillCells(startIndex);
    }


    #region SuperScrollview Events

    void updateCell(GameObject cellObject, int index) {
        // Ignores requests past the end of the cached list. The two keys give UIStageRankingCell
        // its nickname lookup and that lookup's fallback.
        if (index < m_stageRankingInfos.Count) {
            UIStageRankingCell cell = cellObject.GetComponent<UIStageRankingCell>();
            cell.SetUser(index, m_stageRankingInfos[index], "defaultrankingtype_season2", "monsterattackrankingtype_season2");
            cell.SetButtonEvent(onClickPetPartyButton);
        }
    }
    /// <summary>
    /// Stops scroll inertia so the list stays still while the popup is placed on the pressed row.
    /// </summary>
    void onClickPetPartyButton(int index, GameObject cellObject) {
        m_scrollRect.StopMovement();

        // Pressing the same row again toggles the popup closed.
        if (m_currentSelectedPetPartyIndex == index) {
            closePetPartyUI();
        }
        else {
            // Only the world-space y is copied, so the popup keeps its own x and z and lines up
            // vertically with the pressed row.
            Vector3 myPosition = m_rectTransformPetParty.position;
            Vector3 cellPosition = cellObject.transform.position;
            myPosition.y = cellPosition.y;
            m_rectTransformPetParty.position = myPosition;

            m_currentSelectedPetPartyIndex = index;

            // Pet data is looked up only under the default key. When nothing is found the popup
            // stays hidden although the index is recorded, so the next press on that row just runs
            // closePetPartyUI.
            OtherUserServerDataInfo info = TMonoSingleton<UserManager>.Instance.userRanking.FindUserDataInfo("defaultrankingtype_season2", m_stageRankingInfos[index].UserID);
            if (info != null) {
                // Slot a shows pet a when the user has that many pets, and its empty placeholder
                // otherwise. Both lists share the index, so m_objectListEmptyPetPartySlot needs at
                // least as many entries as m_simplePetSlotList.
                for (int a = 0; a < m_simplePetSlotList.Count; ++a) {
                    if (a < info.decodedData.petInfos.Count) {
                        m_simplePetSlotList[a].SetPetInfo(info.decodedData.petInfos[a].dataId, info.decodedData.petInfos[a].level, info.decodedData.petInfos[a].grade, 100f, 0.7f);
                        m_simplePetSlotList[a].gameObject.SetActive(true);
                        m_objectListEmptyPetPartySlot[a].gameObject.SetActive(false);
                    }
                    else {
                        m_simplePetSlotList[a].gameObject.SetActive(false);
                        m_objectListEmptyPetPartySlot[a].gameObject.SetActive(true);
                    }
                }

                m_rectTransformPetParty.gameObject.SetActive(true);
            }
        }
    }

    #endregion SuperScrollview Events

    #region ScrollRectEvents

    Vector2 beforeScrollRect = Vector2.zero;
    /// <summary>
    /// Only a change in the vertical component closes the popup: (0, 0.5) to (0, 0.4) closes it,
    /// while a horizontal-only change keeps it.
    /// </summary>
    public void OnScrollScrollRect(Vector2 v2) {
        if (beforeScrollRect.y != v2.y) {
            beforeScrollRect = v2;
            closePetPartyUI();
        }
    }
    private void closePetPartyUI() {
        m_currentSelectedPetPartyIndex = -1;
        if (m_rectTransformPetParty.gameObject.activeSelf) {
            m_rectTransformPetParty.gameObject.SetActive(false);
        }
    }

    #endregion ScrollRectEvents

    #region Coroutine

    /// <summary>
    /// Stopping by name before starting keeps a single timer when the component is enabled again,
    /// which happens whenever UIRanking toggles it on a tab change.
    /// </summary>
    void OnEnable() {
        this.StopCoroutine("remainingRankingResetTimer");
        this.StartCoroutine("remainingRankingResetTimer");
    }
    void OnDisable() {
        this.StopCoroutine("remainingRankingResetTimer");
    }
    IEnumerator remainingRankingResetTimer() {
        // The target is fixed when the coroutine starts: the last weekly reset plus seven days. A
        // newer reset is picked up only after the component is disabled and enabled again.
        DateTime nextRankingResetTime = TMonoSingleton<ClientTimeManager>.Instance.BeforeWeeklyRankingResetTime.AddDays(7);

        while (true) {
            TimeSpan remainingTime = nextRankingResetTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            // Shows at most the two largest units. One day or more shows whole days only, so 2 d 5
            // h shows 2 days. Under a day, hours and minutes are shown, with minutes dropped when
            // that component is 0. Under an hour, minutes and seconds are shown the same way, and
            // under a minute, only seconds.
            if (remainingTime.TotalDays >= 1) {
                m_textRemainingRankingResetTime.text = String.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Days, days);
            }
            else if (remainingTime.TotalHours >= 1) {
                if (remainingTime.Minutes >= 1) {
                    m_textRemainingRankingResetTime.text = String.Format("{0} : {1}{2} {3}{4}", remainigTimeString, remainingTime.Hours, hours, remainingTime.Minutes, minutes);
                }
                else {
                    m_textRemainingRankingResetTime.text = String.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Hours, hours);
                }
            }
            else if (remainingTime.TotalMinutes >= 1) {
                if (remainingTime.Seconds >= 1) {
                    m_textRemainingRankingResetTime.text = String.Format("{0} : {1}{2} {3}{4}", remainigTimeString, remainingTime.Minutes, minutes, remainingTime.Seconds, seconds);
                }
                else {
                    m_textRemainingRankingResetTime.text = String.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Minutes, minutes);
                }
            }
            else {
                m_textRemainingRankingResetTime.text = String.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Seconds, seconds);
            }

            // Waits one frame, so the label is rewritten every frame while the component is
            // enabled.
            yield return null;
        }
    }

    #endregion Coroutine
}
