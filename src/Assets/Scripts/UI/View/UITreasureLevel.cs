/*
 * Drives the scrolling list of the player's treasures. Each row can raise its treasure's passive
 * by one level, by up to ten, or by up to a hundred, and tapping a row opens the detail view.
 * Initialize binds updateCell to the scroll rect and fills it; updateCell then configures each
 * UITreasureLevelCell it is given with this class's handlers and alternating backgrounds. Each
 * level-up handler prices the levels, deducts the currency, records the change, raises and saves
 * the passive, plays sound and effect, counts daily missions, and finally refreshes the list.
 * m_currentLevelUpDataId links handlers and cells: only the treasure last leveled shows the
 * multi-level buttons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UITreasureLevel : MonoBehaviour
{
    [SerializeField]
    private LoopVerticalScrollRect m_scrollRect;

    [SerializeField]
    private GameObject m_objectEmptyView;

    [SerializeField]
    private UITreasureDetailView m_detailView;

    [SerializeField]
    private Text m_textInventorySlots;

    [SerializeField]
    private Sprite m_spriteFirstCellBackground;

    [SerializeField]
    private Sprite m_spriteSecondCellBackground;

    /// <summary>
    /// Id of the treasure last leveled up, or 0 after a reset; updateCell compares each row's
    /// treasure id to it to decide whether that row offers the +10 and Max buttons.
    /// </summary>
    private int m_currentLevelUpDataId;

    public void Initialize()
    {
        m_currentLevelUpDataId = 0;

        // The callback and prefab name are set before RefillCells, which builds rows through them.
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "TreasureLevel Cell";
        m_scrollRect.totalCount = TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count;


        // With no treasures the list is hidden and the empty placeholder shown instead; the slot
        // counter is updated either way.
        if (m_scrollRect.totalCount > 0)
        {
            m_scrollRect.gameObject.SetActive(true);
            m_objectEmptyView.SetActive(false);

            m_scrollRect.RefillCells();
        }
        else
        {
            m_scrollRect.gameObject.SetActive(false);
            m_objectEmptyView.SetActive(true);
        }

        UpdateInventorySlots();
    }

    /// <summary>
    /// The level-up handlers pass false so the last leveled treasure keeps its multi-level buttons;
    /// the default clears the id so those buttons are hidden.
    /// </summary>
    public void RefreshScrollView(bool resetCurrentLevelUpDataId = true)
    {
        if(resetCurrentLevelUpDataId)
        {
            m_currentLevelUpDataId = 0;
        }

        // The count is re-read because treasures may have been sold since the last fill.
        m_scrollRect.totalCount = TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count;
        m_scrollRect.RefreshCells();

        UpdateInventorySlots();
    }

    private void updateCell(GameObject cellObject, int index)
    {
        // Handlers and the treasure are set on every call, so the cell reflects whichever index it
        // is given.
        UITreasureLevelCell cell = cellObject.GetComponent<UITreasureLevelCell>();
        cell.SetLevelUpSelectedEvent(levelUpSelected, levelUpSelected_10, levelUpSelected_Max);
        cell.SetCellSelectedEvent(cellSelected);
        // Even indices get the first background and odd ones the second; e.g. index 3 gives 3 % 2
        // = 1, so the second sprite.
        cell.SetTreasure(TMonoSingleton<UserManager>.Instance.userTreasure.treasures[index], m_currentLevelUpDataId == TMonoSingleton<UserManager>.Instance.userTreasure.treasures[index].id, index % 2 != 0 ? m_spriteSecondCellBackground : m_spriteFirstCellBackground);
    }

    private void levelUpSelected(Treasure treasure, UITreasureLevelCell cell)
    {
        // A single level is priced by Treasure.GetLevelUpCost, in the currency type named by the
        // passive data.
        CostType costType = (CostType)treasure.passive.data.levelup_cost_type;
        double cost = treasure.GetLevelUpCost();
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            // Recorded before the refresh at the end so this row gains the +10 and Max buttons.
            m_currentLevelUpDataId = treasure.id;

            // AddCost with a negative amount deducts the price; the ChangeCost record below also
            // carries the negative amount, while the analytics event logs it as positive.
            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.LevelUp_Treasure, string.Empty, cost);

            ConsumeCostData changeCost = new ConsumeCostData();
            changeCost.type = costType;
            changeCost.cost = -cost;
            changeCost.description = "유물 레벨업 (1)";
            changeCost.option = treasure.id.ToString();

            TMonoSingleton<UserManager>.Instance.ChangeCost(changeCost);

            // 실제 Passive 값 변경
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(treasure.passive, 1);

            // 유저 유물 정보 저장
            treasure.SaveTreasureData();

            // 사운드 추가
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));

            // 폭발 이펙트 출력
            EffectFunc effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
            effect.transform.SetParent(cell.m_treasureIcon.transform);
            effect.transform.localPosition = Vector3.zero;
            effect.Play();

            // Checked after LevelUpPassive, so the max-level mission counts the level-up that
            // reaches the cap.
            if (treasure.passive.IsMaxLevel())
            {
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelTreasure, 1);
            }

            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpTreasure, 1);
        }
        else
        {
            // A lack of crystals opens a popup; other currencies show a tooltip. The list is still
            // refreshed below.
            if (costType == CostType.kCrystal)
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
            }
            else
            {
                TooltipTextComponent.PlayCostNotEnoughMessage(costType);
            }
        }

        // Runs on success and failure alike; false keeps m_currentLevelUpDataId so the last
        // leveled row keeps its extra buttons.
        RefreshScrollView(false); 
    }

    private void levelUpSelected_10(Treasure treasure, UITreasureLevelCell cell)
    {
        CostType costType = (CostType)treasure.passive.data.levelup_cost_type;
        double cost = 0.0;
        // The target is ten levels up, capped at the data's max level; every level from level+1
        // through maxLevel is priced and summed.
        int maxLevel = Mathf.Min(treasure.passive.level + 10, treasure.passive.data.max_level);
        if (costType == CostType.kCrystal)
        {
            // Crystal prices grow linearly: level i costs levelup_cost + levelup_cost_add × (i −
            // 1). With cost 10, add 2 and current level 3, a target of 5 sums 16 + 18 = 34.
            for (int i = treasure.passive.level + 1; i <= maxLevel; ++i)
            {
                cost += treasure.passive.data.levelup_cost + (treasure.passive.data.levelup_cost_add * (i-1));
            }
        }
        else
        {
            for (int i = treasure.passive.level + 1; i <= maxLevel; ++i)
            {
                // Other currencies grow geometrically, with levelup_cost_add read as a percentage:
                // level i costs levelup_cost × (levelup_cost_add / 100)^(i − 1). With cost 100 and
                // add 110, level 4 costs 100 × 1.1³ = 133.1.
                cost += treasure.passive.data.levelup_cost * System.Math.Pow((double)treasure.passive.data.levelup_cost_add * 0.01, i - 1);
            }
        }
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            m_currentLevelUpDataId = treasure.id;

            // Levels actually gained, fewer than ten near the cap: level 95 with max 100 gives 5.
            // This value sizes LevelUpPassive, the record text and the mission count.
            int addValue = maxLevel - treasure.passive.level;
            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.LevelUp_Treasure, string.Empty, cost);

            ConsumeCostData changeCost = new ConsumeCostData();
            changeCost.type = costType;
            changeCost.cost = -cost;
            changeCost.description = string.Format("유물 레벨업 ({0})", addValue);
            
            changeCost.option = treasure.id.ToString();

            TMonoSingleton<UserManager>.Instance.ChangeCost(changeCost);

            // 실제 Passive 값 변경
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(treasure.passive, addValue);

            // 유저 유물 정보 저장
            treasure.SaveTreasureData();

            // 사운드 추가
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));

            // 폭발 이펙트 출력
            EffectFunc effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
            effect.transform.SetParent(cell.m_treasureIcon.transform);
            effect.transform.localPosition = Vector3.zero;
            effect.Play();

            if (treasure.passive.IsMaxLevel())
            {
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelTreasure, 1);
            }

            // The level-up mission advances by the number of levels gained, not by one.
            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpTreasure, addValue);
        }
        else
        {
            if (costType == CostType.kCrystal)
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
            }
            else
            {
                TooltipTextComponent.PlayCostNotEnoughMessage(costType);
            }
        }

        RefreshScrollView(false);
    }

    private void levelUpSelected_Max(Treasure treasure, UITreasureLevelCell cell)
    {
        CostType costType = (CostType)treasure.passive.data.levelup_cost_type;
        double cost = 0.0;
        // Same flow as levelUpSelected_10 but with a hundred-level cap, so the charge and gain
        // match the Max button the cell prices with the same formulas.
        int maxLevel = Mathf.Min(treasure.passive.level + 100, treasure.passive.data.max_level);
        if (costType == CostType.kCrystal)
        {
            for (int i = treasure.passive.level + 1; i <= maxLevel; ++i)
            {
                cost += treasure.passive.data.levelup_cost + (treasure.passive.data.levelup_cost_add * (i-1));
            }
        }
        else
        {
            for (int i = treasure.passive.level + 1; i <= maxLevel; ++i)
            {
                cost += treasure.passive.data.levelup_cost * System.Math.Pow((double)treasure.passive.data.levelup_cost_add * 0.01, i - 1);
            }
        }
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            m_currentLevelUpDataId = treasure.id;

            int addValue = maxLevel - treasure.passive.level;
            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), AnalyticsAction.LevelUp_Treasure, string.Empty, cost);

            ConsumeCostData changeCost = new ConsumeCostData();
            changeCost.type = costType;
            changeCost.cost = -cost;
            changeCost.description = string.Format("유물 레벨업 ({0})", addValue);
            
            changeCost.option = treasure.id.ToString();

            TMonoSingleton<UserManager>.Instance.ChangeCost(changeCost);

            // 실제 Passive 값 변경
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.LevelUpPassive(treasure.passive, addValue);

            // 유저 유물 정보 저장
            treasure.SaveTreasureData();

            // 사운드 추가
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));

            // 폭발 이펙트 출력
            EffectFunc effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
            effect.transform.SetParent(cell.m_treasureIcon.transform);
            effect.transform.localPosition = Vector3.zero;
            effect.Play();

            if (treasure.passive.IsMaxLevel())
            {
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelTreasure, 1);
            }

            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpTreasure, addValue);
        }
        else
        {
            if (costType == CostType.kCrystal)
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
            }
            else
            {
                TooltipTextComponent.PlayCostNotEnoughMessage(costType);
            }
        }

        RefreshScrollView(false);
    }

    /// <summary>
    /// Opening from the list always enables the sell button; current-level values are shown because
    /// isMaxLevel defaults to false.
    /// </summary>
    private void cellSelected(Treasure treasure)
    {
        m_detailView.SetTreasure(treasure, true);
        m_detailView.Display(true);
    }

    /// <summary>
    /// Shows owned treasures against the inventory slot count, e.g. "12 / 30".
    /// </summary>
    public void UpdateInventorySlots()
    {
        m_textInventorySlots.text = string.Format("{0} / {1}",
                                                  TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count,
                                                  TMonoSingleton<UserManager>.Instance.TreasureInventorySlotCount);
    }
}
