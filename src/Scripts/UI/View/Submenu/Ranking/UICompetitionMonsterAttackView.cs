/*
 * Fills the monster-attack season ranking panel. Top-ranker rows come from the cached server
 * ranking list, the player's own row from an asynchronous callback, and the day's buff text from
 * the ranking data. While the view is enabled, a coroutine rewrites the countdown to the next
 * ranking reset every frame. Initialize caches the localized time labels that countdown uses, so
 * it should run before the view is shown. The buttons open a reward detail popup, or fetch the
 * full ranking before opening the ranking screen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using SPASProtocol;
using SPASUnity;
using PelbeLor.Library;

public class UICompetitionMonsterAttackView : MonoBehaviour
{
    [SerializeField] private Text m_textTodayBuffDescription;

    /// <summary>
    /// These three lists are parallel and indexed by row, with m_imageListRankerRanking's count
    /// setting the number of rows RefreshView fills.
    /// </summary>
    [SerializeField] private List<Image> m_imageListRankerRanking;
    [SerializeField] private List<Text> m_textListRankerNickname;
    [SerializeField] private List<Text> m_textListRankerScore;

    [SerializeField] private Text m_textRanking_me;
    [SerializeField] private Text m_textRankingNickname_me;
    [SerializeField] private Text m_textRankingScore_me;

    [SerializeField] private Sprite m_spriteRanking_1;
    [SerializeField] private Sprite m_spriteRanking_2;
    [SerializeField] private Sprite m_spriteRanking_3;

    [SerializeField] private Text m_textRankingRemainingTime;

    /// <summary>
    /// Localized labels cached by Initialize and combined by the countdown coroutine into text such
    /// as "label : 3" followed by the days unit.
    /// </summary>
    string remainigTimeString;
    string days;
    string hours;
    string minutes;
    string seconds;

    public void Initialize()
    {
        remainigTimeString = LogicDataManager.Instance.StringBagStorage.GetString("ui_desc_rank_resettime");
        days = LogicDataManager.Instance.StringBagStorage.GetString("ui_days");
        hours = LogicDataManager.Instance.StringBagStorage.GetString("ui_hours");
        minutes = LogicDataManager.Instance.StringBagStorage.GetString("ui_minutes");
        seconds = LogicDataManager.Instance.StringBagStorage.GetString("ui_seconds");
    }

    /// <summary>
    /// Returns the medal sprite for ranks 1 to 3 and null for any other rank.
    /// </summary>
    private Sprite getRankingSprite( long ranking )
    {
        Sprite sprite = null;

        if( ranking == 1 )
        {
            sprite = m_spriteRanking_1;
        }
        else if( ranking == 2 )
        {
            sprite = m_spriteRanking_2;
        }
        else if( ranking == 3 )
        {
            sprite = m_spriteRanking_3;
        }

        return sprite;
    }

    public void RefreshView()
    {
        var rankingData = UserManager.Instance.userRanking;
        // This season key is also passed to GetMyRankingInfo and RequestTotalRankingInfo, so the
        // three calls read the same ranking.
        List<RankingInfo> rankingInfoList = rankingData.ServerRankingInfoDict["monsterattack_season2"];

        if( rankingInfoList != null )
        {
            for( int i = 0; i < m_imageListRankerRanking.Count; ++i )
            {
                // Rows past the end of the server list show "-" placeholders, with the medal
                // picked by row position.
                if( i < rankingInfoList.Count )
                {
                    CommonLogic.EnableSprite( m_imageListRankerRanking[i], getRankingSprite(rankingInfoList[i].Rank), false );

                    m_textListRankerScore[i].text = rankingInfoList[i].Score.ToString("n0");

                    // The nickname is looked up under the monster-attack ranking type first, then
                    // the default type, and falls back to "-" if neither has the user.
                    var userData = rankingData.FindUserDataInfo("monsterattackrankingtype_season2", rankingInfoList[i].UserID);
                    if( userData != null )
                    {
                        m_textListRankerNickname[i].text = userData.decodedData.nickname;
                    }
                    else
                    {
                        userData = rankingData.FindUserDataInfo("defaultrankingtype_season2", rankingInfoList[i].UserID);
                        if( userData != null )
                        {
                            m_textListRankerNickname[i].text = userData.decodedData.nickname;
                        }
                        else
                        {
                            m_textListRankerNickname[i].text = "-"; 
                        }
                    }
                }
                else
                {
                    // Row i shows rank i + 1, so rows 0 to 2 still get the three medal sprites
                    // when the list is short.
                    CommonLogic.EnableSprite( m_imageListRankerRanking[i], getRankingSprite(i + 1), false );

                    m_textListRankerScore[i].text = "-";
                    m_textListRankerNickname[i].text = "-";
                }
            }
        }
        else
        {
            for( int i = 0; i < m_imageListRankerRanking.Count; ++i )
            {
                CommonLogic.EnableSprite( m_imageListRankerRanking[i], getRankingSprite(i + 1), false );

                m_textListRankerScore[i].text = "-";
                m_textListRankerNickname[i].text = "-";
            }
        }

        // The player's row is filled when the callback runs. A null result means the player is
        // unranked, so "-" is shown before the rank unit and as the score.
        UserManager.Instance.userRanking.GetMyRankingInfo( "monsterattack_season2", (myRankingInfo) =>
        {
            if( myRankingInfo != null )
            {
                m_textRanking_me.text = string.Format("{0}{1}", myRankingInfo.Rank, LogicDataManager.Instance.StringBagStorage.GetString("unit_rank"));
                m_textRankingNickname_me.text = SPASUnityManager.Instance.Nickname;
                m_textRankingScore_me.text = myRankingInfo.Score.ToString("n0");
            }
            else
            {
                m_textRanking_me.text = string.Format("-{0}", LogicDataManager.Instance.StringBagStorage.GetString("unit_rank"));
                m_textRankingNickname_me.text = SPASUnityManager.Instance.Nickname;
                m_textRankingScore_me.text = "-";
            }
        });

        // -1 means no buff is set for today's reset time, so the description is cleared.
        int todayPassiveID = UserManager.Instance.userRanking.GetMonsterAttackTodayPassiveID(ClientTimeManager.Instance.TodayResetTime);
        if(todayPassiveID == -1) {
            m_textTodayBuffDescription.text = string.Empty;
        } else {
            var passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[todayPassiveID];
            m_textTodayBuffDescription.text = LogicDataManager.Instance.StringBagStorage.GetString(passiveData.desc);
        }
    }

    public void OnClickRewardDetailButton()
    {
        SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill) );

        // Shows the reward table stored under key 2 of the contents rank data.
        UIManager.Instance.PopupController.DisplayRankingRewardDetailPopup( LogicDataManager.Instance.StringBagStorage.GetString("popup_title_rank_dayrewardget"), LogicDataManager.Instance.ContentsRankDataStorage.ContentsRankDataDict[2] );
    }

    public void OnClickRankingButton()
    {
        SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill) );

        // Loads the full ranking with both user-data types used for nickname lookup. On failure,
        // the message key is built from the error; an error value E gives "popup_desc_E".
        UserManager.Instance.userRanking.RequestTotalRankingInfo("monsterattack_season2", "monsterattackrankingtype_season2", "defaultrankingtype_season2",
        ( success, error ) =>
        {
            if (success)
            {
                UIManager.Instance.Open(UIType.kRanking, 1);
            }
            else
            {
                UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"),
                                                                     LogicDataManager.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), null);
            }
        }, 1, 50);
    }

    void OnEnable()
    {
        // Stopping first keeps repeated enables from running two timers. Starting by name is what
        // lets StopCoroutine with the same name find this coroutine.
        StopCoroutine("remainingRankingResetTimer");
        StartCoroutine("remainingRankingResetTimer");
    }

    void OnDisable()
    {
        StopCoroutine("remainingRankingResetTimer");
    }

    IEnumerator remainingRankingResetTimer()
    {
        // The target is computed once per start as one day after the last reset, so it is
        // recomputed only when the view is enabled again.
        DateTime nextRankingResetTime = ClientTimeManager.Instance.GetBeforeRankingResetTime(ContentsType.kMonsterAttack).AddDays(1);

        while (true)
        {
            TimeSpan remainingTime = nextRankingResetTime - ClientTimeManager.Instance.UtcTime;

            // Only the largest unit is shown when a day or more remains. For example, 1 day 5
            // hours shows "1" with the days label, 2 h 30 m shows hours and minutes, 2 h 0 m shows
            // hours only, and 5 m 20 s shows minutes and seconds.
            if (remainingTime.TotalDays >= 1)
            {
                m_textRankingRemainingTime.text = string.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Days, days);
            }
            else if (remainingTime.TotalHours >= 1)
            {
                if (remainingTime.Minutes >= 1)
                {
                    m_textRankingRemainingTime.text = string.Format("{0} : {1}{2} {3}{4}", remainigTimeString, remainingTime.Hours, hours, remainingTime.Minutes, minutes);
                }
                else
                {
                    m_textRankingRemainingTime.text = string.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Hours, hours);
                }
            }
            else if (remainingTime.TotalMinutes >= 1)
            {
                if (remainingTime.Seconds >= 1)
                {
                    m_textRankingRemainingTime.text = string.Format("{0} : {1}{2} {3}{4}", remainigTimeString, remainingTime.Minutes, minutes, remainingTime.Seconds, seconds);
                }
                else
                {
                    m_textRankingRemainingTime.text = string.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Minutes, minutes);
                }
            }
            else
            {
                // Reached when less than one minute remains, so only the seconds part is shown.
                m_textRankingRemainingTime.text = string.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Seconds, seconds);
            }

            // Yielding null resumes the loop next frame, so the text is rewritten once per frame.
            yield return null;
        }
    }
}
