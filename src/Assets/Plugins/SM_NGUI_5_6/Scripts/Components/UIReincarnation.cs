/*
 * Runs the reincarnation popup. DrawPopup takes a snapshot of the reincarnation count and the
 * normal-dungeon level, then fills in the passive-buff description, the next-level labels and the
 * current and projected golden-key rewards. A coroutine keeps the reward figures in step with the
 * dungeon level while the popup stays active. Both reincarnation buttons reset the normal dungeon
 * to level 1 and play the dungeon's reincarnation effect, and they apply the player's
 * reincarnation in the effect's completion callback. The premium path asks for confirmation first,
 * doubles the reward and charges crystals. The next-level labels open a tooltip that describes a
 * future reincarnation's buffs and hides itself after five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIReincarnation : UIPopupBase
{
    #region serializefield
    [SerializeField]
    private List<Text> m_textListNextLevel;
    [SerializeField]
    private Text m_textCurrentStatus;
    [SerializeField]
    private Text m_textCurrentReward;
    [SerializeField]
    private Text m_textNextStatus;
    [SerializeField]
    private Text m_textNextReward;
    [SerializeField]
    private Text m_textDescription;
    [SerializeField]
    private CostButton m_costButton;
    #endregion
    /// <summary>
    /// Snapshot of the user's reincarnation count, taken in DrawPopup. updateUIs, the level labels
    /// and the tooltip handler read this copy rather than UserManager.
    /// </summary>
    private int m_currentReincarnationCount = 0;
    /// <summary>
    /// The normal-dungeon level that the reward texts were last drawn for. updateStatusText
    /// compares the live level against it so it redraws only when the level changes.
    /// </summary>
    private int m_currentNormalDungeonLevel = 0;

    [SerializeField]
    RectTransform m_rectBackground;
    [SerializeField]
    RectTransform m_rectArrow;
    [SerializeField]
    ContentSizeFitter m_sizeFitter;
    [SerializeField]
    Text m_textTip;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kReincarnation;
    }

    public override void EnablePopup() 
    {
        #region Ad_Start
        ADManager.Instance.ShowBottomBanner();
        #endregion
    }

    public override void DisablePopup() 
    {
        #region Ad_Start
        ADManager.Instance.HideBottomBanner();
        #endregion
    }

    /// <summary>
    /// Both update methods read the two snapshots set here, so the snapshots are assigned before
    /// either update runs.
    /// </summary>
    public void DrawPopup()
    {
        m_currentReincarnationCount = UserManager.Instance.reincarnationCount;
        m_currentNormalDungeonLevel = DungeonManager.Instance.GetNormalDungeon().Level;

        updateUIs();
        updateCurrentStatusUIs();
    }

    private void updateUIs()
    {
        // Clamped to 0..maximum id, so a count past the end of the table reuses the last entry. A
        // count of 0 means no reincarnation yet and has no data row, which is why it shows the
        // "none" text instead.
        int reincarnationIndex = Mathf.Clamp(m_currentReincarnationCount, 0, LogicDataManager.Instance.ReincarnationDataStorage.maximumReincarnationDataId);
        if (reincarnationIndex == 0)
        {
            m_textDescription.text = LogicDataManager.Instance.StringBagStorage.GetString("ui_none");
        }
        else
        {
            ReincarnationData reincarnationData = LogicDataManager.Instance.ReincarnationDataStorage.ReincarnationDataDict[reincarnationIndex];

            List<PassiveGroupData> passiveGroupDataList = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[reincarnationData.passive_group];

            StringBuilder descBuilder = new StringBuilder();

            for (int i = 0; i < passiveGroupDataList.Count; i++)
            {
                PassiveData tempPassiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[passiveGroupDataList[i].passive_id];

                // The passive level follows the reincarnation count but stops at the passive's own
                // max_level. For example, count 7 with max_level 5 shows the level-5 values.
                int level = Mathf.Min(m_currentReincarnationCount, tempPassiveData.max_level);
                // The localized description is a format string: {0}, {1} and {2} receive the
                // option, condition and time values for the chosen level.
                descBuilder.Append(string.Format(LogicDataManager.Instance.StringBagStorage.GetString(tempPassiveData.desc),
                    CommonLogic.GetCurrentPassiveOptionValue(tempPassiveData, level),
                    CommonLogic.GetCurrentPassiveConditionValue(tempPassiveData, level),
                    CommonLogic.GetCurrentPassiveTimeValue(tempPassiveData, level)));

                // A line break goes only between entries, so the text never ends with an empty
                // line.
                if (i + 1 < passiveGroupDataList.Count)
                {
                    descBuilder.AppendLine();
                }
            }
            
            m_textDescription.text = descBuilder.ToString();
        }

        // Started by name so it can also be stopped by name. It keeps polling the dungeon level
        // while this object's own active flag is on.
        StartCoroutine("updateStatusText");
        
        m_costButton.SetCost(CostType.kCrystal, LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_x2_cost);
        m_costButton.SetButton(OnClickPremiumReincarnationButton);

        // Label i shows count + i, so with count 3 the labels read 3, 4, 5 and so on. Label 0 is
        // therefore the current level, which is why the tooltip handler ignores index 0.
        for (int i = 0; i < m_textListNextLevel.Count; i++)
        {
            m_textListNextLevel[i].text = string.Format("{0}{1}",
                m_currentReincarnationCount + i, LogicDataManager.Instance.StringBagStorage.GetString("resurrection_level"));
        }
    }

    /// <summary>
    /// The current reward treats level minus 1 as the number of stages cleared. It multiplies that
    /// by the resurrection_add of the normal group covering that stage, then applies the player's
    /// percentage bonus and flat bonus.
    /// </summary>
    private void updateCurrentStatusUIs()
    {
        int reincarnationIndex = Mathf.Clamp(m_currentReincarnationCount + 1, 1, LogicDataManager.Instance.ReincarnationDataStorage.maximumReincarnationDataId);
        ReincarnationData currentReincarnationData = LogicDataManager.Instance.ReincarnationDataStorage.ReincarnationDataDict[reincarnationIndex];

        MonsterPosGroupData tempData = getMonsterPosGroupData(m_currentNormalDungeonLevel - 1);
        // For example, level 51 gives 50 cleared stages. With resurrection_add 2 that is 100; a
        // rate of 10 adds 10 and a flat value of 5 adds 5, for 115.
        double amount = ((m_currentNormalDungeonLevel - 1) * tempData.resurrection_add);
        // The rate is a percentage: the amount grows by rate/100 of itself before the flat value
        // is added.
        amount += amount * (UserManager.Instance.userPlayer.m_adjustReincarnationRewardGoldenKeyRate * 0.01) + UserManager.Instance.userPlayer.m_adjustReincarnationRewardGoldenKeyValue;

        m_textCurrentStatus.text = string.Format("{0}: {1}",
            LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_resurrection_stage"),
            m_currentNormalDungeonLevel - 1);
        m_textCurrentReward.text = CommonLogic.ConvertScalingNumber(amount);

        // Projects the reward for going 100 stages further. Level + 99 equals cleared stages +
        // 100, kept between 1 and max_stage of story entry 1.
        int stageLevel = Mathf.Clamp(m_currentNormalDungeonLevel + 99, 1, LogicDataManager.Instance.BattleStoryDataStorage.BattleStoryDataDict[1].max_stage);
        reincarnationIndex = Mathf.Clamp(m_currentReincarnationCount + 1, 1, LogicDataManager.Instance.ReincarnationDataStorage.maximumReincarnationDataId);
        ReincarnationData nextReincarnationData = LogicDataManager.Instance.ReincarnationDataStorage.ReincarnationDataDict[reincarnationIndex];

        tempData = getMonsterPosGroupData(stageLevel);
        amount = (stageLevel * tempData.resurrection_add);
        amount += amount * (UserManager.Instance.userPlayer.m_adjustReincarnationRewardGoldenKeyRate * 0.01) + UserManager.Instance.userPlayer.m_adjustReincarnationRewardGoldenKeyValue;

        m_textNextStatus.text = string.Format("{0} {1}", stageLevel, LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_resurrection_stage_100"));
        m_textNextReward.text = CommonLogic.ConvertScalingNumber(amount);
    }

    /// <summary>
    /// Yields twice per loop, so the level is checked every second frame. The loop ends once the
    /// object's own active flag is off; the next updateUIs call starts it again.
    /// </summary>
    private IEnumerator updateStatusText()
    {
        while (gameObject.activeSelf)
        {
            int currentNormalDungeonLevel = DungeonManager.Instance.GetNormalDungeon().Level;

            if (m_currentNormalDungeonLevel != currentNormalDungeonLevel)
            {
                m_currentNormalDungeonLevel = currentNormalDungeonLevel;
                updateCurrentStatusUIs();
            }

            yield return null;
            yield return null;
        }
    }

    public void OnClickCloseButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent((int)ButtonType.kCancel);
    }

    /// <summary>
    /// Free reincarnation is allowed only when the level exceeds resurrection_min_stage, meaning at
    /// least that many stages are cleared. The popup reports kOk whether or not that requirement
    /// was met.
    /// </summary>
    public void OnClickReincarnationButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        double noralDungeonLevel = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_min_stage;

        if (DungeonManager.Instance.GetNormalDungeon().Level >= noralDungeonLevel + 1)
        {
            Action action = () =>
                {
                    // Read before the dungeon is reset, so the count, the data row and the reward
                    // all describe the run being ended.
                    int previousReincarnationCount = UserManager.Instance.reincarnationCount;
                    int reincarnationIndex = Mathf.Clamp(previousReincarnationCount + 1, 1, LogicDataManager.Instance.ReincarnationDataStorage.maximumReincarnationDataId);
                    ReincarnationData tempData = LogicDataManager.Instance.ReincarnationDataStorage.ReincarnationDataDict[reincarnationIndex];
					
					// Must be read before Level is set to 1 below. Otherwise the reward would be
					// based on 1 - 1 = 0 cleared stages.
					int dungeonLevel = DungeonManager.Instance.GetNormalDungeon().Level - 1;
					MonsterPosGroupData monsterPosGroupData = getMonsterPosGroupData(dungeonLevel);
					// This is the base reward only; the player's rate and flat bonuses are not
					// applied at this point.
					double rewardGoldenKey = dungeonLevel * monsterPosGroupData.resurrection_add;
				
                    DungeonNormal normalDungeon = DungeonManager.Instance.GetNormalDungeon();
                    // The reset and stop happen right away. Pet and dungeon reincarnation run
                    // inside the effect, and the player update waits for the effect's completion
                    // callback.
                    normalDungeon.Level = 1;
                    normalDungeon.ChangeState(DungeonState.kStop);

                    System.Action playEffect = () =>
                        {
                            UserManager.Instance.userPet.ReincarnationPets();
                            normalDungeon.Reincarnation();
                        };

                    // Runs once the effect finishes. It applies the data row and reward to the
                    // player, refreshes the contents that reincarnation unlocks, logs analytics
                    // with the new count (previous + 1) and checks count-based tutorials.
                    System.Action callBack = () =>
                        {
                            UserManager.Instance.userPlayer.Reincarnation(tempData, rewardGoldenKey);

                            (UIManager.Instance.GetUI(UIType.kGame) as UIGame).CheckReincarnationOpenContents();

                            DSGoogleAnalyticsV4Support.LogEvent(AnalyticsCategory.Reincarnation, AnalyticsAction.Reincarnation_Normal, string.Empty, 1);

                            SPASIgaworksSupport.SetAppEvent(previousReincarnationCount + 1);

                            TutorialManager.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kReincarnationCount, previousReincarnationCount + 1);
                        };

                    DungeonManager.Instance.GetNormalDungeon().PlayReincarnationEffect(playEffect, callBack);

                    // Sent immediately with the new count, not from the completion callback.
                    sendAdbrixReincarnationExperience(previousReincarnationCount + 1);
                };

            action();
        }
        else
        {
            // ToString("n0") prints the required stage with group separators, for example 1000 as
            // 1,000 in an English culture.
            UIManager.Instance.PopupController.DisplayAlertPopup(
                LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"),
                string.Format(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_reincarnation_fail1"), noralDungeonLevel.ToString("n0")), null);
        }

        buttonClickEvent((int)ButtonType.kOk);
    }

    /// <summary>
    /// Premium reincarnation first computes a doubled reward from the current level, then shows a
    /// confirmation popup priced in crystals. All checks and changes wait until the OK button is
    /// pressed.
    /// </summary>
    public void OnClickPremiumReincarnationButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        double cost = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_x2_cost;

        // These values are captured now, before the popup opens. If the level changes while the
        // popup is open, the reward granted is still the one computed here.
        int previousReincarnationCount = UserManager.Instance.reincarnationCount;
        int reincarnationIndex = Mathf.Clamp(previousReincarnationCount + 1, 1, LogicDataManager.Instance.ReincarnationDataStorage.maximumReincarnationDataId);
        ReincarnationData tempData = LogicDataManager.Instance.ReincarnationDataStorage.ReincarnationDataDict[reincarnationIndex];

        int dungeonLevel = DungeonManager.Instance.GetNormalDungeon().Level - 1;
        MonsterPosGroupData monsterPosGroupData = getMonsterPosGroupData(dungeonLevel);
        // Twice the free reward. For example, 50 cleared stages with resurrection_add 2 gives 200.
        double rewardGoldenKey = dungeonLevel * monsterPosGroupData.resurrection_add * 2;

        Action<int> buyAction = (index) =>
            {
                // Any other button does nothing here.
                if (index == (int)ButtonType.kOk)
                {
                    double noralDungeonLevel = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_min_stage;

                    // The level and crystal balance are checked again at confirmation time, since
                    // either may have changed while the popup was open.
                    if (DungeonManager.Instance.GetNormalDungeon().Level >= noralDungeonLevel + 1)
                    {
                        if (UserManager.Instance.IsEnoughCost(CostType.kCrystal, cost))
                        {
                            DungeonNormal normalDungeon = DungeonManager.Instance.GetNormalDungeon();
                            normalDungeon.Level = 1;
                            normalDungeon.ChangeState(DungeonState.kStop);

                            System.Action playEffect = () =>
                                {
                                    UserManager.Instance.userPet.ReincarnationPets();
                                    normalDungeon.Reincarnation();
                                };

                            System.Action callBack = () =>
                                {
                                    // Crystals are deducted only in the completion callback, after
                                    // the effect. The spend is then logged and passed to
                                    // ChangeCost with the same negative amount.
                                    UserManager.Instance.AddCost(CostType.kCrystal, -cost);

                                    DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(CostType.kCrystal), AnalyticsAction.Reincarnation_Premium, string.Empty, cost);

                                    SPASIgaworksSupport.SetAppEvent(previousReincarnationCount + 1);

                                    ConsumeCostData consumeCostData = new ConsumeCostData();
                                    consumeCostData.type = CostType.kCrystal;
                                    consumeCostData.cost = -cost;
                                    consumeCostData.description = "환생(강화)";
                                    consumeCostData.option = (previousReincarnationCount + 1).ToString();
                                    UserManager.Instance.ChangeCost(consumeCostData);

                                    UserManager.Instance.userPlayer.Reincarnation(tempData, rewardGoldenKey);

                                    (UIManager.Instance.GetUI(UIType.kGame) as UIGame).CheckReincarnationOpenContents();

                                    DSGoogleAnalyticsV4Support.LogEvent(AnalyticsCategory.Reincarnation, AnalyticsAction.Reincarnation_Premium, string.Empty, 1);

                                    TutorialManager.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kReincarnationCount, previousReincarnationCount + 1);
                                };

                            DungeonManager.Instance.GetNormalDungeon().PlayReincarnationEffect(playEffect, callBack);

                            sendAdbrixReincarnationExperience(previousReincarnationCount + 1);

                            // Only this success path reports kOk to the reincarnation popup; both
                            // failure branches show an alert instead.
                            buttonClickEvent((int)ButtonType.kOk);
                        }
                        else
                        {
                            UIManager.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                        }
                    }
                    else
                    {
                        UIManager.Instance.PopupController.DisplayAlertPopup(
                            LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"),
                            string.Format(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_reincarnation_fail1"), noralDungeonLevel.ToString("n0")), null);
                    }
                }
            };

        PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
        popupViewDelegate.ButtonClicked += buyAction;

        // The displayed reward includes the player's percentage and flat bonuses, matching
        // updateCurrentStatusUIs. The rewardGoldenKey passed to Reincarnation stays unadjusted.
        double totalRewardGoldKey = rewardGoldenKey + rewardGoldenKey * (UserManager.Instance.userPlayer.m_adjustReincarnationRewardGoldenKeyRate * 0.01) + UserManager.Instance.userPlayer.m_adjustReincarnationRewardGoldenKeyValue;
        UIManager.Instance.PopupController.DisplaySellPopup(
            LogicDataManager.Instance.StringBagStorage.GetString("popup_title_resurrection_x2"),
            LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_resurrection_x2"),
            true, CostType.kGoldenKey, totalRewardGoldKey,
            true, CostType.kCrystal, cost, popupViewDelegate);
    }

    /// <summary>
    /// Reports a first-time milestone only for counts 1 to 5, 10, 30 and 50; any other count sends
    /// nothing.
    /// </summary>
    private void sendAdbrixReincarnationExperience(int count)
    {
        if (count == 1 || count == 2 || count == 3 || count == 4 || count == 5
            || count == 10 || count == 30 || count == 50)
        {
            SPASIgaworksSupport.FirstTimeExperience(string.Format("reincarnation_{0}", count));
        }
    }

    /// <summary>
    /// Among the normal-dungeon groups whose last_stage_id is at or above level, returns the one
    /// with the smallest last_stage_id, which is the group covering that stage. With groups ending
    /// at 100 and 200, level 150 yields the 200 group and level 100 yields the 100 group. Returns
    /// null when no group reaches that level.
    /// </summary>
    private MonsterPosGroupData getMonsterPosGroupData(int level)
    {
        MonsterPosGroupData data = null;
        foreach (KeyValuePair<int, MonsterPosGroupData> kvp in LogicDataManager.Instance.MonsterPosGroupDataStorage.MonsterPosGroupDataDict)
        {
            if (level <= kvp.Value.last_stage_id && kvp.Value.dungeon_type == (int)DungeonType.kNormal)
            {
                if (data != null)
                {
                    if (kvp.Value.last_stage_id < data.last_stage_id)
                    {
                        data = kvp.Value;
                    }
                }
                else
                {
                    data = kvp.Value;
                }
            }
        }
		
		return data;
    }
    
    /// <summary>
    /// Hides the tip background and arrow together; the timer in displaying calls this.
    /// </summary>
    public void Hide()
    {
        m_rectBackground.gameObject.SetActive(false);
        m_rectArrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// The arrow goes exactly to PosX, but the background is clamped to stay within 340 of centre
    /// minus half its width. With a 200-wide background the limit is 240, so PosX 300 puts the
    /// arrow at 300 and the background at 240.
    /// </summary>
    public void ShowTip(float PosX, string tip)
    {
        // Stopping any running timer means each new tip gets a full five seconds.
        StopCoroutine("displaying");

        m_rectArrow.anchoredPosition = new Vector2(PosX, m_rectArrow.anchoredPosition.y);
        float area = 340f - (m_rectBackground.sizeDelta.x * 0.5f);
        if (Math.Abs(PosX) > area)
        {
            PosX = PosX > 0 ? area : -area;
        }
        m_rectBackground.gameObject.SetActive(true);
        m_rectBackground.anchoredPosition = new Vector2(PosX, m_rectBackground.anchoredPosition.y);
        m_textTip.text = tip;
        
        m_rectArrow.gameObject.SetActive(true);

        StartCoroutine("displaying");
    }

    /// <summary>
    /// Waits one frame so the new text is in place, then forces the size fitter and layout to
    /// recompute before hiding the tip after five seconds.
    /// </summary>
    private IEnumerator displaying()
    {
        yield return null;
        m_sizeFitter.SetLayoutVertical();
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_sizeFitter.transform as RectTransform);
        yield return new WaitForSeconds(5);
        Hide();
    }

    /// <summary>
    /// Index 0 is the current level's label and shows no tooltip. Any other index describes the
    /// buffs at count + index, clamped to the table, with passive levels capped as in updateUIs.
    /// The tip is anchored over the clicked label.
    /// </summary>
    public void OnClickNextReincarnationBuffToolTipButton(int index)
    {
        if (index == 0) { return; }

        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        int reincarnationIndex = Mathf.Clamp(m_currentReincarnationCount + index, 1, LogicDataManager.Instance.ReincarnationDataStorage.maximumReincarnationDataId);
        ReincarnationData reincarnationData = LogicDataManager.Instance.ReincarnationDataStorage.ReincarnationDataDict[reincarnationIndex];

        List<PassiveGroupData> passiveGroupDataList = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[reincarnationData.passive_group];

        StringBuilder descBuilder = new StringBuilder();

        for (int i = 0; i < passiveGroupDataList.Count; i++)
        {
            PassiveData tempPassiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[passiveGroupDataList[i].passive_id];

            int level = Mathf.Min(m_currentReincarnationCount + index, tempPassiveData.max_level);
            descBuilder.Append(string.Format(LogicDataManager.Instance.StringBagStorage.GetString(tempPassiveData.desc),
                CommonLogic.GetCurrentPassiveOptionValue(tempPassiveData, level),
                CommonLogic.GetCurrentPassiveConditionValue(tempPassiveData, level),
                CommonLogic.GetCurrentPassiveTimeValue(tempPassiveData, level)));

            if (i + 1 < passiveGroupDataList.Count)
            {
                descBuilder.AppendLine();
            }
        }

        ShowTip(m_textListNextLevel[index].rectTransform.anchoredPosition.x, descBuilder.ToString());
    }
}
