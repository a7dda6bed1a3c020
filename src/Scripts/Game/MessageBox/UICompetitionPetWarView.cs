/*
 * Drives the pet battle arena panel: it lists opponents with their score, pets and fight result,
 * and shows the player's own rank and score, a countdown to the ranking reset and the ticket
 * count. Initialize must run before anything else, because it caches the localized time units,
 * wires the crystal-cost search button and groups the per-row pet cell lists that RefreshView
 * indexes. A paid search confirms through a popup, deducts crystals, queries the ranking service
 * around the player's score, and falls back to three bot opponents when none come back. The result
 * is saved and passed to SetOpponentIds, which stores it and redraws through RefreshView. A
 * coroutine started in OnEnable updates the reset countdown every frame, and Update keeps the
 * ticket text current.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using PelbeLor.Library;
using SPASProtocol;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

/// <summary>
/// 펫 결투장 MessageBox View입니다.
/// </summary>
public class UICompetitionPetWarView : MonoBehaviour
{
    [SerializeField] private Text m_textMyRank = null;
    [SerializeField] private Text m_textMyScore = null;
    /// <summary>
    /// Row-parallel lists: the nickname list's count sets how many opponent rows RefreshView draws,
    /// and the score, result and select-button lists are indexed by the same row number.
    /// </summary>
    [SerializeField] private List<Text> m_textListNickname = null;
    [SerializeField] private List<Text> m_textListScore = null;
    [SerializeField] private List<Text> m_textListResult = null;
    /// <summary>
    /// Pet cells for opponent rows 0, 1 and 2; each is paired by index with the matching empty-slot
    /// image list below.
    /// </summary>
    [SerializeField] private List<UIPetSimpleListCell> m_petList1 = null;
    [SerializeField] private List<UIPetSimpleListCell> m_petList2 = null;
    [SerializeField] private List<UIPetSimpleListCell> m_petList3 = null;
    [SerializeField] private List<Image> m_petEmptyList1 = null;
    [SerializeField] private List<Image> m_petEmptyList2 = null;
    [SerializeField] private List<Image> m_petEmptyList3 = null;
    [SerializeField] private List<Button> m_buttonListSelect = null;
    [SerializeField] private CostButton m_costButton = null;
    [SerializeField] private Text m_textRankingRemainingTime = null;
    // 도전권 관련 타이머
    [SerializeField] private Text m_textTicket = null;
    [SerializeField] private Button m_buttonPurchaseTicket = null;

    /// <summary>
    /// Localized prefix and unit suffixes cached once in Initialize, so the per-frame countdown
    /// does not look them up again.
    /// </summary>
    private string remainigTimeString;
    private string days;
    private string hours;
    private string minutes;
    private string seconds;

    /// <summary>
    /// Built in Initialize from the three serialized lists, so row i of the opponent list maps to
    /// m_petList[i] and m_petEmptyList[i].
    /// </summary>
    private List<List<UIPetSimpleListCell>> m_petList;
    private List<List<Image>> m_petEmptyList;

    /// <summary>
    /// 상대 보기 화면 표시
    /// </summary>
    public System.Action<DSClientData.UserPetWarMatchData, bool> DisplayOpponentView;


    /// <summary>
    /// Current opponent set; it is assigned by SetOpponentIds and read by RefreshView and
    /// OnClickSelectButton.
    /// </summary>
    private DSClientData.PetWarOpponentListData m_opponentListData = null;

    /// <summary>
    /// Null until UpdateDungeonTicketInfo runs; while it is null, Update draws no ticket text.
    /// </summary>
    private DSClientData.DungeonTicketInfo m_dungeonTicketInfo = null;

    /// <summary>
    /// view를 초기화합니다.
    /// </summary>
    public void Initialize()
    {
        // These strings feed remainingRankingResetTimer's format calls.
        remainigTimeString = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_rank_resettime");
        days = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_days");
        hours = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_hours");
        minutes = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_minutes");
        seconds = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_seconds");

        // The search cost shown on the button is read from global values here, and it is read
        // again at click time in onClickResearchOpponentsButton.
        m_costButton.SetButton(onClickResearchOpponentsButton);
        m_costButton.SetCost(CostType.kCrystal, TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_match_search_cost);
        m_costButton.SetName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_button_researchopponents"));

        // RefreshView reads these nested lists, so it cannot run before this method.
        m_petList = new List<List<UIPetSimpleListCell>>();
        m_petList.Add(m_petList1);
        m_petList.Add(m_petList2);
        m_petList.Add(m_petList3);

        m_petEmptyList = new List<List<Image>>();
        m_petEmptyList.Add(m_petEmptyList1);
        m_petEmptyList.Add(m_petEmptyList2);
        m_petEmptyList.Add(m_petEmptyList3);
    }

    /// <summary>
    /// 상대 검색 버튼을 클릭했을 때 불러옵니다.
    /// </summary>
    private void onClickResearchOpponentsButton()
    {
        // Opens a crystal confirmation popup; the gold cost is passed as hidden with zero, and
        // only the crystal amount is shown.
        double cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_match_search_cost;

        PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
        popupViewDelegate.ButtonClicked += (index) =>
        {
            // Only button index 1 proceeds; any other index closes without spending.
            if (index == 1)
            {
                if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kCrystal, cost))
                {
                    // The crystals are deducted locally first, and the same negative amount is
                    // then passed to ChangeCost with a description. The search starts only after
                    // both calls.
                    TMonoSingleton<UserManager>.Instance.AddCost(CostType.kCrystal, -cost);
                    var costData = new ConsumeCostData
                    {
                        type = CostType.kCrystal,
                        cost = -cost,
                        description = "펫 결투장 상대 갱신",
                        option = string.Empty
                    };
                    TMonoSingleton<UserManager>.Instance.ChangeCost(costData);

                    researchOpponents();
                }
                else
                {
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                }
            }
        };

        TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_use"),
           TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_petwarresearchopponents"),
            false, CostType.kGold, 0,
            true, CostType.kCrystal, cost,
            popupViewDelegate);
    }

    /// <summary>
    /// 매칭된 상대 정보를 불러옵니다.
    /// </summary>
    private void researchOpponents()
    {
        // The player's current score centres the search window; when no ranking info exists, the
        // configured default pvp score is used instead.
        TMonoSingleton<UserManager>.Instance.userRanking.GetMyRankingInfo("petwar_season2", (myRankingInfo) =>
        {
            double score = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_default;
            double myScore = myRankingInfo != null ? myRankingInfo.Score : score;
            double range = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_match_score_range;
            double rangeAdd = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_match_score_range_add;
            int maxcount = 5;
            int resultMaxLimit = 3;

            // The window spans the score plus or minus the configured range. For example, a score
            // of 1000 with a range of 200 searches from 800 to 1200. Math.Abs keeps the lower
            // bound non-negative.
            double scoreMinRange = System.Math.Abs(myScore - range);
            double scoreMaxRange = myScore + range;

            TMonoSingleton<UserManager>.Instance.userRanking.RequestOpponents("petwar_season2", scoreMinRange, scoreMaxRange, rangeAdd, maxcount, resultMaxLimit, (success, opponents, error) =>
            {
                // A kNotEnoughSearchResults error is still treated as usable. Whatever opponents
                // came back are used, and an empty result falls through to the bot branch.
                if (success || error == RequestErrorType.kNotEnoughSearchResults)
                {

                    var petWarOpponentListData = new DSClientData.PetWarOpponentListData();
                    petWarOpponentListData.matchingTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

                    // Each real opponent is stamped with the current UTC time and starts with a
                    // Noting flag, which RefreshView reads as "not yet fought".
                    if (opponents != null && opponents.Count > 0)
                    {
                        // 상대들이 매칭된 경우
                        var foughtFlagList = new List<MatchingResultType>();

                        for (int i = 0; i < opponents.Count; i++)
                        {
                            DSClientData.UserPetWarMatchData matchData = new DSClientData.UserPetWarMatchData(opponents[i]);
                            matchData.time = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                            petWarOpponentListData.matchDataList.Add(matchData);
                            foughtFlagList.Add(MatchingResultType.Noting);
                        }

                        petWarOpponentListData.foughtFlagList = foughtFlagList;
                        petWarOpponentListData.isBot = false;
                    }
                    else
                    {
                        // 상대들이 매칭되지 않은 경우
                        var foughtFlagList = new List<MatchingResultType>();

                        // Bot indices are 1-based and wrap around the bot table. With 10 bots and
                        // a random start of 9 (Unity's int Range excludes its upper bound), the
                        // indices are (9%10)+1 = 10, (10%10)+1 = 1 and (11%10)+1 = 2.
                        int maxBotNumber = TMonoSingleton<LogicDataManager>.Instance.PetWarBotDataStorage.PetWarBotDataDict.Count;
                        int randomStageNumber = UnityEngine.Random.Range(1, maxBotNumber);

                        for (int i = 0; i < 3; i++)
                        {
                            int botIndex = (randomStageNumber + i) % maxBotNumber + 1;
                            petWarOpponentListData.matchDataList.Add(CommonLogic.GenerateBotData(botIndex));
                            foughtFlagList.Add(MatchingResultType.Noting);
                        }

                        petWarOpponentListData.foughtFlagList = foughtFlagList;
                        petWarOpponentListData.isBot = true;
                    }

                    // The list is persisted before it is displayed, so the same opponents can be
                    // restored later through SetOpponentIds.
                    ClientSaveData.SavePetWarOpponentListData(petWarOpponentListData);

                    SetOpponentIds(petWarOpponentListData);
                }
                else
                {
                    // The alert text key is built from the error enum's name, so every error value
                    // needs a matching "popup_desc_" string.
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString($"popup_desc_{error.ToString()}"));
                }
            });
        });
    }

    /// <summary>
    /// 상대 정보를 확인하고 Update.
    /// </summary>
    /// <param name="opponentListData"></param>
    public void SetOpponentIds(DSClientData.PetWarOpponentListData opponentListData)
    {
        // Replaces the whole opponent set and redraws immediately.
        m_opponentListData = opponentListData;
        RefreshView();
    }

    /// <summary>
    /// 펫 결투장 선택 버튼을 클릭했을 때 불러옵니다.
    /// </summary>
    public void OnClickSelectButton(int index)
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));


        // Raises DisplayOpponentView only when it has a subscriber and the index falls inside the
        // current match list. The isBot flag travels with the match data.
        if (DisplayOpponentView != null && index >= 0 && index < m_opponentListData.matchDataList.Count)
        {
            DisplayOpponentView(m_opponentListData.matchDataList[index], m_opponentListData.isBot);
        }
    }

    /// <summary>
    /// Redraws every opponent row from m_opponentListData, reloads the ticket info that Update
    /// uses, and then requests the player's own ranking.
    /// </summary>
    public void RefreshView()
    {
        UpdateDungeonTicketInfo();

        var petValueDict = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_party_value_pet;
        for (int i = 0; i < m_textListNickname.Count; i++)
        {               
            // A row is filled only when match data exists at that index with a non-empty userId;
            // otherwise it gets "-" placeholders and no select button.
            if (m_opponentListData.matchDataList != null && (i < m_opponentListData.matchDataList.Count) && !string.IsNullOrEmpty(m_opponentListData.matchDataList[i].userId))
            {
                DSClientData.UserPetWarMatchData matchData = m_opponentListData.matchDataList[i];
                m_textListNickname[i].text = matchData.decodedData.nickname;
                // The result text reads "defeat" for any flag other than Victory. The next line
                // hides the label while the flag is Noting, so "defeat" appears only for fought,
                // non-winning rows.
                m_textListResult[i].text = m_opponentListData.foughtFlagList[i] != MatchingResultType.Victory ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_defeat") : TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_win");
                m_textListResult[i].gameObject.SetActive(m_opponentListData.foughtFlagList[i] != MatchingResultType.Noting);
                // The select button appears only for opponents not yet fought, which prevents a
                // second challenge against the same row.
                m_buttonListSelect[i].gameObject.SetActive(m_opponentListData.foughtFlagList[i] == MatchingResultType.Noting);
                m_textListScore[i].text = matchData.score.ToString("n0");
                for (int j = 0; j < m_petList[i].Count; j++)
                {
                    // A dataId of 0, or a slot beyond the opponent's pet count, is drawn as an
                    // empty placeholder image instead of a pet cell.
                    if (j < matchData.decodedData.petInfos.Count && matchData.decodedData.petInfos[j].dataId != 0)
                    {
                        m_petList[i][j].SetPetInfo(matchData.decodedData.petInfos[j].dataId, matchData.decodedData.petInfos[j].level, 
                            matchData.decodedData.petInfos[j].grade, 82, .6f);
                        m_petList[i][j].gameObject.SetActive(true);
                        m_petEmptyList[i][j].gameObject.SetActive(false);
                    }
                    else
                    {
                        m_petList[i][j].gameObject.SetActive(false);
                        m_petEmptyList[i][j].gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // Clears all pet slots for rows without an opponent, so cells from an earlier,
                // longer list do not linger.
                for (int j = 0; j < m_petList[i].Count; j++)
                {
                    m_petList[i][j].gameObject.SetActive(false);
                    m_petEmptyList[i][j].gameObject.SetActive(true);
                }

                m_textListNickname[i].text = "-";
                m_textListScore[i].text = "-";
                m_textListResult[i].gameObject.SetActive(false);
                m_buttonListSelect[i].gameObject.SetActive(false);
            }
        }

        setMyRankingInfo();
    }
    /// <summary>
    /// 랭킹 정보를 검색해서 불러옵니다.
    /// </summary>
    private void setMyRankingInfo()
    {
        var petValueDict = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_party_value_pet;
        // The labels are reset to "-" before the request. If no ranking info comes back, the
        // placeholders stay rather than showing stale values.
        m_textMyRank.text = "-";
        m_textMyScore.text = "-";
        // The request's success flag is not checked. In every case the callback then reads the
        // stored info through GetMyRankingInfo and updates only when that info is non-null.
        TMonoSingleton<UserManager>.Instance.userRanking.RequestMyRanking("petwar_season2", false, (success, userRankingList, error) =>
        {
            TMonoSingleton<UserManager>.Instance.userRanking.GetMyRankingInfo("petwar_season2", (myRankingInfo) =>
            {
                if (myRankingInfo != null)
                {
                    m_textMyRank.text = myRankingInfo.Rank.ToString();
                    m_textMyScore.text = myRankingInfo.Score.ToString("n0");
                }
            });
        });
    }

    /// <summary>
    /// 보상 정보 버튼을 클릭했을 때 정보를 표시합니다.
    /// </summary>
    public void OnClickRewardDetailButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // Opens the daily reward popup with the contents-rank entry keyed 3.
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayRankingRewardDetailPopup(
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_rank_dayrewardget"),
            TMonoSingleton<LogicDataManager>.Instance.ContentsRankDataStorage.ContentsRankDataDict[3]);
    }

    /// <summary>
    /// 랭킹 버튼을 클릭했을 때 불러옵니다.
    /// </summary>
    public void OnClickRankingButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Ranking data is fetched first, and the ranking UI opens only when the request succeeds.
        // A failure shows the error-keyed alert instead.
        TMonoSingleton<UserManager>.Instance.userRanking.RequestTotalRankingInfo("petwar_season2", "petwarrankingtype_season2", "defaultrankingtype_season2", (success, error) =>
        {
            if (success)
            {
                TMonoSingleton<UIManager>.Instance.Open(UIType.kRanking, 2);
            }
            else
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString($"popup_desc_{error.ToString()}"));
            }
        }, 1, 50);
    }

    private void OnEnable()
    {
        // Stopping before starting guarantees a single countdown after repeated enables. The
        // string overloads are used because Unity's StopCoroutine(string) stops only coroutines
        // that were started by name.
        StopCoroutine("remainingRankingResetTimer");
        StartCoroutine("remainingRankingResetTimer");
    }

    private void OnDisable()
    {
        StopCoroutine("remainingRankingResetTimer");
    }

    /// <summary>
    /// 랭킹 초기화 시간을 체크합니다.
    /// </summary>
    IEnumerator remainingRankingResetTimer()
    {
        // The target is computed once per enable as the previous reset time plus one day, so it
        // moves only when the view is re-enabled.
        DateTime nextRankingResetTime = TMonoSingleton<ClientTimeManager>.Instance.GetBeforeRankingResetTime(ContentsType.kPetWar).AddDays(1);

        while (true)
        {
            TimeSpan remainingTime = nextRankingResetTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

            // The display uses the largest unit present, with the lower unit added only when it is
            // non-zero. For example, 1 day 3 hours shows days only, 2 h 15 m shows "2h 15m", and 2
            // h 0 m shows "2h".
            if (remainingTime.TotalDays >= 1)
            {
                m_textRankingRemainingTime.text = string.Format("{0} : {1}{2}", 
                remainigTimeString, remainingTime.Days, days);
            }
            else if(remainingTime.TotalHours >= 1)
            {
                if (remainingTime.Minutes >= 1)
                {
                    m_textRankingRemainingTime.text = string.Format("{0} : {1}{2} {3}{4}",
                    remainigTimeString, remainingTime.Hours, hours, remainingTime.Minutes, minutes);
                }
                else
                {
                    m_textRankingRemainingTime.text = string.Format("{0} : {1}{2}",
                    remainigTimeString, remainingTime.Hours, hours);
                }
            }
            else if(remainingTime.TotalMinutes >= 1)

            {
                if (remainingTime.Seconds >= 1)
                {
                    m_textRankingRemainingTime.text = string.Format("{0} : {1}{2} {3}{4}",
                    remainigTimeString, remainingTime.Minutes, minutes, remainingTime.Seconds, seconds);
                }
                else
                {
                    m_textRankingRemainingTime.text = string.Format("{0} : {1}{2}",
                    remainigTimeString, remainingTime.Minutes, minutes);
                }
            }
            else
            {
                m_textRankingRemainingTime.text = string.Format("{0} : {1}{2}",
                remainigTimeString, remainingTime.Seconds, seconds);
            }

            // Yields one frame, so the label refreshes every frame while the object is enabled.
            yield return null;
        }
    }

    // 도전권 지급 타이머
    public void UpdateDungeonTicketInfo()
    {
        // Refreshed by RefreshView; Update also reloads it whenever the charge time passes.
        m_dungeonTicketInfo = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(DungeonType.kPet);
    }

    private void Update()
    {
        if (m_dungeonTicketInfo != null)
        {
            TimeSpan chargeRemainTime = m_dungeonTicketInfo.nextChargeTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

            // Once the next charge time has passed, fresh ticket info is fetched from UserManager.
            // The remaining time is then recomputed against the new charge time before it is
            // drawn.
            if (chargeRemainTime.TotalSeconds <= 0)
            {
                m_dungeonTicketInfo = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(DungeonType.kPet);
            }

            chargeRemainTime = m_dungeonTicketInfo.nextChargeTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
            // The maximum is fetched each frame and cast to int before comparison.
            setTicketText(m_dungeonTicketInfo.current, (int)TMonoSingleton<UserManager>.Instance.GetTicketMaxCount(DungeonType.kPet), chargeRemainTime);
        }
    }

    private void setTicketText(int current, int max, TimeSpan remainingTime)
    {
        // The countdown appears only while tickets are below the maximum. It uses the Hours,
        // Minutes and Seconds components, so 1 h 5 m 9 s shows as "(01:05:09)".
        if (current < max)
        {
            m_textTicket.text = string.Format("{0} {1}/{2} ({3:00}:{4:00}:{5:00})", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_ticketcount"),
                current, max, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
        else
        {
            m_textTicket.text = string.Format("{0} {1}/{2}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_ticketcount"),
                current, max);
        }

        // The purchase button shows under the same condition as the countdown, only while current
        // is below max.
        m_buttonPurchaseTicket.gameObject.SetActive(current < max);
    }
}
