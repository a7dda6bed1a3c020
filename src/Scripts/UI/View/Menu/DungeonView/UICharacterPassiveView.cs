/*
 * Lists the passive group of the lead hero in the normal-dungeon party in a recycling vertical
 * scroll list and lets the player buy passive levels. Initialize registers the cell callback and
 * prefab name, then RefreshCells caches the hero, character id and passive group id. updateCell
 * fills each visible cell from those cached fields. A purchase charges the cost, levels the
 * passive and any linked second passive, and saves the hero. It then refreshes the list while
 * keeping the id of the passive just upgraded, so that cell can be flagged.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using PelbeLor;
using PelbeLor.Library;

public class UICharacterPassiveView : MonoBehaviour
{
    [SerializeField] private LoopVerticalScrollRect m_scrollRect;

    [SerializeField] private Sprite m_spriteFirstCellBackground;
    [SerializeField] private Sprite m_spriteSecondCellBackground;

    [SerializeField] private UICharacterPassiveDetailView m_detailView;

    /// <summary>
    /// Set by RefreshCells and read by updateCell and the purchase methods, so these four fields
    /// hold the values from the last refresh.
    /// </summary>
    private Hero m_currentHero;
    private int m_characterId;
    private int m_passiveGroupId;
    /// <summary>
    /// Id of the passive last levelled by purchaseCharacterPassive, where 0 means none. updateCell
    /// compares it with each row's passive_id to build the cell's boolean flag.
    /// </summary>
    private int m_currentLevelUpDataId;

    /// <summary>
    /// Returns true when the back press was used to close an open detail panel, and false so the
    /// caller can handle it otherwise.
    /// </summary>
    public bool OnBackPressed()
    {
        if(m_detailView.gameObject.activeSelf)
        {
            CloseDetailveiw();
            return true;
        }

        return false;
    }

    public void CloseDetailveiw()
    {
        m_detailView.Display(false);
    }

    public void Display(bool display) {
        gameObject.SetActive(display);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means dungeon level changes refresh the list
    /// only while this view is active.
    /// </summary>
    void OnEnable() {
        Dungeon.LevelChanged += levelChanged;
    }

    void OnDisable() {
        Dungeon.LevelChanged -= levelChanged;
    }

    /// <summary>
    /// Only a change to level 1 rebuilds the list, and the default argument clears the
    /// upgraded-passive flag.
    /// </summary>
    void levelChanged( int level ) {
        if( level == 1 ) {
            RefreshCells();
        }
    }

    /// <summary>
    /// The callback and prefab name are set before RefreshCells, because the scroll rect's refresh
    /// creates and fills cells with them.
    /// </summary>
    public void Initialize()
    {
        m_scrollRect.SetUpdateCellEvent( updateCell );
        m_scrollRect.prefabName = "Character Passive Cell";

        RefreshCells();
    }

    /// <summary>
    /// Callers pass false after a purchase so the just-upgraded passive stays flagged through the
    /// rebuild.
    /// </summary>
    public void RefreshCells( bool resetCurrentLevelUpId = true )
    {
        if( resetCurrentLevelUpId ) {
            m_currentLevelUpDataId = 0;
        }

        var characterUuid = UserManager.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds[0];
        m_currentHero = UserManager.Instance.userHero.FindHero(characterUuid);
        m_characterId = m_currentHero.id;
        m_passiveGroupId = LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[m_characterId].passive_group;

        // One row per entry in the group's list, and the row index is the list index used by
        // updateCell.
        m_scrollRect.totalCount = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[m_passiveGroupId].Count;
        m_scrollRect.RefreshCells();
    }

    private void updateCell( GameObject cellObject, int index )
    {
        UICharacterPassiveCell cell = cellObject.GetComponent<UICharacterPassiveCell>();
        PassiveGroupData data = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[m_passiveGroupId][index];
        // Even indices use the first background and odd ones the second; for example, rows 0 and 2
        // get the first sprite and row 1 gets the second.
        cell.SetPassiveCharacterDataId( m_currentHero, data, m_currentLevelUpDataId == data.passive_id, index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground );
    }

    /// <summary>
    /// With isForce set, the passive is unlocked at the group's open cost after a confirmation
    /// popup. Otherwise one level is bought at the passive's level-up cost less the player's
    /// discounts.
    /// </summary>
    private void purchased( int dataId, PassiveGroupData groupData, bool isForce, UICharacterPassiveCell cell )
    {
        if( isForce )
        {
            var passive = m_currentHero.GetPassive(dataId);
            CostType costType = (CostType)groupData.open_cost_type;
            double cost = groupData.open_cost;

            var delegator = new PopupViewDelegate();
            delegator.ButtonClicked += (int index) =>
            {
                // Only button index 1 spends anything. The balance is checked again at click time,
                // because it can change while the popup is open.
                if( index == 1 ) {
                    if( UserManager.Instance.IsEnoughCost(costType, cost) ) {
                        UserManager.Instance.AddCost(costType, -cost);

                        DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.Enable_CharacterPassive, passive.id.ToString() , cost);
                        UserManager.Instance.ChangeCost(new ConsumeCostData()
                        {
                            type = costType,
                            cost= -cost,
                            description = "잠재력 활성화",
                            option = dataId.ToString()
                        });

                        // The unlock is recorded by the group's passive_id, and RefreshCells with
                        // its default argument then clears the upgraded-passive flag.
                        ClientSaveData.SaveEnableCharacterPassive(groupData.passive_id);
                        RefreshCells();
                    }
                    else
                    {
                        UIManager.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                    }
                }
            };

            UIManager.Instance.PopupController.DisplaySellPopup( LogicDataManager.Instance.StringBagStorage.GetString("popup_title_gem_use"),
            LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_charaterpassive_force"), false,
            CostType.kGold,
            0, true,
            costType,
            cost,
            delegator,
            false);
        }
        else
        {
            var passive = m_currentHero.GetPassive(dataId);
            var costType = (CostType)passive.data.levelup_cost_type;
            var cost = (double)passive.GetLevelUpCost();

            var userPlayer = UserManager.Instance.userPlayer;
            // A percentage discount and then a flat discount are applied. For example, a cost of
            // 1000 with a rate of 10 and a flat value of 50 gives 1000 - 100 - 50 = 850.
            cost = cost - cost * userPlayer.adjustUpgradeCharacterPassiveRateValue * 0.01 - userPlayer.adjustUpgradeCharacterPassiveValue;

            purchaseCharacterPassive( passive, groupData, 1, costType, cost, cell );
        }
    }

    private void purchased_10( int dataId, PassiveGroupData groupData, UICharacterPassiveCell cell )
    {
        var passive = m_currentHero.GetPassive(dataId);
        var costType = (CostType)passive.data.levelup_cost_type;
        // The passive level cannot exceed the hero level. With passive level 5 and hero level 12,
        // lastLevel is 12 and 7 levels are bought. At equal levels both loops are skipped, so the
        // cost is 0 and addLevel is 0.
        int lastLevel = Math.Min( passive.level + 10, m_currentHero.level);
        double lastCost = 0.0f;

        // Crystal costs grow linearly with no discount. With levelup_cost 10 and levelup_cost_add
        // 2, going from level 5 to 7 costs (10+10) + (10+12) = 42.
        if( costType == CostType.kCrystal ) {
            for (int level = passive.level + 1; level <= lastLevel; level++)
            {
                lastCost += passive.data.levelup_cost + passive.data.levelup_cost_add * ( level - 1 );
            }
        } else {
            // Other currencies grow geometrically, with levelup_cost_add read as a percentage
            // multiplier, and each level's discount is applied separately. With a cost of 100 and
            // an add of 110, level 3 costs 100 × 1.1² = 121 before discounts.
            for (int level = passive.level + 1; level <= lastLevel; level++)
            {
                var levelupCost = passive.data.levelup_cost * Math.Pow(passive.data.levelup_cost_add * 0.01, level - 1);
                lastCost += levelupCost - (levelupCost * UserManager.Instance.userPlayer.adjustUpgradeCharacterPassiveRateValue * 0.01) - UserManager.Instance.userPlayer.adjustUpgradeCharacterPassiveValue;
            }
        }

        purchaseCharacterPassive( passive, groupData, lastLevel - passive.level, costType, lastCost, cell );
    }

    private void purchased_Max( int dataId, PassiveGroupData groupData, UICharacterPassiveCell cell )
    {
        var passive = m_currentHero.GetPassive(dataId);
        var costType = (CostType)passive.data.levelup_cost_type;
        // The same calculation as purchased_10, but up to 100 levels, still capped at the hero
        // level.
        int lastLevel = Mathf.Min( passive.level + 100, m_currentHero.level);
        double lastCost = 0.0f;

        if( costType == CostType.kCrystal ) {
            for (int level = passive.level + 1; level <= lastLevel; level++)
            {
                lastCost += passive.data.levelup_cost + passive.data.levelup_cost_add * ( level - 1 );
            }
        } else {
            for (int level = passive.level + 1; level <= lastLevel; level++)
            {
                var levelupCost = passive.data.levelup_cost * Math.Pow(passive.data.levelup_cost_add * 0.01, level - 1);
                lastCost += levelupCost - (levelupCost * UserManager.Instance.userPlayer.adjustUpgradeCharacterPassiveRateValue * 0.01) - UserManager.Instance.userPlayer.adjustUpgradeCharacterPassiveValue;
            }
        }

        purchaseCharacterPassive( passive, groupData, lastLevel - passive.level, costType, lastCost, cell );
    }

    /// <summary>
    /// Does nothing but show a shortage message when funds are short. On success it charges, logs
    /// the cost change, levels the passive and its linked passive, updates the game UI, saves,
    /// plays effects, refreshes and counts missions.
    /// </summary>
    private void purchaseCharacterPassive( Passive passive, PassiveGroupData groupData, int addLevel, CostType costType, double cost, UICharacterPassiveCell cell )
    {
        if (UserManager.Instance.IsEnoughCost(costType, cost))
        {
            // Set before RefreshCells(false) below, so the rebuilt cell for this passive receives
            // the flag.
            m_currentLevelUpDataId = passive.id;

            UserManager.Instance.AddCost(costType, -cost);
            UserManager.Instance.ChangeCost(new ConsumeCostData()
            {
                type = costType,
                cost = -cost,
                description = string.Format("잠재력 레벨업 ({0})", addLevel),
                option = passive.id.ToString()
            });

            UserManager.Instance.userPlayer.userPassive.LevelUpPassive( passive, addLevel );

            // A passive_id_2 of 0 means the group has no linked passive. A linked passive gets the
            // same number of levels, but only if the player already owns it.
            if( groupData.passive_id_2 != 0 ) {
                var nextPassive = UserManager.Instance.userPlayer.userPassive.GetPassive(groupData.passive_id_2);

                if( nextPassive != null ) {
                    UserManager.Instance.userPlayer.userPassive.LevelUpPassive(nextPassive, addLevel);
                }
            }

            (UIManager.Instance.GetUI( UIType.kGame ) as UIGame).SetHeroActiveSkillUIs(UserManager.Instance.userPlayer.GetCharacter().Hero);
            // Saved after both level-ups so the stored hero data includes them.
            m_currentHero.SaveHeroData();

            SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip(AudioClipType.feverSet) );

            EffectFunc effect = EffectManager.Instance.GetEffect(EffectType.LvUp_effect);
            // Parented to the cell's icon at local origin, so the level-up effect plays on top of
            // the cell that was bought.
            effect.transform.SetParent(cell.m_imageIcon.transform);
            effect.transform.localPosition = Vector3.zero;
            effect.Play();

            RefreshCells( false );

            // Checked after the level-up, so any purchase that leaves the passive at max level
            // adds one to the max-level mission.
            if( passive.IsMaxLevel() )
            {
                DailyMissionManager.Instance.AddMissionCount( MissionGoalType.kMaxLevelCharacterPassive, 1 );
            }

            // Counted by levels gained, so a 10-level purchase adds 10.
            DailyMissionManager.Instance.AddMissionCount( MissionGoalType.kLevelUpCharacterPassive, addLevel );
        }
        else
        {
            // A crystal shortfall opens the crystal popup, and any other currency shows a tooltip
            // message.
            if (costType == CostType.kCrystal)
            {
                UIManager.Instance.PopupController.DisplayNotEnoughCrystalPopup();
            }
            else
            {
                TooltipTextComponent.PlayCostNotEnoughMessage(costType);
            }
        }
    }

    /// <summary>
    /// Opens the detail panel for the tapped passive with its data and current level, and
    /// OnBackPressed closes it.
    /// </summary>
    private void selected( Passive passive )
    {
        SoundManager.Instance.PlaySFX( DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill) );

        m_detailView.SetPassive( passive.data, passive.level );
        m_detailView.Display( true );
    }
}
