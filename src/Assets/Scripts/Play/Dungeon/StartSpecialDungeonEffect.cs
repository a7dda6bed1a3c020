/*
 * Shows a dungeon-start banner with a name and an icon, then plays one shared start animation. The
 * three Play methods differ only in how they choose the icon. Off runs the stored callback, which
 * is never cleared, and then deactivates the object.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class StartSpecialDungeonEffect : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    private Action m_taskDone;

    [SerializeField]
    private Image m_imageRewardIcon;
    [SerializeField]
    private List<Sprite> m_spriteListRewardIcon;

    [SerializeField]
    private Text m_textDungeonName;

    [SerializeField]
    private Sprite m_spriteMonsterAttack;
    [SerializeField]
    private Sprite m_spriteEventDungeon;

    public void Play(string dungeonName, CostType rewardType, Action taskDone)
    {
        m_taskDone = taskDone;

        // Reward types map to sprite list entries offset by one: a rewardType whose integer value
        // is 3 uses entry 2. Any value past the end of the list hides the icon instead of indexing
        // out of range.
        int index = ((int)rewardType - 1);
        if(index < m_spriteListRewardIcon.Count)
        {
            CommonLogic.EnableSprite(m_imageRewardIcon, m_spriteListRewardIcon[(int)rewardType - 1]);
        }
        else
        {
            CommonLogic.DisableSprite(m_imageRewardIcon);
        }

        m_textDungeonName.text = dungeonName;
        gameObject.SetActive(true);
        m_animator.Play("DungeonStart_effect", 0, 0.0f);
    }

    public void PlayMonsterAttackEffect(string dungeonName, Action taskDone)
    {
        m_taskDone = taskDone;

        CommonLogic.EnableSprite(m_imageRewardIcon, m_spriteMonsterAttack, true);
        m_textDungeonName.text = dungeonName;
        gameObject.SetActive(true);
        m_animator.Play("DungeonStart_effect", 0, 0.0f);
    }

    public void PlayEventDungeonEffect(string dungeonName, Action taskDone)
    {
        m_taskDone = taskDone;

        // Event dungeons show one fixed sprite whatever the reward.
        CommonLogic.EnableSprite(m_imageRewardIcon, m_spriteEventDungeon);
        m_textDungeonName.text = dungeonName;
        gameObject.SetActive(true);
        m_animator.Play("DungeonStart_effect", 0, 0.0f);
    }

    private IEnumerator playAnimation()
    {
        yield return null;
    }

    public void Off()
    {
        if (null != m_taskDone)
        {
            m_taskDone();
        }

        gameObject.SetActive(false);
    }
}
