/*
 * One row of the dungeon stage list. UIDungeonDetail calls EnableCell, SetBattleTotalData,
 * SetJoinEvent and SetRaidEvent each time the scroll list binds this cell. Because cells are
 * reused, every displayed part is rewritten on each bind. SetBattleTotalData fills the background,
 * icon, adjusted reward, passive, stage name and button visibility. It also keeps the stage row
 * and index so the join and raid buttons can hand them back to the stored callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using PelbeLor.Library;

public class UIDungeonDetailCell : MonoBehaviour
{
    [SerializeField]
    Image m_imageDungeonIcon;

    [SerializeField]
    Image m_imageBackground;

    [SerializeField]
    Button m_buttonJoin;

    [SerializeField]
    Sprite m_spriteEnableButtonJoin;

    [SerializeField]
    Sprite m_spriteDisableButtonJoin;
    
    [SerializeField]
    Button m_buttonRaid;

    [SerializeField]
    Text m_textDungeonName;

    [SerializeField]
    Text m_textDungeonLevel;

    [SerializeField]
    Text m_textRewardCount;

    [SerializeField]
    Image m_imageDungeonReward;

    [SerializeField]
    Text m_textRewardDescription;

    [SerializeField]
    List<Sprite> m_spriteListCost;

    [SerializeField]
    Image m_imagePassiveIcon;

    [SerializeField]
    Text m_textPassiveDesc;

    [SerializeField]
    Sprite m_spriteEnableJoinButton;

    [SerializeField]
    Sprite m_spriteEnableRaidButton;

    [SerializeField]
    Sprite m_SpriteDisableRaidButton;

    Action<BattleTotalData, int> m_joinAction;
    Action<BattleTotalData, int> m_raidAction;
    /// <summary>
    /// Stage row bound to this cell. It is returned to the callbacks and is also read by
    /// setDungeonLevel.
    /// </summary>
    BattleTotalData m_battleTotalData;
    /// <summary>
    /// Zero-based position in the list; the displayed stage number is this plus one.
    /// </summary>
    int m_index;

    public void SetJoinEvent(Action<BattleTotalData, int> joinAction)
    {
        m_joinAction = joinAction;
    }

    public void SetRaidEvent(Action<BattleTotalData, int> raidAction)
    {
        m_raidAction = raidAction;
    }

    /// <summary>
    /// Sets both the interactable state and the button sprite, so a day-locked stage looks and acts
    /// disabled while staying visible.
    /// </summary>
    public void EnableCell(bool enable)
    {
        m_buttonJoin.interactable = enable;
        CommonLogic.EnableSprite(m_buttonJoin.image, (enable) ? m_spriteEnableJoinButton : m_spriteDisableButtonJoin);
    }

    public void SetBattleTotalData(
        BattleTotalListData listData, 
        BattleTotalData battleTotalData, 
        int index, 
        BigInteger userAttack, 
        BigInteger userHealth,
        int openLevel, 
        Sprite background)
    {
        m_imageBackground.sprite = background;
        m_battleTotalData = battleTotalData;
        // The row is stored before setDungeonLevel runs, because that method reads
        // m_battleTotalData.
        m_index = index;

        setDungeonIcon(listData.dungeon_icon);
        DungeonType dungeonType = (DungeonType)listData.dungeon_type;
        setDungeonLevel(userAttack, userHealth, dungeonType, index + 1);

        CostType rewardCostType = (CostType)battleTotalData.clear_cost_type;
        double rewardCost = battleTotalData.clear_cost;
        // Reward = clear_cost × (1 + rate bonus) + flat bonus, both bonuses coming from the player
        // for this dungeon type. For example, 100 × (1 + 0.2) + 5 = 125.
        rewardCost = rewardCost * (1 + TMonoSingleton<UserManager>.Instance.userPlayer.GetAdjustRewardDungeonClearRateValue(dungeonType)) + TMonoSingleton<UserManager>.Instance.userPlayer.GetAdjustRewardDungeonClearValue(dungeonType);

        if(dungeonType == DungeonType.kEvent)
        {
            // 이벤트 던전은 Pet 만 따로 텍스트 출력. 재화는 기존 시스템과 같음.
            if(rewardCostType == CostType.kPet)
            {
                m_imageDungeonReward.enabled = false;
                m_textRewardCount.enabled = false;
                // The pet reward text formats the raw clear_cost, not the adjusted rewardCost.
                m_textRewardDescription.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_eventdungeon_reward_pet"), battleTotalData.clear_cost);
                m_textRewardDescription.enabled = true;
            }
            else if((int)rewardCostType <= (int)CostType.kSoulStone)        // 재화
            {
                setRewardIcon(rewardCostType);
                m_imageDungeonReward.enabled = true;
                m_textRewardCount.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_eventdungeon_reward_currency"), CommonLogic.ConvertScalingNumber(rewardCost, rewardCostType));
                m_textRewardCount.enabled = true;
                m_textRewardDescription.enabled = false;
            }
            else    // 버그
            {
                m_imageDungeonReward.enabled = false;
                m_textRewardCount.enabled = false;
                m_textRewardDescription.enabled = false;
            }
        }
        else
        {
            // In non-event dungeons, every cost type gets an icon and the scaled count.
            setRewardIcon(rewardCostType);
            m_imageDungeonReward.enabled = true;

            setRewardCount(rewardCostType, rewardCost);
            m_textRewardCount.enabled = true;
            m_textRewardDescription.enabled = false;
        }

        // Passive 보유
        if(battleTotalData.stage_passive != 0)
        {
            // The passive id is a direct dictionary key. The icon is loaded from Resources under
            // "Icon/<name>", and the description shows the passive's localized name.
            PassiveData passive = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[battleTotalData.stage_passive];
            CommonLogic.EnableSprite(m_imagePassiveIcon, Resources.Load<Sprite>(string.Format("Icon/{0}", passive.icon)));
            m_textPassiveDesc.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passive.name);
        }
        else
        {
            CommonLogic.DisableSprite(m_imagePassiveIcon);
            m_textPassiveDesc.text = string.Empty;
        }
        
        // The label is the localized stage word plus a one-based number, so index 0 shows stage 1.
        setName(string.Format("{0} {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_stage"), index + 1 ));

        m_buttonRaid.gameObject.SetActive(false);
        // Raid is always hidden. Join is shown when index ≤ openLevel, or always in event
        // dungeons. With openLevel 3, indices 0 to 3 (stages 1 to 4) show join.
        m_buttonJoin.gameObject.SetActive((index <= openLevel || dungeonType == DungeonType.kEvent));
    }

    void setDungeonLevel(BigInteger userAttack, BigInteger userHealth, DungeonType dungeonType, int level)
    {
        double monsterHealth = 0.0d;
        double monsterAttack = 0.0d;
        MonsterPosGroupData monsterGroupData = getMonsterPosGroupData(dungeonType, level);
        
        monsterHealth = m_battleTotalData.monster_hp;
        monsterAttack = m_battleTotalData.monster_attack;
    }

    /// <summary>
    /// Among groups of this dungeon type whose last_stage_id is at least the level, this keeps the
    /// one with the smallest last_stage_id, which is the group whose range holds the level. With
    /// groups ending at 10 and 20, level 12 selects the group ending at 20. On a tie, the first one
    /// found is kept. It returns null when no group matches.
    /// </summary>
    MonsterPosGroupData getMonsterPosGroupData(DungeonType dungeonType, int level)
    {
        MonsterPosGroupData data = null;
        foreach(KeyValuePair<int, MonsterPosGroupData> pair in TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage.MonsterPosGroupDataDict)
        {
            if(level <= pair.Value.last_stage_id && (int)dungeonType == pair.Value.dungeon_type)
            {
                if(data != null)
                {
                    if(pair.Value.last_stage_id < data.last_stage_id)
                    {
                        data = pair.Value;
                    }
                }
                else
                {
                    data = pair.Value;
                }
            }
        }

        return data;
    }

    void setDungeonIcon(string iconName)
    {
        m_imageDungeonIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", iconName));
    }

    void setRewardIcon(CostType costType)
    {
        // The sprite list is indexed by cost type value minus one, so cost type 1 uses element 0.
        m_imageDungeonReward.sprite = m_spriteListCost[(int)costType - 1];
    }

    void setRewardCount(CostType costType, double count)
    {
        m_textRewardCount.text = CommonLogic.ConvertScalingNumber(count, costType);
    }

    void setName(string name)
    {
        m_textDungeonName.text = name;
    }

    /// <summary>
    /// The click sound always plays; the callback receives the stored row and the zero-based index
    /// only if one was set.
    /// </summary>
    public void JoinButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if(m_joinAction != null)
        {
            m_joinAction(m_battleTotalData, m_index);
        }
    }

    public void RaidButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if(m_raidAction != null)
        {
            m_raidAction(m_battleTotalData, m_index);
        }
    }
}
