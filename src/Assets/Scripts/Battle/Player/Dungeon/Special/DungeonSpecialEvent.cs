/*
 * Event version of the special dungeon. It keeps the inherited battle, timer and revive flow and
 * replaces only the clear reward, which comes solely from the random table. Its constructor sets
 * the same fields as the base constructor.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;

public class DungeonSpecialEvent : DungeonSpecial
{
    public DungeonSpecialEvent(DungeonType type) : base(type)
    {
        m_passiveTaskDict = new Dictionary<string, Task>();

        m_monsterPosGroupDataStorage = TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage;

        Level = 1;
        m_reviveAllCount = 0;
        m_timeCheck = true;
    }

    /// <summary>
    /// No clear_cost reward is paid here. A successful clear_random_ratio roll grants one random
    /// table entry, records it and shows it in the clear popup; otherwise the popup gets null.
    /// taskDone runs on a button click either way.
    /// </summary>
    protected override void clearDungeonReward(Action taskDone)
    {
        PopupViewDelegate eventHandler = new PopupViewDelegate();
        eventHandler.ButtonClicked += (index) =>
        {
            taskDone();
        };

        if (CommonLogic.CheckChance(battleTotalData.clear_random_ratio) == true)
        {
            RandomTableData randomTableData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[battleTotalData.clear_random_id];
            RandomTableTargetData rewardProb = RandomUtility.GenerateProbResult(randomTableData.probList);

			TMonoSingleton<UserManager>.Instance.AddReward(rewardProb, "이벤트던전클리어");

            ConsumeCostData consumeCost = new ConsumeCostData();
            consumeCost.type = (CostType)rewardProb.target;
            consumeCost.cost = rewardProb.count;
            consumeCost.description = "이벤트던전 클리어";
            consumeCost.option = rewardProb.option.ToString();
            TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCost);

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayDungeonClearPopup(rewardProb, eventHandler);
        }
        else
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayDungeonClearPopup(null, eventHandler);
        }
    }
}
