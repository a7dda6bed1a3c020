/*
 * Shows a two-tab list of missions, daily ones and achievements, in a recycling vertical scroll
 * view, and lets the player claim a reward by selecting a cell. DrawPopup builds the data lists,
 * keeping only missions unlocked by the saved last normal dungeon level, then hooks tab switching.
 * tabChanged points the scroll view at the matching list and cell updater, and RefillCells or
 * RefreshCells sort that list before redrawing. Selecting a cell grants the reward, records the
 * claim, re-sorts and refreshes. While the object is enabled, a coroutine rewrites the description
 * each frame with the time left until the next daily reset.
 */
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMissionPopup : UIPopupBase
{
	/// <summary>
	/// Values match tab indexes: tabChanged casts the TabView index straight to this enum, so 0 is
	/// daily and 1 is achievements.
	/// </summary>
	public enum TabType
    {
		kDaily = 0,
		kAchievement
    }

	[SerializeField]
	private TabView m_tabView = null;

	[SerializeField]
	private LoopVerticalScrollRect m_scrollRect = null;

	[SerializeField]
	private Text m_textDescription = null;

	[SerializeField]
	private Sprite m_spriteBackground1 = null;

	[SerializeField]
	private Sprite m_spriteBackground2 = null;

	private TabType m_currentTab = TabType.kDaily;
	
	/// <summary>
	/// Unlocked daily missions, kept in display order by sortList.
	/// </summary>
	private List<MissionData> m_dailyMissions = null;
	/// <summary>
	/// Unlocked achievements grouped by their Group value; each list holds every stage of one
	/// group.
	/// </summary>
	private Dictionary<int, List<MissionData>> m_totalAchievements = null;
	/// <summary>
	/// One entry per group, the stage currently shown, picked by sortAchievementList; achievement
	/// tab cell indexes point into this list.
	/// </summary>
	private List<MissionData> m_achievements = null;

	public override UIPopupType GetPopupType()
	{
		return UIPopupType.kMission;
	}

	public override void EnablePopup()
	{
        PelbeLor.Library.TMonoSingleton<ADManager>.Instance.ShowBottomBanner();
    }

    public override void DisablePopup()
	{
        PelbeLor.Library.TMonoSingleton<ADManager>.Instance.HideBottomBanner();
    }

    public override bool OnBackPressed()
    {
        // Called on every exit path (back, cancel, okay) so DailyMissionManager re-checks
        // claimable rewards after any claims made here.
        TMonoSingleton<DailyMissionManager>.Instance.CheckCanReceiveMissionReward();

        return base.OnBackPressed();
    }

	public void DrawPopup(int tabIndex)
	{
		// All three collections are rebuilt on each call, so data from a previous opening is
		// dropped.
		m_dailyMissions = new List<MissionData>();
		m_totalAchievements = new Dictionary<int, List<MissionData>>();
		m_achievements = new List<MissionData>();
		// A mission is listed only when its open_stage is at or below this level; e.g. level 12
		// keeps open_stage 10 and 12 but hides 13.
		int mLastNormalDungeonLevel = ClientSaveData.LoadLastNormalDungeonLevel();
		const int kAchievementType = 2;
		DSClientData.DailyMissionInfoList dailyMissionInfoList = TMonoSingleton<DailyMissionManager>.Instance.DailyMissionInfoList;
		for (int index = 0; index < dailyMissionInfoList.dailyMissionInfoList.Count; ++index)
        {
			int missionIndex = dailyMissionInfoList.dailyMissionInfoList[index].dailyMissionId;
			// Dictionary indexer: each daily mission id from the manager must exist in
			// MissionDataDict, or this throws.
			MissionData currentData = TMonoSingleton<LogicDataManager>.Instance.MissionDataStorage.MissionDataDict[missionIndex];
			if (currentData.open_stage <= mLastNormalDungeonLevel)
            {
				m_dailyMissions.Add(currentData);
            }
        }

		// Achievements come from the full mission table, not from the manager's list; only rows of
		// type 2 are kept.
		foreach(MissionData each in TMonoSingleton<LogicDataManager>.Instance.MissionDataStorage.MissionDataDict.Values)
        {	
			if(each.type == kAchievementType && each.open_stage <= mLastNormalDungeonLevel)
			{
				// A group is created on its first mission, so no group list is ever empty.
				if (!m_totalAchievements.ContainsKey(each.Group))
				{
					m_totalAchievements.Add(each.Group, new List<MissionData>());
				}

				m_totalAchievements[each.Group].Add(each);
			}
        }

        m_scrollRect.prefabName = "Mission Cell";
		m_currentTab = TabType.kDaily;

		// The handler is attached before Initialize and Tab so that the initial tab selection can
		// reach tabChanged and fill the scroll view.
		m_tabView.TabChanged += tabChanged;
		m_tabView.Initialize();

		m_tabView.Tab(tabIndex);
	}

    private void OnEnable()
    {
        // StopCoroutine by name stops any running copy first, so re-enabling never leaves two
        // countdowns writing the same text.
        StopCoroutine("remainingTimeRoutine");
        StartCoroutine("remainingTimeRoutine");
    }

    private void OnDisable()
    {
        StopCoroutine("remainingTimeRoutine");
    }

    private IEnumerator remainingTimeRoutine()
    {
        // Localized strings are read once per enable, not once per frame.
        string remainigTimeString = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_mission_desc");
        string days = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_days");
        string hours = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_hours");
        string minutes = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_minutes");
        string seconds = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_seconds");

        // The target is fixed when the coroutine starts: one day after today's reset time.
        DateTime nextRankingResetTime = TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime.AddDays(1);
        while (true)
        {
			TimeSpan remainingTime = nextRankingResetTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
			// Only the largest units are shown, with no space between number and unit. For
			// example, 1 day 5 hours shows days only, 2 h 30 min shows hours and minutes, 2 h 0
			// min 40 s shows hours only, 5 min 0 s shows minutes only, and under a minute shows
			// seconds.
			if(remainingTime.TotalDays >= 1)
			{
				m_textDescription.text = string.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Days, days);
            }
			else if(remainingTime.TotalHours >= 1)
			{
				if(remainingTime.Minutes >= 1)
				{
					m_textDescription.text = string.Format("{0} : {1}{2} {3}{4}", remainigTimeString, remainingTime.Hours, hours, remainingTime.Minutes, minutes);
				}
				else
				{
					m_textDescription.text = string.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Hours, hours);
				}
			}
			else if (remainingTime.TotalMinutes >= 1)
			{
				if (remainingTime.Seconds >= 1)
				{
					m_textDescription.text = string.Format("{0} : {1}{2} {3}{4}", remainigTimeString, remainingTime.Minutes, minutes, remainingTime.Seconds, seconds);
				}
				else
				{
					m_textDescription.text = string.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Minutes, minutes);
				}
			}
			else
			{
				m_textDescription.text = string.Format("{0} : {1}{2}", remainigTimeString, remainingTime.Seconds, seconds);
			}

			// Yields a single frame, so the label updates every frame while enabled.
			yield return null;
        }
    }

	/// <summary>
	/// Picks, for each group, the stage the player is currently working on.
	/// </summary>
	private void sortAchievementList()
    {
		m_achievements.Clear();

		foreach(List<MissionData> eachGroup in m_totalAchievements.Values)
        {
			// Sorts each group by ascending id, so stages are walked in id order.
			eachGroup.Sort((x1, x2) => 
			{
				return x1.id.CompareTo(x2.id);
			});

			MissionData currentActiveMission = null;
			// Stops at the first stage whose reward is not received. If all are received, the loop
			// ends on the last stage, which stays shown. E.g. ids 101, 102, 103 with only 101
			// claimed select 102.
			for(int index = 0; index < eachGroup.Count; ++index)
            {
				currentActiveMission = eachGroup[index];
				if(!ClientSaveData.CheckMissionRewardReceived(eachGroup[index].id))
                {					
					break;
                }
            }

			m_achievements.Add(currentActiveMission);
		}
    }

	private void tabChanged(int index, bool refresh)
	{
		m_currentTab = (TabType)index;
		if(m_currentTab == TabType.kDaily)
        {
            m_scrollRect.totalCount = m_dailyMissions.Count;
            m_scrollRect.SetUpdateCellEvent(updateDailyMissionCell);
        }
		else
        {
            // The group count equals the size of m_achievements after sortAchievementList, which
            // runs before RefillCells uses the list.
            m_scrollRect.totalCount = m_totalAchievements.Count;
            m_scrollRect.SetUpdateCellEvent(updateAchievementCell);

			sortAchievementList();
        }

        RefillCells();
    }

	/// <summary>
	/// Sorts first so that cell indexes match the order the updaters read. With zero items, the
	/// scroll view is not touched.
	/// </summary>
	public void RefillCells()
    {
        sortList();
        if (m_scrollRect.totalCount > 0)
        {
            m_scrollRect.RefillCells();
        }
    }

	/// <summary>
	/// Orders the current tab's list in three bands: goal reached but unclaimed first, then
	/// unfinished, then claimed. Ties within a band go by ascending id.
	/// </summary>
	private void sortList()
	{
		if (m_currentTab == TabType.kDaily)
		{
			DateTime todayResetTime = TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
			m_dailyMissions.Sort((mission1, mission2) =>
			{
				DSClientData.DailyMissionInfo missionInfo1 = TMonoSingleton<DailyMissionManager>.Instance.FindDailyMissionInfo(mission1.id);
				DSClientData.DailyMissionInfo missionInfo2 = TMonoSingleton<DailyMissionManager>.Instance.FindDailyMissionInfo(mission2.id);

				// Progress counts only if recorded after today's reset. The value is the number of
				// completed goals, e.g. count 12 with goal_count 5 gives 2, which marks the goal
				// as reached.
				BigInteger count1 = missionInfo1.lastCountingTime > todayResetTime ? missionInfo1.count / mission1.goal_count : 0;
				BigInteger count2 = missionInfo2.lastCountingTime > todayResetTime ? missionInfo2.count / mission2.goal_count : 0;

				bool canReceive1 = count1 >= 1;
				bool canReceive2 = count2 >= 1;
				if (canReceive1 && canReceive2)
				{
					if (missionInfo1.lastRewardReceivedTime > todayResetTime && missionInfo2.lastRewardReceivedTime > todayResetTime)
					{
						return mission1.id.CompareTo(mission2.id);
					}
				}
				// A claimed mission sorts after the other one. A claim only counts when the goal
				// is also reached, so a claimed mission with stale progress falls into the
				// unfinished band.
				if (canReceive1 && missionInfo1.lastRewardReceivedTime > todayResetTime)
				{
					return 1;
				}

				if (canReceive2 && missionInfo2.lastRewardReceivedTime > todayResetTime)
				{
					return -1;
				}

				if (canReceive1 && canReceive2)
				{
					return mission1.id.CompareTo(mission2.id);
				}

				// A reached but unclaimed mission goes ahead of an unfinished one.
				if (canReceive1)
				{
					return -1;
				}
				if (canReceive2)
				{
					return 1;
				}

				return mission1.id.CompareTo(mission2.id);
			});
		}
		else
		{
			m_achievements.Sort((mission1, mission2) =>
			{
				// Achievement progress is the manager's running total for the goal type, shared by
				// every mission with that goal_type, not a per-mission counter.
				BigInteger missionCount1 = TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount((MissionGoalType)mission1.goal_type);
				BigInteger missionCount2 = TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount((MissionGoalType)mission2.goal_type);

				BigInteger count1 = missionCount1 / mission1.goal_count;
				BigInteger count2 = missionCount2 / mission2.goal_count;

				bool canReceive1 = count1 >= 1;
				bool canReceive2 = count2 >= 1;
				if(canReceive1 && canReceive2 && ClientSaveData.CheckMissionRewardReceived(mission1.id) && ClientSaveData.CheckMissionRewardReceived(mission2.id))
				{
					return mission1.id.CompareTo(mission2.id);
				}

				if(canReceive1 && ClientSaveData.CheckMissionRewardReceived(mission1.id))
                {
					return 1;
                }
				
				if(canReceive2 && ClientSaveData.CheckMissionRewardReceived(mission2.id))
				{
					return -1;
				}
				
				if(canReceive1 && canReceive2)
                {
					return mission1.id.CompareTo(mission2.id);
                }

				if(canReceive1)
                {
					return -1;
                }
				if(canReceive2)
                {
					return 1;
                }

				return mission1.id.CompareTo(mission2.id);
			});
		}
	}

	/// <summary>
	/// Same steps as RefillCells but calls the scroll view's RefreshCells; used after a claim, when
	/// the item count is unchanged.
	/// </summary>
	public void RefreshCells()
    {
		sortList();
		if (m_scrollRect.totalCount > 0)
		{
			m_scrollRect.RefreshCells();
		}
    }

	private void updateDailyMissionCell(GameObject cellObject, int index)
	{
		UIMissionCell missionCell = cellObject.GetComponent<UIMissionCell>();
		missionCell.SetSelectedEvent(cellSelected);
		// Even indexes use background 1 and odd ones background 2, giving alternating rows.
		missionCell.SetBackgroundSprite((index % 2) != 0 ? m_spriteBackground2 : m_spriteBackground1);

		DSClientData.DailyMissionInfo missionInfo = TMonoSingleton<DailyMissionManager>.Instance.FindDailyMissionInfo(m_dailyMissions[index].id);
		DateTime todayResetTime = TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
		// Compares with >= against the reset time; progress recorded before today's reset is shown
		// as zero.
		bool isReceivedReward = missionInfo.lastRewardReceivedTime >= todayResetTime;
		BigInteger count = missionInfo.lastCountingTime >= todayResetTime ? missionInfo.count : 0;
		
		missionCell.SetMission(index, m_dailyMissions[index], count, isReceivedReward);
	}
	private void updateAchievementCell(GameObject cellObject, int index)
    {
		UIMissionCell missionCell = cellObject.GetComponent<UIMissionCell>();
		missionCell.SetSelectedEvent(cellSelected);
		missionCell.SetBackgroundSprite((index % 2) != 0 ? m_spriteBackground2 : m_spriteBackground1);

		// The progress passed to the cell is the goal-type total, and the claimed flag comes from
		// saved data.
		missionCell.SetMission(index, m_achievements[index], 
			TMonoSingleton<DailyMissionManager>.Instance.GetMissionGoalCount((MissionGoalType)m_achievements[index].goal_type), 
			ClientSaveData.CheckMissionRewardReceived(m_achievements[index].id));
    }

    private void cellSelected(int index)
    {
		// index is the position in the list as last sorted, which is why every claim ends with
		// RefreshCells re-sorting.
		if(m_currentTab == TabType.kDaily)
        {
            CostType rewardType = (CostType)m_dailyMissions[index].reward_type;
            RandomTableTargetData rewardTable = new RandomTableTargetData()
            {
                count = m_dailyMissions[index].reward_count,
                option = m_dailyMissions[index].reward_id,
                target = m_dailyMissions[index].reward_type
            };

            // Grants the reward, then records the claim with the manager, then shows an alert with
            // the same reward type, count and id.
            TMonoSingleton<UserManager>.Instance.AddReward(rewardTable, "일일미션");
            TMonoSingleton<DailyMissionManager>.Instance.ReceiveDailyMissionReward(m_dailyMissions[index].id);
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
				TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
				TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_getmissionreward"),
				rewardType, m_dailyMissions[index].reward_count, m_dailyMissions[index].reward_id, null);
        }
		else
        {
            CostType rewardType = (CostType)m_achievements[index].reward_type;
            RandomTableTargetData rewardTable = new RandomTableTargetData()
            {
                count = m_achievements[index].reward_count,
                option = m_achievements[index].reward_id,
                target = m_achievements[index].reward_type
            };

            TMonoSingleton<UserManager>.Instance.AddReward(rewardTable, "업적");
            TMonoSingleton<DailyMissionManager>.Instance.ReceiveAchievementReward(m_achievements[index].id);
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_getmissionreward"),
                rewardType, m_achievements[index].reward_count, m_achievements[index].reward_id, null);

			// Claiming a stage can move its group to the next stage, so the shown stages are
			// re-picked before re-sorting.
			sortAchievementList();
        }

		RefreshCells();
    }

	public void CancelButtonClicked()
	{
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));

        TMonoSingleton<DailyMissionManager>.Instance.CheckCanReceiveMissionReward();

		// Passes 0 for cancel; OkayButtonClicked passes 1.
		buttonClickEvent(0);
	}

	public void OkayButtonClicked()
	{
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        TMonoSingleton<DailyMissionManager>.Instance.CheckCanReceiveMissionReward();

		buttonClickEvent(1);
	}
}
