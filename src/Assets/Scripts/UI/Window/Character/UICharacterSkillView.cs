/*
 * Lists the current hero's passive skills in a looping scroll view and handles unlocking and
 * levelling them. RefreshView reads the hero from the normal-dungeon party and sizes the list from
 * the hero's passive group, and updateCell binds each cell to a group entry and the three purchase
 * callbacks. The purchase paths check and deduct cost, level the passive and any linked second
 * passive, then call the resetView callback from the parent view. m_currentLevelUpDataId and the
 * static UICharacterView.levelUpType together decide which cell is highlighted after a level-up.
 */
using UnityEngine.UI;
using UnityEngine;
using PelbeLor.Library;
using System;

public class UICharacterSkillView : MonoBehaviour
{
    #region SerializeField

    [SerializeField]
    private LoopVerticalScrollRect m_scrollRect;
    [SerializeField]
    private Sprite m_spriteFirstCellBackground;
    [SerializeField]
    private Sprite m_spriteSecondCellBackground;

    #endregion

    private Hero m_currentHero;
    /// <summary>
    /// Passive id last levelled up here; 0 means no cell is highlighted.
    /// </summary>
    private int m_currentLevelUpDataId;
    /// <summary>
    /// Parent refresh callback; purchases pass false so the highlight state survives the rebuild.
    /// </summary>
    private Action<bool> m_resetView;

    public void Initialize(Action<bool> resetView)
    {
        m_resetView = resetView;

        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "Character Passive Cell";

        RefreshView();
	}

    /// <summary>
    /// Passing false keeps m_currentLevelUpDataId, so the cell just levelled stays highlighted.
    /// </summary>
    public void RefreshView(bool resetCurrentLevelUpDataId = true)
    {
        setCurrentHero();

        var passiveGroup = TMonoSingleton<LogicDataManager>.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[m_currentHero.data.passive_group];
        m_scrollRect.totalCount = passiveGroup.Count;

        RefreshCells(resetCurrentLevelUpDataId);
    }

    public void RefreshCells(bool resetCurrentLevelUpDataId = true)
    {
        if (resetCurrentLevelUpDataId)
        {
            // RefillCells rebuilds the list from the start, while RefreshCells redraws the cells
            // in place.
            m_currentLevelUpDataId = 0;

            m_scrollRect.RefillCells();
        }
        else
        {
            m_scrollRect.RefreshCells();
        }
    }

    private void setCurrentHero()
    {
        var partyMembers = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds;
        // The first creature id of the normal-dungeon party is taken as the hero shown.
        var heroId = partyMembers[0];
        m_currentHero = TMonoSingleton<UserManager>.Instance.userHero.FindHero(heroId);
    }

    private void updateCell(GameObject cellObject, int index)
    {
        var cell = cellObject.GetComponent<UICharacterPassiveCell>();
        cell.SetPurchaseEvent(
            levelUpPassive_1,
            levelUpPassive_10,
            levelUpPassive_100
        );

        var passiveGroup = TMonoSingleton<LogicDataManager>.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[m_currentHero.data.passive_group][index];

        // A row is highlighted only when the last level-up was a skill and its passive_id matches.
        // Backgrounds alternate, with even rows using the first sprite.
        cell.SetPassiveCharacterDataId(
            m_currentHero,
            passiveGroup,
            UICharacterView.levelUpType == UICharacterView.LevelUpType.Skill &&
            m_currentLevelUpDataId == passiveGroup.passive_id,
            index % 2 == 0 ? m_spriteFirstCellBackground : m_spriteSecondCellBackground
        );
    }

    private void levelUpPassive_1(int dataId, PassiveGroupData groupData, bool isForce, UICharacterPassiveCell cell)
    {
        var passive = m_currentHero.GetPassive(dataId);

        // Forced path unlocks the passive for its open cost after a confirmation popup instead of
        // levelling it.
        if (isForce)
        {
            var costType = (CostType)groupData.open_cost_type;
            var cost = (double)groupData.open_cost;
            var popupViewDelegate = new PopupViewDelegate();
            popupViewDelegate.ButtonClicked += (index) =>
            {
                // Only button index 1 of the popup commits the purchase.
                if (index == 1)
                {
                    if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
                    {
                        TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
                        logCurrency(costType, cost, passive.id);

                        // Unlock state is saved by the group's passive_id on the client.
                        ClientSaveData.SaveEnableCharacterSkill(groupData.passive_id);

                        // Default argument resets the highlight and refills the list.
                        RefreshCells();
                    }
                    else
                    {
                        TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                    }
                }
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_gem_use"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_charaterpassive_force"),
                false,
                CostType.kGold,
                0,
                true,
                costType,
                cost,
                popupViewDelegate,
                false
            );
        }
        else
        {
            var costType = (CostType)passive.data.levelup_cost_type;
            // One level's cost comes from the passive and is then adjusted by the player's
            // skill-cost calculation.
            var cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateCharacterSkillCost(passive.GetLevelUpCost());
            purchaseCharacterPassive(passive, groupData, 1, costType, cost, cell);
        }
    }

    private void logCurrency(CostType costType, double cost, int dataId)
    {
        var consumeCostData = new ConsumeCostData();
        consumeCostData.type = costType;
        consumeCostData.cost = -cost;
        consumeCostData.description = "잠재력 활성화";
        consumeCostData.option = dataId.ToString();
        TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);
    }

    private void levelUpPassive_10(int dataId, PassiveGroupData groupData, UICharacterPassiveCell cell)
    {
        var passive = m_currentHero.GetPassive(dataId);

        var costType = (CostType)passive.data.levelup_cost_type;
        // A passive can't pass the hero's level. With passive level 3 and hero level 5, addLevel
        // is 2, and it is 0 when the levels are equal, so the loop adds nothing.
        var addLevel = Math.Min(m_currentHero.level - passive.level, 10);
        var lastLevel = passive.level + addLevel;
        var cost = 0d;
        // Cost per level i is levelup_cost times (levelup_cost_add / 100)^(i-1). For cost 100, add
        // 110 and levels 4 and 5, this gives 133.1 + 146.41 = 279.51 before adjustment.
        for (var i = passive.level + 1; i <= lastLevel; i++)
            cost += passive.data.levelup_cost * Math.Pow((passive.data.levelup_cost_add * 0.01), i - 1);
        cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateCharacterSkillCost(cost);

        purchaseCharacterPassive(passive, groupData, addLevel, costType, cost, cell);
    }

    private void levelUpPassive_100(int dataId, PassiveGroupData groupData, UICharacterPassiveCell cell)
    {
        var passive = m_currentHero.GetPassive(dataId);

        var costType = (CostType)passive.data.levelup_cost_type;
        // Same as the 10-level path, capped at 100 levels.
        var addLevel = Math.Min(m_currentHero.level - passive.level, 100);
        var lastLevel = passive.level + addLevel;
        var cost = 0d;
        for (var i = passive.level + 1; i <= lastLevel; i++)
            cost += passive.data.levelup_cost * Math.Pow((passive.data.levelup_cost_add * 0.01), i - 1);
        cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateCharacterSkillCost(cost);

        purchaseCharacterPassive(passive, groupData, addLevel, costType, cost, cell);
    }

    private void purchaseCharacterPassive(Passive passive, PassiveGroupData groupData, int addLevel, CostType costType, double cost, UICharacterPassiveCell cell)
    {
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            // Set before m_resetView so the rebuilt list highlights this passive.
            UICharacterView.levelUpType = UICharacterView.LevelUpType.Skill;
            m_currentLevelUpDataId = passive.id;

            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);

            var consumeCostData = new ConsumeCostData();
            consumeCostData.type = costType;
            consumeCostData.cost = -cost;
            consumeCostData.description = $"잠재력 레벨업 ({addLevel})";
            consumeCostData.option = passive.id.ToString();
            TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);

            // 1. 잠재력을 레벨업한다
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(passive, addLevel);

            // 2. 연결된 두 번째 잠재력이 존재한다면,
            if (groupData.passive_id_2 != 0)
            {
                var passive2 = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassive(groupData.passive_id_2);
                if (passive2 != null)
                {
                    // 3. 함께 레벨업해준다.
                    TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(passive2, addLevel);
                }
            }

            ((UIGame)TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame)).SetHeroActiveSkillUIs(TMonoSingleton<UserManager>.Instance.userPlayer.GetCharacter().Hero);
            m_currentHero.SaveHeroData();
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));
            var effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
            // Level-up effect is reparented to the cell's icon and centered on it.
            effect.transform.SetParent(cell.m_imageIcon.transform);
            effect.transform.localPosition = Vector3.zero;
            effect.Play();

            m_currentLevelUpDataId = passive.id;

            // False keeps levelUpType as Skill and the highlight id through the parent refresh.
            m_resetView(false);

            if (passive.IsMaxLevel())
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelCharacterPassive, 1);

            // The level-up mission advances by the number of levels gained, not by one.
            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpCharacterPassive, addLevel);
        }
        else if (costType == CostType.kCrystal)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
        }
        else
        {
            TooltipTextComponent.PlayCostNotEnoughMessage(costType);
        }
    }
}
