/*
 * Renders one row of the stage ranking list for a given entry and reports button presses back to
 * the list with its index and game object.
 */
using SPASProtocol;
using SPASUnity;
using PelbeLor.Library;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStageRankingCell : MonoBehaviour {
    [SerializeField] private Text m_textRanking;
    [SerializeField] private Image m_imageRanking;
    [SerializeField] private List<Sprite> m_spriteListRanking;

    [SerializeField] private Image m_imageBackground;
    [SerializeField] private Sprite m_spriteBackground1;
    [SerializeField] private Sprite m_spriteBackground2;
    [SerializeField] private Sprite m_spriteBackgroundMyRank;

    [SerializeField] private Text m_textNickname;
    [SerializeField] private Text m_textScore;

    [SerializeField] private GameObject m_objectButton;

    [SerializeField] Color m_colorNickname_MyRank;
    [SerializeField] Color m_colorNickname_OtherRank;
    [SerializeField] Color m_colorScore_MyRank;
    [SerializeField] Color m_colorScore_OtherRank;

    Action<int, GameObject> m_buttonClicked;
    int m_index;
    RankingInfo m_info;
    string m_userPublicDataKey;

    public void SetButtonEvent(Action<int, GameObject> buttonEvent) {
        m_buttonClicked = buttonEvent;
    }
    /// <summary>
    /// A row whose user id matches the local player gets the my-rank colours and background. Other
    /// rows alternate backgrounds by index, with odd indices using the second sprite. The rank text
    /// takes the nickname colours.
    /// </summary>
    public void SetUser(int index, RankingInfo info, string userPublicDataKey, string tempUserPublicDataKey) {
        m_index = index;
        m_info = info;
        m_userPublicDataKey = userPublicDataKey;

        bool isMyRank = (info.UserID == PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.UserID);
        m_textRanking.color = !isMyRank ? m_colorNickname_OtherRank : m_colorNickname_MyRank;
        m_textNickname.color = !isMyRank ? m_colorNickname_OtherRank : m_colorNickname_MyRank;
        m_textScore.color = !isMyRank ? m_colorScore_OtherRank : m_colorScore_MyRank;

        if (isMyRank) {
            m_imageBackground.sprite = m_spriteBackgroundMyRank;
        }
        else {
            m_imageBackground.sprite = (index % 2 != 0) ? m_spriteBackground2 : m_spriteBackground1;
        }

        // Rank r uses sprite r - 1 while that falls inside the list. With three sprites, ranks 1
        // to 3 get images and rank 4 shows the text 4.
        if (info.Rank - 1 < m_spriteListRanking.Count) {
            m_textRanking.enabled = false;
            m_imageRanking.sprite = m_spriteListRanking[(int)info.Rank - 1];
            m_imageRanking.enabled = true;
        }
        else {
            m_imageRanking.enabled = false;
            m_textRanking.text = info.Rank.ToString();
            m_textRanking.enabled = true;
        }

        OtherUserServerDataInfo userDataInfo = TMonoSingleton<UserManager>.Instance.userRanking.FindUserDataInfo(m_userPublicDataKey, info.UserID);
        m_textScore.text = info.Score.ToString("n0");

        // Falls back to tempUserPublicDataKey when the first key has no data, and with neither the
        // nickname shows '-'. The pet party button appears only for other players whose data was
        // found under either key.
        if (userDataInfo == null) {
            userDataInfo = TMonoSingleton<UserManager>.Instance.userRanking.FindUserDataInfo(tempUserPublicDataKey, info.UserID);

            if (userDataInfo == null) {
                m_textNickname.text = "-";
            }
            else {
                m_textNickname.text = userDataInfo.decodedData.nickname;
            }
            m_objectButton.SetActive(!isMyRank && (null != userDataInfo));
        }
        else {
            m_textNickname.text = userDataInfo.decodedData.nickname;
            m_objectButton.SetActive(!isMyRank && (null != userDataInfo));
        }
    }
    /// <summary>
    /// Passes the stored index and this row's object, which the list uses to place its popup.
    /// </summary>
    public void OnClickButton() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if (m_buttonClicked != null) {
            m_buttonClicked(m_index, gameObject);
        }
    }
}
