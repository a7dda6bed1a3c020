/*
 * Drives a dungeon menu made of three panels shown one at a time: a dungeon list, a detail panel
 * for one dungeon, and a party editor. Picking a list entry stores its BattleTotalListData and
 * opens the detail panel, whose join and raid buttons call back into this class. Joining replaces
 * the running normal dungeon with a new special dungeon behind a screen effect. Raiding spends one
 * ticket and grants the clear reward at once, without entering the dungeon. Joining, raiding and
 * the party editor are all refused unless the current dungeon is the normal one, and Initialize
 * must run first so the child panels get their callbacks.
 */
using System;
using UnityEngine;
using PelbeLor.Library;
using DSClientData;

public class UIDungeonView : MonoBehaviour
{
	/// <summary>
	/// Selects which of the three panels DisplayView activates; every other panel is deactivated.
	/// </summary>
	public enum ViewState
	{
		DungeonList = 0,
		DungeonDetail = 1,
		PartyMember = 2
	}
	
	[SerializeField] private UIDungeonList m_dungeonListView;
	[SerializeField] private UIDungeonDetail m_dungeonDetailView;
	[SerializeField] private UIPetParty m_petPartyView;
	/// <summary>
	/// Set only by OpenListAction. It is read for the cost bar and for the party editor's dungeon
	/// type, and it is handed to the new special dungeon and its start effect.
	/// </summary>
	private BattleTotalListData m_currentTotalListData;
	
	public UIDungeonView()
	{
	}
	
	public void Initialize()
	{
		// Selecting a list entry leads to OpenListAction, and the detail panel's two buttons lead
		// to joinAction and raidAction.
		m_dungeonListView.Initialize(OpenListAction);
		m_dungeonDetailView.Initialize(joinAction, raidAction);
		m_petPartyView.Initialize();
	}
	
	public void RefreshView()
	{
		// Hidden panels are skipped. Each visible panel gets a flag that is true only while the
		// normal dungeon is the current one.
		DungeonType type = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType();
		if (m_dungeonListView.gameObject.activeSelf)
			m_dungeonListView.RefreshView(type == DungeonType.kNormal);
		if (m_dungeonDetailView.gameObject.activeSelf)
			m_dungeonDetailView.RefreshView(type == DungeonType.kNormal);
		if (m_petPartyView.gameObject.activeSelf)
			m_petPartyView.RefreshCells();
	}
	
	/// <summary>
	/// Returns true when the back press was consumed here. When the list is visible it returns
	/// false so the caller handles it. From the detail panel it goes back to the list. From the
	/// party editor it closes with the unsaved-change check. It also returns false when this view
	/// is inactive.
	/// </summary>
	public bool OnBackPressed()
	{
		if (gameObject.activeSelf)
		{
			if (m_dungeonListView.gameObject.activeSelf)
				return false;
			if (m_dungeonDetailView.gameObject.activeSelf)
			{
				DisplayView(ViewState.DungeonList);
				return true;
			}
			if (m_petPartyView.gameObject.activeSelf)
			{
				closePetPartyView();
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Activates the panel for state and sets the three-slot cost bar. The list shows gold, golden
	/// key and crystal. Other panels do the same unless the stored reward type is one of the five
	/// listed, which then takes the middle slot. For example, reward_type kHammer shows gold,
	/// hammer and crystal. RefreshView runs last so the newly active panel is updated.
	/// </summary>
	public void DisplayView(ViewState state)
	{
		m_dungeonListView.gameObject.SetActive(state == ViewState.DungeonList);
		m_dungeonDetailView.gameObject.SetActive(state == ViewState.DungeonDetail);
		m_petPartyView.gameObject.SetActive(state == ViewState.PartyMember);
		if (state == ViewState.DungeonList)
			(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
		else
		{
			CostType type = (CostType)m_currentTotalListData.reward_type;
			if (type == CostType.kSoulStone || type == CostType.kHammer || type == CostType.kSword || type == CostType.kBow || type == CostType.kWand)
				(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, type, CostType.kCrystal);
			else
				(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).costView.Display(CostType.kGold, CostType.kGoldenKey, CostType.kCrystal);
		}
		RefreshView();
	}
	
	public void OpenListAction(BattleTotalListData data)
	{
		m_currentTotalListData = data;
		// The data is stored before DisplayView because DisplayView reads its reward_type for the
		// cost bar. The detail panel receives the data after it has been shown.
		DisplayView(ViewState.DungeonDetail);
		m_dungeonDetailView.SetBattleTotalListData(data);
	}
	
	/// <summary>
	/// Needs the normal dungeon to be current and at least one ticket for the target type. With
	/// more than one filled party slot it joins directly. Otherwise a popup offers button 1 to open
	/// the party editor for that type, and any other button joins anyway.
	/// </summary>
	private void joinAction(BattleTotalData data, int index)
	{
		if (TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kNormal)
		{
			DungeonType type = (DungeonType)data.dungeon_type;
			if (TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(type).current > 0)
			{
				// A creature id of zero marks an empty slot, so members.Count is the number of
				// filled slots.
				var members = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[type].creatureIds.FindAll(x => x != 0);
				if (members.Count > 1)
					joinSpecialDungeon(type, index, data);
				else
				{
					var viewDelegate = new PopupViewDelegate();
					viewDelegate.ButtonClicked += (buttonIndex)=> 
					{
						if (buttonIndex == 1)
						{
							m_petPartyView.ChangeDungeonType(type);
							m_petPartyView.Initialize();
							DisplayView(ViewState.PartyMember);
						}
						else
							joinSpecialDungeon(type, index, data);
					}; 
					TMonoSingleton<UIManager>.Instance.PopupController.DisplaySpecialDungeonPartyInfoPopup(viewDelegate, true, string.Empty);
				}
			}
			else
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_notenoughdungeonticket"));
		}
		else
			TooltipTextComponent.DrawTooltipText(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_message_specialdungeonplaying"));
	}
	
	/// <summary>
	/// The normal dungeon is stopped first, and the swap happens inside the screen-effect callback.
	/// There the normal dungeon goes to outro, and the special dungeon is created, bound to the
	/// stored list data and the chosen entry, made current and started in intro. The start banner
	/// plays only after the effect closes: the event banner for kEvent and the special banner
	/// otherwise.
	/// </summary>
	private void joinSpecialDungeon(DungeonType dungeonType, int index, BattleTotalData data)
	{
		UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
		TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Stop();
		gameui.OpenScreenEffect(()=>
		{
			TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().ChangeState(DungeonState.kOutro);
			// Read before SetCurrentDungeon, so ChangeUserParty receives the type being left
			// rather than the new one.
			var saveType = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType();
			DungeonSpecial newDungeon = DungeonFactory.CreateDungeon(dungeonType) as DungeonSpecial;
			// The level is one-based, so index 0 gives Level 1.
			newDungeon.Level = index + 1;
			newDungeon.SetBattleTotalData(m_currentTotalListData, data);
			TMonoSingleton<DungeonManager>.Instance.SetCurrentDungeon(newDungeon);
			newDungeon.UpdateTeamBuff();
			// The new dungeon draws its creatures under the same parent object as the normal
			// dungeon.
			newDungeon.GetRenderer().SetCreatureParent(TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().GetRenderer().GetCreatureParent());
			newDungeon.SetUser(TMonoSingleton<UserManager>.Instance.userPlayer);
			TMonoSingleton<UserManager>.Instance.ChangeUserParty(saveType, dungeonType, TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[dungeonType].creatureIds);
			gameui.DrawCurrentPartyMemeberDiedCreature();
			newDungeon.StartDungeonPassive();
			RefreshView();
			gameui.ShowUI();
			UpdateDungeonTicketInfo();
			TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().StopFever();
			newDungeon.ChangeState(DungeonState.kIntro);
			addEnterDungeonMissionCount(dungeonType);
			gameui.CloseScreenEffect(()=>
			{
				if (dungeonType == DungeonType.kEvent)
					gameui.PlayStartEventDungeonEffect(m_currentTotalListData, ()=>{});
				else
					gameui.PlayStartSpecialDungeonEffect(m_currentTotalListData, ()=>{});
			});
		});
	}

	public void UpdateDungeonTicketInfo()
	{
		m_dungeonDetailView.UpdateDungeonTicketInfo();
	}
	
	/// <summary>
	/// Same normal-dungeon and ticket checks as joinAction. On success it spends a ticket, may roll
	/// a bonus reward, grants the clear cost, shows the result, and counts both an entry and a
	/// clear for daily missions.
	/// </summary>
	private void raidAction(BattleTotalData data, int index)
	{
		if (TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kNormal)
		{
			DungeonType type = (DungeonType)data.dungeon_type;
			DungeonTicketInfo info = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(type);
			if (info.current > 0)
			{
				// If the tickets are at or above the maximum before spending, the recharge timer
				// starts now. For example, with max 3 and current 3, nextChargeTime becomes now
				// plus the recharge seconds and current drops to 2. Below the maximum the existing
				// timer is kept.
				var maxCount = (int)TMonoSingleton<UserManager>.Instance.GetTicketMaxCount(type);
				if (info.current >= maxCount)
					info.nextChargeTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(TMonoSingleton<UserManager>.Instance.GetTicketRechargeTime(type));
				info.current--;
				// The changed ticket info is saved first, and the detail panel is refreshed from
				// it afterwards.
				ClientSaveData.SaveDungeonTicketInfo(type, info);
				UpdateDungeonTicketInfo();
				// The bonus reward is rolled only if this chance check passes. When it does, one
				// entry is drawn from the dungeon's clear_random_id table and granted with its own
				// popup.
				if (CommonLogic.CheckChance(data.clear_random_ratio))
				{
					RandomTableData sweepData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[data.clear_random_id];
					RandomTableTargetData result = RandomUtility.GenerateProbResult<RandomTableTargetData>(sweepData.probList);
					TMonoSingleton<UserManager>.Instance.AddReward(result, "소탕");
					TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_mail_reward"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_sweepclear"), (CostType)result.target, result.count, result.option, null, false, false, false);
				}

				double cost = data.clear_cost;
				// The reward is scaled by a rate and then a flat amount is added. For example,
				// clear_cost 1000 with rate 0.2 and flat 50 gives 1000 × 1.2 + 50 = 1250.
				cost = cost * (1 + TMonoSingleton<UserManager>.Instance.userPlayer.GetAdjustRewardDungeonClearRateValue(type)) + TMonoSingleton<UserManager>.Instance.userPlayer.GetAdjustRewardDungeonClearValue(type);
				CostType costType = (CostType)data.clear_cost_type;
				// The same amount is granted, then logged to analytics, then sent as a
				// ConsumeCostData message tagged with the dungeon type name.
				TMonoSingleton<UserManager>.Instance.AddCost(costType, cost);
				DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(costType), DSGoogleAnalyticsV4Support.GetDungeonTypeAction((DungeonType)data.dungeon_type), "Raid", cost);
				ConsumeCostData msg = new ConsumeCostData();
				msg.type = costType;
				msg.cost = cost;
				msg.description = "소탕";
				msg.option = ((DungeonType)data.dungeon_type).ToString();
				TMonoSingleton<UserManager>.Instance.ChangeCost(msg);
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_raidcompleted"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_raidcompleted"), (CostType)data.clear_cost_type, cost, 0, null, false, false, false);
				addEnterDungeonMissionCount(type);
				addClearDungeonMissionCount(type);
			}
			else
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_notenoughdungeonticket"));
		}
		else
			TooltipTextComponent.DrawTooltipText(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_message_specialdungeonplaying"));
	}

	public void OnClickPartyViewCloseButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
		closePetPartyView();
	}
	
	/// <summary>
	/// With unsaved party changes a popup appears. Button 1 saves, and this code leaves the editor
	/// open. Any other button discards the changes by re-initializing the editor and returns to the
	/// detail panel. With no changes it returns to the detail panel directly.
	/// </summary>
	private void closePetPartyView()
	{
		if (m_petPartyView.CheckPartyChanged())
		{
			var callback = new PopupViewDelegate();
			callback.ButtonClicked += (index)=>
			{
				if (index == 1)
					m_petPartyView.SaveButton();
				else
				{
					m_petPartyView.Initialize();
					DisplayView(ViewState.DungeonDetail);
				}
			};
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_currentpartychanged"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_currentpartychanged"), callback, true);
		}
		else
			DisplayView(ViewState.DungeonDetail);
	}
	
	/// <summary>
	/// Runs taskDone right away unless the party editor is visible and has unsaved changes. In that
	/// case the popup's discard choice re-initializes the editor and then runs taskDone, while the
	/// save choice does not run it. A null taskDone is allowed.
	/// </summary>
	public void CheckChangePartyView(Action taskDone)
	{
		if (m_petPartyView.gameObject.activeSelf)
		{
			if (m_petPartyView.CheckPartyChanged())
			{
				var callback = new PopupViewDelegate();
				callback.ButtonClicked += (index)=>
				{
					if (index == 1)
						m_petPartyView.SaveButton();
					else 
					{
						m_petPartyView.Initialize();
						if (taskDone != null)
							taskDone();
					}
				};
				TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_currentpartychanged"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_currentpartychanged"), callback, true);
			}
			else
			{
				if (taskDone != null)
					taskDone();
			}
		}
		else
		{
			if (taskDone != null)
				taskDone();
		}
	}

	public void OnClickDetailViewCloseButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
		DisplayView(ViewState.DungeonList);
	}
	
	public void OnClickPartyViewOpenButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
		if (TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kNormal)
		{
			// The editor is opened for the dungeon type of the stored list entry, not for the
			// dungeon currently running.
			m_petPartyView.ChangeDungeonType((DungeonType)m_currentTotalListData.dungeon_type);
			m_petPartyView.Initialize();
			DisplayView(ViewState.PartyMember);
		}
		else
			TooltipTextComponent.DrawTooltipText(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_specialdungeonrestrictionfunction"));
	}

	/// <summary>
	/// Only the six listed types count an entry; any other type, such as kNormal or kEvent, adds
	/// nothing.
	/// </summary>
	private void addEnterDungeonMissionCount(DungeonType type)
	{
		switch(type)
		{
			case DungeonType.kSoulStone:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kEnterDungeonSoulStone, 1);
				break;
			case DungeonType.kGold:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kEnterDungeonGold, 1);
				break;
			case DungeonType.kHammer:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kEnterDungeonHammer, 1);
				break;
			case DungeonType.kSword:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kEnterDungeonSword, 1);
				break;
			case DungeonType.kBow:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kEnterDungeonBow, 1);
				break;
			case DungeonType.kWand:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kEnterDungeonWand, 1);
				break;
		}
	}
	
	/// <summary>
	/// Every listed type except kGold also adds one to the shared kClearStoneDungeon goal on top of
	/// its own clear goal.
	/// </summary>
	private void addClearDungeonMissionCount(DungeonType type)
	{
		switch(type)
		{
			case DungeonType.kSoulStone:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearDungeonSoulStone, 1);
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearStoneDungeon, 1);
				break;
			case DungeonType.kGold:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearDungeonGold, 1);
				break;
			case DungeonType.kHammer:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearDungeonHammer, 1);
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearStoneDungeon, 1);
				break;
			case DungeonType.kSword:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearDungeonSword, 1);
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearStoneDungeon, 1);
				break;
			case DungeonType.kBow:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearDungeonBow, 1);
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearStoneDungeon, 1);
				break;
			case DungeonType.kWand:
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearDungeonWand, 1);
				TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kClearStoneDungeon, 1);
				break;
		}
	}
}
