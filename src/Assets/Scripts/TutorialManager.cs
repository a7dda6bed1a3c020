/*
 * Decides when tutorial popups are shown and grants their rewards. Initialize groups the tutorial
 * data from LogicDataManager by open condition and count, and places each follow-up tutorial in
 * its prerequisite's group. CheckTutorialOpenCount queues a group whose first tutorial is not yet
 * saved as seen. A coroutine shows the queue one group per frame whenever no scene is loading,
 * saving the first tutorial's id and granting rewards as each group is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TutorialManager : PelbeLor.Library.TMonoSingleton<TutorialManager>
{
	public enum TutorialOpenCondition //튜토리얼 오픈 조건
	{
		kInvalid = 0,
		kNormalDungeonStage = 1,
		kNormalDungeonStageClear = 2,
		kReincarnationCount = 3,
		kPurchaseFirstPet = 4,
		kPurchaseFirstTreasure = 5,
		kGetFirstPet = 6,
		kReincarnationAndNormalDungeonStage = 7,
	}

	public enum UIViewType //튜토리얼 UI 타입
	{
		kInvalid = 0,
		kEquipment_Weapon = 1,
		kEquipment_Armor,
		kCharacterPassive,
		kPet_Level,
		kPet_Party,
		kPet_Store,
		kTreasure_Level,
		kTreasure_Store,
		kDungeon_List,
		kDungeon_Detail_SoulStone,
		kDungeon_Detail_Gold,
		kDungeon_Detail_Hammer,
		kDungeon_Detail_Sword,
		kDungeon_Detail_Bow,
		kDungeon_Detail_Wand,
		kMainStore_Normal,
		kMainStore_Item,
		kMainStore_Buff,
		kMainStore_Crystal,
		kMainStore_Package,
		kReincarnationPopup,
		kUserInformationPopup,
		kCollectionPopup_Pet,
		kCollectionPopup_Treasure,
		kMissionPopup_Daily,
		kMissionPopup_Achievement,
	}

	/// <summary>
	/// Maps condition to count to an ordered list of tutorials shown together. The queue holds
	/// these same list instances, so duplicates are detected by reference.
	/// </summary>
	private Dictionary<TutorialOpenCondition, Dictionary<int, List<TutorialData>>> tutorialDataDict;
	private List<List<TutorialData>> displayingTutorialPopups = new List<List<TutorialData>>();

	public override void Initialize()
	{
		ClearTutorialPopups();
		setTutorialDataDict();
	}

	private void setTutorialDataDict()
	{
		tutorialDataDict = new Dictionary<TutorialOpenCondition, Dictionary<int, List<TutorialData>>>();
		// Every condition gets an empty inner map up front, so the lookup by condition in
		// CheckTutorialOpenCount always finds a key.
		foreach (TutorialOpenCondition c in Enum.GetValues(typeof(TutorialOpenCondition)))
		{
			tutorialDataDict.Add(c, new Dictionary<int, List<TutorialData>>());
		}

		foreach (var item in PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.TutorialDataStorage.TutorialDataDict)
		{
			TutorialOpenCondition tutorialConditionType = (TutorialOpenCondition)item.Value.type;
			// A tutorial with no prerequisite starts or joins the group for its own type and
			// type_count.
			if (item.Value.pre_tutorial == 0)
			{
				if (!tutorialDataDict[tutorialConditionType].ContainsKey(item.Value.type_count))
				{
					tutorialDataDict[tutorialConditionType].Add(item.Value.type_count, new List<TutorialData>());
				}
				tutorialDataDict[tutorialConditionType][item.Value.type_count].Add(item.Value);
			}
			else
			{
                // A tutorial with a prerequisite is appended to the group for that prerequisite's
                // type and type_count, so it shows in the same popup sequence. That group must
                // already exist when this entry is reached.
                TutorialData tutorialData = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.TutorialDataStorage.TutorialDataDict[item.Value.pre_tutorial];
                tutorialDataDict[(TutorialOpenCondition)tutorialData.type][tutorialData.type_count].Add(item.Value);
			}
		}
	}

	public override void Destroy()
	{

	}

	public void ClearTutorialPopups() 
	{
		// The coroutine is stopped by name because it is started by name, and Unity stops a
		// coroutine by name only in that case.
		StopCoroutine("displayTutorialPopup");
		displayingTutorialPopups.Clear();
	}

    // 스테이지 클리어 시 튜토리얼 확인하는 방법
    // 조건의 type과 type_id에 일치하는 컨텐츠 값
	public void CheckTutorialOpenCount(TutorialOpenCondition condition, int count)
	{
		// Example: kNormalDungeonStage with count 5 queues the group at key 5 only if that group
		// exists, its first tutorial id is not saved, and the same list is not already queued. The
		// seen state is tracked by the first id alone.
		if (tutorialDataDict[condition].ContainsKey(count) && !ClientSaveData.CheckTutorial(tutorialDataDict[condition][count][0].id) && !displayingTutorialPopups.Contains(tutorialDataDict[condition][count]))
		{
			displayingTutorialPopups.Add(tutorialDataDict[condition][count]);
			// Restarting the coroutine picks up the new entry whether or not one was already
			// running.
			StopCoroutine("displayTutorialPopup");
			StartCoroutine("displayTutorialPopup");
		}
	}

	IEnumerator displayTutorialPopup()
	{
		while(true)
		{
			// While a scene loads nothing is shown, and the loop only waits a frame before
			// checking again.
			if (!PelbeLor.Library.TMonoSingleton<SceneManager>.Instance.IsLoading)
			{
				if(displayingTutorialPopups.Count>0)
				{
					List<TutorialData> tutorialDataList = displayingTutorialPopups[0];
					PelbeLor.Library.TMonoSingleton<UIManager>.Instance.PopupController.DisplayTutorialPopup(tutorialDataList);
					// The group counts as seen as soon as the popup is requested, not when the
					// player closes it.
					ClientSaveData.SaveTutorial(tutorialDataList[0].id);
                    // 튜토리얼 끝나면 보내는 보상 주는 곳, 우편물로.
					checkReward(tutorialDataList);
					displayingTutorialPopups.RemoveAt(0);
				}
			    else
			    {
			        // An empty queue ends the coroutine, and the next CheckTutorialOpenCount
			        // starts it again.
			        break;
			    }
			}
            // cf) yield return null; 프레임을 넘어서 while 문이 끝날때까지 실행됨
			yield return null;
		}
	}

	private void checkReward(List<TutorialData> dataList)
	{
		for(int i=0;i<dataList.Count;i++)
		{
			TutorialData tutorialData = dataList[i];
			// Entries whose reward type is kNone give nothing. Any other entry becomes a reward
			// with reward_type as its target, reward_count as its count and reward_id as its
			// option.
			if(tutorialData.reward_type != (int)CostType.kNone)
			{
				RandomTableTargetData rewardData = new RandomTableTargetData();
                rewardData.target = tutorialData.reward_type;
				rewardData.count = tutorialData.reward_count;
				rewardData.option = tutorialData.reward_id;
				PelbeLor.Library.TMonoSingleton<UserManager>.Instance.AddReward(rewardData, "튜토리얼보상");
			}
		}
	}


}
