/*
 * Fills the pet war lobby panel with the player's and the opponent's rank, party power and score,
 * the win reward and the ticket counter. SetView shows the opponent's pets and figures from the
 * match data. RefreshView reloads the ticket info and the player's ranking, and the ranking
 * callback computes the reward from whichever match data SetView last stored. Update redraws the
 * ticket text every frame and fetches new ticket info once the charge time has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DSClientData;
using SPASProtocol;
using PelbeLor.Library;

public class UIPetWarOpponentView : MonoBehaviour
{
    [SerializeField] private Text m_textMyRank;
    [SerializeField] private Text m_textMyPower;
    [SerializeField] private Text m_textMyScore;

    [SerializeField] private Text m_textOpponentRank;
    [SerializeField] private Text m_textOpponentPower;
    [SerializeField] private Text m_textOpponentScore;

    [SerializeField] private List<UIPetSimpleListCell> m_petList;
    /// <summary>
    /// Paired with m_petList by index, so it must be at least as long.
    /// </summary>
    [SerializeField] private List<Image> m_petEmptyList;

    [SerializeField] private Text m_textRewardScore;

    [SerializeField] private Text m_textTicket;
    [SerializeField] private Button m_buttonPurchaseTicket;

    /// <summary>
    /// Null when no opponent is set. In that case the opponent fields and the reward text show "-".
    /// </summary>
    private UserPetWarMatchData m_matchData;
    private bool m_isBot;
    private DungeonTicketInfo m_dungeonTicketInfo;

    public UserPetWarMatchData GetCurrentMatchData()
    {
        return m_matchData;
    }

    public bool CheckCurrentOpponentIsBot()
    {
        return m_isBot;
    }

    public void SetView(bool isBot, UserPetWarMatchData matchData, RankingInfo opponentRankingInfo)
    {
        m_isBot = isBot;
        m_matchData = matchData;
        var valueDict = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_party_value_pet;

        // 상대방 파티
        double maxPartyPower = 0;
        if (matchData != null)
        {
            for (int i = 0; i < m_petList.Count; i++)
            {
                // A dataId of 0, or an index beyond the opponent's pet list, leaves that slot
                // showing its empty image.
                if (i < matchData.decodedData.petInfos.Count && matchData.decodedData.petInfos[i].dataId != 0)
                {
                    m_petList[i].SetPetInfo(matchData.decodedData.petInfos[i].dataId, matchData.decodedData.petInfos[i].level, matchData.decodedData.petInfos[i].grade, 100, 0.7f);
                    m_petList[i].gameObject.SetActive(true);
                    m_petEmptyList[i].gameObject.SetActive(false);

                    // Power is the highest (grade value + level) among the pets, not their sum.
                    // For example, 300 + 20 = 320 and 250 + 40 = 290 displays 320.
                    double partyPower = valueDict[matchData.decodedData.petInfos[i].grade] + matchData.decodedData.petInfos[i].level;
                    maxPartyPower = System.Math.Max(partyPower, maxPartyPower);
                }
                else
                {
                    m_petList[i].gameObject.SetActive(false);
                    m_petEmptyList[i].gameObject.SetActive(true);
                }
            }

            m_textOpponentPower.text = maxPartyPower.ToString("n0");
            m_textOpponentScore.text = matchData.score.ToString("n0");
            m_textOpponentRank.text = matchData.rank.ToString();
        }
        else
        {
            for (int i = 0; i < m_petList.Count; i++)
            {
                m_petList[i].gameObject.SetActive(false);
                m_petEmptyList[i].gameObject.SetActive(true);
            }
            m_textOpponentPower.text = "-";
            m_textOpponentScore.text = "-";
            m_textOpponentRank.text = "-";
        }
    }

    public void RefreshView()
    {
        UpdateDungeonTicketInfo();
        setMyRankingInfo();
    }

    private void setMyRankingInfo()
    {
        var valueDict = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_party_value_pet;
        // The entries in creatureIds are looked up as pets.
        var partyMembers = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kPet].creatureIds;
        double maxPartyPower = 0;
        for (int i = 0; i < partyMembers.Count ; i++)
        {
            // The first party entry is left out of the power calculation.
            if (i == 0)
                continue;

            var pet = TMonoSingleton<UserManager>.Instance.userPet.FindPet(partyMembers[i]);
            // Ids with no matching pet are skipped, so an empty party shows a power of 0.
            if (pet != null)
            { 
                double partyPower = valueDict[pet.grade] + pet.level;
                maxPartyPower = System.Math.Max(partyPower, maxPartyPower);
            }
        }
        // These placeholders stay until the ranking callback fills them in.
        m_textMyRank.text = "-";
        m_textMyPower.text = maxPartyPower.ToString("n0");
        m_textMyScore.text = "-";
        TMonoSingleton<UserManager>.Instance.userRanking.GetMyRankingInfo("petwar_season2", myRankingInfo =>
        {
            // Without ranking info, the default score stands in as the player's score.
            var pvpDefaultScore = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_default;
            if (myRankingInfo != null)
            {
                pvpDefaultScore = myRankingInfo.Score;
                m_textMyRank.text = myRankingInfo.Rank.ToString();
                m_textMyScore.text = myRankingInfo.Score.ToString("n0");
            }

            var atkDefVictoryScore = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_atk_victory_default;
            var addPersentMax = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_victory_add;
            var rewardScoreMin = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_victory_min;
            var scoreDelta = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_victory_range;

            if (m_matchData == null)
            {
                m_textRewardScore.text = "-";
                return;
            }

            // The reward is the base plus the score gap divided by the range, capped, cut toward
            // zero and floored at the minimum. For example, opponent 1500, player 1200 and range
            // 100 give 3; with a cap of 5 and a base of 20 that is 23. A gap of -200 gives 18
            // unless the minimum is higher.
            double atkApplyScore = (m_matchData.score - pvpDefaultScore) / (double)scoreDelta;
            atkApplyScore = System.Math.Min(atkApplyScore, addPersentMax);
            double rewardScore = atkDefVictoryScore + (long)atkApplyScore;
            // 최소값에 의한 처리
            rewardScore = System.Math.Max(rewardScore, rewardScoreMin);

            m_textRewardScore.text = string.Format("{0} {1}",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_description_petwarwinreward"),
                (int)rewardScore);
        });
    }

    public void OnClickRewardDetailButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayRankingRewardDetailPopup(
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_rank_dayrewardget"),
            TMonoSingleton<LogicDataManager>.Instance.ContentsRankDataStorage.ContentsRankDataDict[(int)ContentsType.kPetWar]);
    }

    public void OnClickRankingButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        TMonoSingleton<UserManager>.Instance.userRanking.RequestTotalRankingInfo(
            "petwar_season2",
            "petwarrankingtype_season2",
            "defaultrankingtype_season2",
            (success, error) =>
            {
                if (success)
                {
                    TMonoSingleton<UIManager>.Instance.Open(UIType.kRanking, 2, false);
                }
                else
                {
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())));
                }
            },
            1,
            50);
    }

    /// <summary>
    /// 던전 티켓 개수 및 다음 충전 시간 정보를 업데이트한다.
    /// </summary>
    public void UpdateDungeonTicketInfo()
    {
        m_dungeonTicketInfo = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(DungeonType.kPet);
    }

    void Update()
    {
        if (m_dungeonTicketInfo != null)
        {
            // Once the charge time has passed, the info is fetched again each frame until the new
            // charge time lies in the future.
            if ((m_dungeonTicketInfo.nextChargeTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime).TotalSeconds <= 0)
            {
                m_dungeonTicketInfo = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(DungeonType.kPet);
            }

            this.setTicketText(
                m_dungeonTicketInfo.current,
                (int)TMonoSingleton<UserManager>.Instance.GetTicketMaxCount(DungeonType.kPet),
                m_dungeonTicketInfo.nextChargeTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime);
        }
    }

    private void setTicketText(int current, int max, System.TimeSpan remainingTime)
    {
        if (current < max)
        {
            // Only hours, minutes and seconds are shown, so the days part of the remaining time is
            // left out. A sample result is "label 2/5 (00:12:07)".
            m_textTicket.text = string.Format("{0} {1}/{2} ({3:00}:{4:00}:{5:00})",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_ticketcount"),
                current,
                max,
                remainingTime.Hours,
                remainingTime.Minutes,
                remainingTime.Seconds);
        }
        else
        {
            m_textTicket.text = string.Format("{0} {1}/{2}        ",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_ticketcount"),
                current,
                max);
        }

        // The purchase button appears only while the tickets are below the maximum.
        m_buttonPurchaseTicket.gameObject.SetActive(current < max);
    }
}
