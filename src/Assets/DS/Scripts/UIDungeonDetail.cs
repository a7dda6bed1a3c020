/*
 * Shows the stage list and entry tickets for one dungeon type. SetBattleTotalListData stores the
 * dungeon entry, loads its stage rows, the cleared stage and the ticket info, sums the party's
 * attack and health, and then fills a looping scroll list. Initialize must run first because it
 * registers updateCell and the cell prefab name that RefillCells uses. Each cell is bound in
 * updateCell with the shared stats, the opened level and the join and raid callbacks. Update
 * redraws the ticket count and countdown every frame. OnClickPurchaseTicketButton buys a full
 * ticket refill for crystals through a confirmation popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DSClientData;
using PelbeLor.Library;

public class UIDungeonDetail : MonoBehaviour {
    [SerializeField]
    LoopVerticalScrollRect m_scrollRect;

    [SerializeField]
    Text m_textDungeonName;

    [SerializeField]
    Text m_textTicket;

    [SerializeField]
    Button m_buttonPurchaseTicket;

    [SerializeField]
    Sprite m_spriteFirstCellBackground;

    [SerializeField]
    Sprite m_spriteSecondCellBackground;

    /// <summary>
    /// Stage rows for the current dungeon type, looked up by cell index in updateCell.
    /// </summary>
    List<BattleTotalData> m_dataList;
    Action<BattleTotalData, int> m_joinAction;
    Action<BattleTotalData, int> m_raidAction;
    bool m_isNormalDungeon;
    BattleTotalListData m_listData;
    DungeonType m_dungeonType;
    /// <summary>
    /// Summed party attack and health, rebuilt by calculateUserStats and handed unchanged to every
    /// cell.
    /// </summary>
    BigInteger m_userAttack;
    BigInteger m_userHealth;
    /// <summary>
    /// While this is null, Update leaves the ticket text alone. The no-data branch of
    /// SetBattleTotalListData sets it to null.
    /// </summary>
    DungeonTicketInfo m_dungeonTicketInfo;
    /// <summary>
    /// Cleared stage loaded from client save data; each cell compares its zero-based index against
    /// it to decide whether to show the join button.
    /// </summary>
    int m_openedLevel;

    public void Initialize(Action<BattleTotalData, int> joinAction, Action<BattleTotalData, int> raidAction)
    {
        m_joinAction = joinAction;
        m_raidAction = raidAction;
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "DungeonDetail Cell";
    }

    public void SetBattleTotalListData(BattleTotalListData data)
    {
        m_listData = data;
        m_dungeonType = (DungeonType)data.dungeon_type;
        m_textDungeonName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(data.dungeon_name);

        // Dungeon types with no stage rows hide the ticket text, the purchase button and the list
        // instead of filling them.
        if (TMonoSingleton<LogicDataManager>.Instance.BattleTotalDataStorage.BattleTotalDataDict.ContainsKey(m_dungeonType))
        {
            m_dataList = TMonoSingleton<LogicDataManager>.Instance.BattleTotalDataStorage.BattleTotalDataDict[m_dungeonType];
            m_openedLevel = ClientSaveData.LoadSpecialDungeonClearStage(m_dungeonType);
            UpdateDungeonTicketInfo();

            // This must run before RefillCells, because updateCell passes m_userAttack and
            // m_userHealth to every cell it builds.
            calculateUserStats();

            m_textDungeonName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(data.dungeon_name);
            m_scrollRect.totalCount = m_dataList.Count;
            // An empty row list hides the scroll view rather than refilling it with zero cells.
            if (m_scrollRect.totalCount > 0)
            {
                m_scrollRect.gameObject.SetActive(true);
                m_scrollRect.RefillCells();
            }
            else
            {
                m_scrollRect.gameObject.SetActive(false);
            }
        }
        else
        {
            m_dungeonTicketInfo = null;
            m_textTicket.text = string.Empty;
            m_buttonPurchaseTicket.gameObject.SetActive(false);
            m_scrollRect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only caches the ticket state; the text changes on the next Update frame.
    /// </summary>
    public void UpdateDungeonTicketInfo()
    {
        m_dungeonTicketInfo = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(m_dungeonType);
    }

    void Update()
    {
        if(m_dungeonTicketInfo != null)
        {
            // Once the stored charge time is reached, the ticket info is fetched again. If the new
            // info still has a past charge time, this fetch repeats every frame.
            if((m_dungeonTicketInfo.nextChargeTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime).TotalSeconds <= 0)
            {
                m_dungeonTicketInfo = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(m_dungeonType);
            }
            int max = (int)TMonoSingleton<UserManager>.Instance.GetTicketMaxCount(m_dungeonType);
            // The remaining time can be negative here. setTicketText uses only the Hours, Minutes
            // and Seconds parts of the TimeSpan, so whole days do not appear.
            setTicketText(m_dungeonTicketInfo.current, max, m_dungeonTicketInfo.nextChargeTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime);
        }
    }

    public void RefreshView(bool isNormalDungeon)
    {
        m_isNormalDungeon = isNormalDungeon;
        // The cleared stage is reloaded because it can change between views. RefreshCells then
        // reruns updateCell on the visible cells without rebuilding the list.
        m_openedLevel = ClientSaveData.LoadSpecialDungeonClearStage(m_dungeonType);
        if(m_listData != null)
        {
            calculateUserStats();
        }
        m_scrollRect.RefreshCells();
    }

    /// <summary>
    /// Slot 0 of the dungeon's party is treated as the hero and adds the weapon and armor stat
    /// values to the hero's attack and hp. Every other slot is looked up as a pet, and id 0 marks
    /// an empty slot that is skipped. Double stats are formatted with "0", which rounds them to a
    /// whole-number string, and then parsed in base 10 into BigInteger. For example, a weapon
    /// statValue of 1234.6 adds 1235.
    /// </summary>
    void calculateUserStats()
    {
        // Both totals start from a fresh BigInteger on each call, so repeated refreshes never add
        // up.
        m_userAttack = new BigInteger();
        m_userHealth = new BigInteger();

        List<ulong> ids = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[(DungeonType)m_listData.dungeon_type].creatureIds;
        for(int i= 0; i < ids.Count; i++)
        {
            if(ids[i] != 0)
            {
                if(i == 0)
                {
                    Equipment weapon = TMonoSingleton<UserManager>.Instance.userPlayer.userEquipment.equipments[EquipmentType.kWeapon];
                    if(weapon != null)
                    {
                        m_userAttack += new BigInteger(weapon.statValue.ToString("0"), 10);
                    }
                    m_userAttack += TMonoSingleton<UserManager>.Instance.userHero.FindHero(ids[i]).data.attack;

                    Equipment armor = TMonoSingleton<UserManager>.Instance.userPlayer.userEquipment.equipments[EquipmentType.kArmor];
                    if(armor != null)
                    {
                        m_userHealth += new BigInteger(armor.statValue.ToString("0"), 10);
                    }
                    m_userHealth += TMonoSingleton<UserManager>.Instance.userHero.FindHero(ids[i]).data.hp;
                }
                else
                {
                    m_userAttack += new BigInteger(TMonoSingleton<UserManager>.Instance.userPet.FindPet(ids[i]).TotalAttack.ToString("0"), 10);
                    m_userHealth += new BigInteger(TMonoSingleton<UserManager>.Instance.userPet.FindPet(ids[i]).TotalHP.ToString("0"), 10);
                }
            }
        }
    }

    void updateCell(GameObject cellObject, int index)
    {
        UIDungeonDetailCell cell = cellObject.GetComponent<UIDungeonDetailCell>();

		// The day-of-week check decides only whether the join button is interactable. Visibility
		// is set separately inside the cell.
		var eventDay = TMonoSingleton<LogicDataManager>.Instance.BattleTotalListDataStorage.IsDungeonDayOfWeekEnabled(m_listData, TMonoSingleton<ClientTimeManager>.Instance.GetCurrentDayOfWeek());

        cell.EnableCell(eventDay);
        // Backgrounds alternate by index parity: index 0 gets the first sprite, index 1 the
        // second, index 2 the first again.
        cell.SetBattleTotalData(m_listData, m_dataList[index], index, m_userAttack, m_userHealth, m_openedLevel, ((index % 2) != 0) ? m_spriteSecondCellBackground : m_spriteFirstCellBackground);
        cell.SetJoinEvent(m_joinAction);
        cell.SetRaidEvent(m_raidAction);
    }

    void setTicketText(int current, int max, TimeSpan remainingTime)
    {
        // Below the maximum, the text shows the count with an hh:mm:ss countdown and the purchase
        // button appears. At the maximum, only the count is shown, padded with spaces, and the
        // button is hidden.
        if(current < max)
        {
            m_textTicket.text = string.Format("{0} {1}/{2} ({3:00}:{4:00}:{5:00})", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_ticketcount"), current, max, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
        else
        {
            m_textTicket.text = string.Format("{0} {1}/{2}        ", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_ticketcount"), current, max);
        }
        m_buttonPurchaseTicket.gameObject.SetActive(current < max);
    }

    /// <summary>
    /// Maps the dungeon type to its reset cost from the global values. Any type other than gold,
    /// soul stone or event falls through to the grade-up cost.
    /// </summary>
    double getTicketPurchaseCost(DungeonType dungeonType)
    {
        double cost = 0.0d;
        if(dungeonType == DungeonType.kGold)
        {
            cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gold_energy_reset_cost;
        }
        else if(dungeonType == DungeonType.kSoulStone)
        {
            cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_soulstone_energy_reset_cost;
        }
		else if(dungeonType == DungeonType.kEvent)
		{
			cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_event_energy_reset_cost;
		}    
        else
        {
            cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gradeup_energy_reset_cost;
        }

        return cost;
    }

    public void OnClickPurchaseTicketButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // The purchase currency is fixed to crystals; the cost comes from the dungeon type.
        CostType costType = CostType.kCrystal;
        double cost = getTicketPurchaseCost(m_dungeonType);
        PopupViewDelegate allButtonListener = new PopupViewDelegate();
        // This listener runs only when a popup button is pressed, so nothing is charged until the
        // player confirms with OK. Any other button does nothing.
        allButtonListener.ButtonClicked += delegate (int index) {
            switch ((ButtonType)index)
            {
                case ButtonType.kOk:
                    {
                        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
                        {
                            //결제
                            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
                            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(CostType.kGold), DSGoogleAnalyticsV4Support.GetDungeonTypeAction(m_dungeonType), "Purchase ticket", cost);
                            ConsumeCostData costData = new ConsumeCostData{ type = costType, cost = -cost, description = "입장티켓 구매", option = m_dungeonType.ToString() };
                            TMonoSingleton<UserManager>.Instance.ChangeCost(costData);

                            // The refill sets the count to the maximum and the next charge time to
                            // the current time, then saves it. UpdateDungeonTicketInfo rereads it
                            // so Update shows the full count.
                            DungeonTicketInfo info = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(m_dungeonType);
                            info.current = (int)TMonoSingleton<UserManager>.Instance.GetTicketMaxCount(m_dungeonType);
                            info.nextChargeTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

                            ClientSaveData.SaveDungeonTicketInfo(m_dungeonType, info);

                            UpdateDungeonTicketInfo();
                        }
                        else
                        {
                            // Crystals get a dedicated shortage popup; any other currency gets a
                            // tooltip message.
                            if (costType == CostType.kCrystal)
                            {
                                TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                            }
                            else
                            {
                                TooltipTextComponent.PlayCostNotEnoughMessage(costType);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        };

        string title = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_purchaseticket");
        string desc = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_purchaseticket");

        TMonoSingleton<UIManager>.Instance.PopupController.DisplaySellPopup(title, desc, false, CostType.kGold, 0.0d, true, costType, cost, allButtonListener);
    }
}
