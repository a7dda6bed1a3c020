/*
 * One entry in the dungeon list, drawn as unlocked or locked. SetBattleTotalListData stores the
 * entry, loads its icon, and then calls EnableCell. The unlock condition is that the user's last
 * cleared normal dungeon level is at least the entry's dungeon_open_value. EnableCell sets the
 * join button, icon, materials, text color, overlay panel and name text to match that state.
 * JoinButtonClicked passes the stored entry to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using PelbeLor.Library;

public class UIDungeonListCell : MonoBehaviour
{
    [SerializeField]
    Image m_imageDungeonIcon;

    [SerializeField]
    List<Sprite> m_spriteEnableIcon;

    [SerializeField]
    Sprite m_spriteEventIcon;

    [SerializeField]
    Image m_imageBackground;

    [SerializeField]
    Sprite m_spriteEnableBackground;

    [SerializeField]
    Text m_textDungeonName;

    [SerializeField]
    Color m_colorEnableText;

    [SerializeField]
    Color m_colorDisableText;

    [SerializeField]
    Button m_buttonJoin;

    [SerializeField]
    Material m_materialGrayScale;

    [SerializeField]
    Image m_imageDisablePanel;

    Action<BattleTotalListData> m_joinAction;
    BattleTotalListData m_battleTotalListData;

    public void SetJoinEvent(Action<BattleTotalListData> joinAction)
    {
        m_joinAction = joinAction;
    }

    public void EnableCell(bool condition)
    {
        // This toggles the Button component itself rather than its interactable flag.
        m_buttonJoin.enabled = condition;
        if (m_battleTotalListData != null)
        {
            int dungeonIndex = m_battleTotalListData.dungeon_type;
            CommonLogic.EnableSprite(m_imageDungeonIcon, getEnableDungeonIconSprite(dungeonIndex), true);
			if (condition)
            {
                m_imageDungeonIcon.material = null;
                m_imageBackground.material = null;
                m_textDungeonName.color = m_colorEnableText;
                m_imageDisablePanel.enabled = false;
            }
            else
            {
				m_imageDungeonIcon.material = m_materialGrayScale;
                m_imageBackground.material = m_materialGrayScale;
                m_textDungeonName.color= m_colorDisableText;
				m_imageDisablePanel.enabled = true;
            }

            if (condition)
            {
                m_textDungeonName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_battleTotalListData.dungeon_name);
            }
            else
            {
                // A locked entry adds a second line with the unlock stage. With dungeon_open_value
                // 30, this reads "Name\n(<stage> 30 <clear>)".
                m_textDungeonName.text = string.Format("{0}\n({1} {2} {3})",
                                                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_battleTotalListData.dungeon_name),
                                                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_stage"),
                                                    m_battleTotalListData.dungeon_open_value,
                                                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_clear"));
            }
        }
        else
        {
            // With no entry bound, index 0 maps to the event icon through
            // getEnableDungeonIconSprite, the overlay is shown and the name is blank.
            CommonLogic.EnableSprite(m_imageDungeonIcon, getEnableDungeonIconSprite(0), true);
            m_imageDisablePanel.enabled = true;
            m_textDungeonName.color = m_colorDisableText;
            m_textDungeonName.text = string.Empty;
        }
    }

    /// <summary>
    /// Dungeon type minus two indexes the sprite list, so type 2 uses element 0. Any out-of-range
    /// result, including types 0 and 1, returns the event icon.
    /// </summary>
    Sprite getEnableDungeonIconSprite(int dungeonIndex)
    {
        int spriteIndex = dungeonIndex - 2;
        if(spriteIndex >= 0 && spriteIndex < m_spriteEnableIcon.Count)
        {
            return m_spriteEnableIcon[spriteIndex];
        }
        else
        {
            return m_spriteEventIcon;
        }
    }

    public void SetBattleTotalListData(BattleTotalListData battleTotalListData)
    {
        m_battleTotalListData = battleTotalListData;

        setDungeonIcon(battleTotalListData.dungeon_icon);

        // The entry must be stored before EnableCell runs, because EnableCell reads
        // m_battleTotalListData.
        EnableCell(TMonoSingleton<UserManager>.Instance.LastClearNormalDungeonLevel >= battleTotalListData.dungeon_open_value);
    }

    void setDungeonIcon(string iconName)
    {
        m_imageDungeonIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", iconName));
    }

    public void JoinButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if(m_joinAction != null)
        {
            m_joinAction(m_battleTotalListData);
        }
    }
}
