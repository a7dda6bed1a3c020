/*
 * Runs the normal story dungeon: it builds each stage's enemy from stage-range monster group data,
 * pays kill rewards, offers a paid revive when the user's party is wiped, and manages fever and
 * reincarnation effects. The base Dungeon drives it through overrides: level changes are clamped
 * and persisted, elapsed time feeds the enemy buff timer, and creature deaths decide whether a
 * stage is cleared or failed. Stage data chosen in getLevelEnemy (m_posGroupData) is reused
 * afterwards by reward calculations, so an enemy must be generated before rewards or time-based
 * passives are evaluated. Passives add to kill-reward modifiers that GetRewardCost reads on every
 * kill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;
using DSClientData;

public class DungeonNormal : Dungeon
{
    /// <summary>
    /// Cached monster position group table; getMonsterPosGroupData scans it to find the group
    /// covering a stage.
    /// </summary>
    MonsterPosGroupDataStorage m_monsterPosGroupDataStorage;
    /// <summary>
    /// Battle story row with key 1, the base monster attack and HP that getCreatureInfos scales per
    /// stage.
    /// </summary>
    BattleStoryData m_battleStoryData;
    ReincarnationEffect m_reincarnationEffect;
    FeverEffect m_feverEffect;
    /// <summary>
    /// Random box settings for the current stage range, picked by
    /// SetCurrenctBattleStoryRandomBoxData; while null, neither the in-battle reward box nor the
    /// clear bonus box is rolled.
    /// </summary>
    BattleStoryRandomBoxData m_randomBoxData;
    
    /// <summary>
    /// stop flag.
    /// </summary>
	bool m_isStopped;
    /// <summary>
    /// Passives currently applied to this dungeon; ToTarget adds and EndPassive removes one entry
    /// each.
    /// </summary>
    List<Passive> m_appliedPassives = new List<Passive>();
    /// <summary>
    /// Group data of the most recently generated enemy; GetRewardCost and the time-gold passive
    /// read it, so it must be set by getLevelEnemy first.
    /// </summary>
    MonsterPosGroupData m_posGroupData;
    double m_adjustEnemyAttackValue = 0.0;
    double m_adjustEnemyAttackRate = 0.0;
    double m_adjustEnemyHealthValue = 0.0;
    double m_adjustEnemyHealthRate = 0.0;
    /// <summary>
    /// Kill-reward modifiers kept by enablePassive/disablePassive: a flat amount and a percentage,
    /// both applied in GetRewardCost.
    /// </summary>
    double m_adjustKillRewardCostValue = 0.0;
    double m_adjustKillRewardCostRate = 0.0;
    Dictionary<string, Task> m_passiveTaskDict = new Dictionary<string, Task>();
    
    /// <summary>
    /// Earliest UTC time another reward box may appear; MinValue makes the first box eligible at
    /// once.
    /// </summary>
    DateTime m_rewardBoxCooltime = DateTime.MinValue;

    static private Action created;

    static private Action destroyed;

    /// <summary>
    /// Loads the stage tables and creates the reincarnation and fever effect objects once, parking
    /// them far from the play area until a Play method moves them into view.
    /// </summary>
    public DungeonNormal(DungeonType type)
        : base(type)
    {
        m_monsterPosGroupDataStorage = TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage;
        m_battleStoryData = TMonoSingleton<LogicDataManager>.Instance.BattleStoryDataStorage.BattleStoryDataDict[1];
        m_reincarnationEffect = InstantiationHelper.Instantiate<ReincarnationEffect>(
            Resources.Load<GameObject>("Reincarnation"), null);
        m_reincarnationEffect.transform.position = new Vector3(5000f, 5000f, 5000f);

        m_feverEffect = InstantiationHelper.Instantiate<FeverEffect>(
        Resources.Load<GameObject>("SpeedSkip_Effect"), null);
        m_feverEffect.transform.position = new Vector3(5000f, 5000f, 5000f);
        m_feverEffect.transform.localScale = new Vector3(2.1f,1.15f,1f);
    }

	/// <summary>
	/// Keeps the dungeon level between 1 and the story's max_stage, so with max_stage 500 a request
	/// for 0 becomes 1 and 600 becomes 500.
	/// </summary>
	protected override int clampDungeonLevel(int value)
	{
        return Mathf.Clamp(value, 1, TMonoSingleton<LogicDataManager>.Instance.BattleStoryDataStorage.BattleStoryDataDict[1].max_stage);
	}

	/// <summary>
	/// Persists the new current level; only when it exceeds the user's best cleared level is the
	/// best level raised, saved and the game UI asked to unlock contents. The weekly ranking score
	/// is submitted on every change, higher or not.
	/// </summary>
	protected override void dungeonLevelChanged(int level)
	{
        ClientSaveData.SaveCurrentNormalDungeonLevel(level);

        if (TMonoSingleton<UserManager>.Instance.LastClearNormalDungeonLevel < level)
        {
            TMonoSingleton<UserManager>.Instance.LastClearNormalDungeonLevel = level;
            ClientSaveData.SaveLastNormalDungeonLevel(level);

            UIGame ui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            if (null != ui)
            {
                ui.CheckLastStageOpenContents();
            }
        }

        updateStageRankingScore(level);
	}

    /// <summary>
    /// 스테이지 랭킹(주)
    /// </summary>
    private void updateStageRankingScore(int stage)
    {
        // Sends the stage number as the weekly ranking score.
        TMonoSingleton<UserManager>.Instance.userRanking.RequestRankingSetScore(
            "weeklyscore_season2",
            stage);
    }

    /// <summary>
    /// Play time grows on every tick, but the enemy buff timer advances and is checked only while
    /// the dungeon is in the play state, so pauses and stage moves do not build up enemy buffs.
    /// </summary>
    protected override void updateTime(double seconds)
    {        
        GetUser().AddPlayTime(seconds);
        if(m_stateController.CurrentState == DungeonState.kPlay)
        {
            m_enemyBuffTimer += seconds;  
            checkEnemyBuff();
        }
    }

	/// <summary>
	/// Builds the enemy for the current level, installs it as the dungeon's enemy and resets enemy
	/// buffs. It then may show a reward box: the cooldown must have expired, the chance roll must
	/// pass, and the game UI must exist without a box already showing.
	/// </summary>
	public override Player GenerateCurrentLevelMonster()
    {
        Player enemy = PlayerFactory.CreatePlayer(getLevelEnemy((int)m_level));
        enemy.GetCreatureGroup().AddCreature(enemy.GetPlayerInfo().creatureInfos);
        SetPlayerHealthSlider(enemy);
        SetEnemy(enemy);
        
        resetEnemyBuff();

        if(m_randomBoxData != null && enableRewardBoxCooltime())
        {
            int boxID = 0;
            var targetBox = m_randomBoxData.battle_story_randombox_id;
            var noAdsbox = m_randomBoxData.battle_story_randombox_noads_id;
            // A second roll decides between the no-ads box and the normal box; the chosen box's
            // random table then yields one reward.
            if (CommonLogic.CheckChance(m_randomBoxData.battle_story_randombox_ratio))
            {
                UIGame ui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
                if (null != ui && ui.IsRewardBoxDisplaying() == false)
                {
                    bool isNoAds = CommonLogic.CheckChance(m_randomBoxData.battle_story_randombox_noads_ratio);
                    boxID = isNoAds ? noAdsbox : targetBox;
                    RandomTableData boxData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[boxID];
                    RandomTableTargetData targetData = RandomUtility.GenerateProbResult<RandomTableTargetData>(boxData.probList);

                    ui.SetRewardBox(targetData, isNoAds);
                    // The cooldown starts only when the UI invokes this callback, not when the box
                    // is displayed, so a box the UI never reports back on leaves the cooldown
                    // unchanged.
                    ui.SetRewardBoxCooltimeAction(()=> 
                    {
                        m_rewardBoxCooltime = DateTime.UtcNow.AddSeconds(m_randomBoxData.battle_story_randombox_cooltime);
                    });
                    ui.DisplayRewardBox(true, m_randomBoxData.battle_story_randombox_time);
                }
            }
        }        
        
        return enemy;
    }

    /// <summary>
    /// Walks the random box groups and stops at the first whose clear range contains the current
    /// level. The field is assigned before each test, so when no range matches it ends up holding
    /// the last group visited.
    /// </summary>
    public void SetCurrenctBattleStoryRandomBoxData()
    {
        var list = TMonoSingleton<LogicDataManager>.Instance.BattleStoryRandomBoxDataStorage.BattleStoryRandomBoxDataDict;
        foreach (var group in list.Values)
        {
            m_randomBoxData = group;
            if ((int)m_level >= group.battle_story_clear_random_start && (int)m_level <= group.battle_story_clear_random_end)
            {
                break;
            }
        }
    }

    /// <summary>
    /// True once the stored cooldown time lies in the past.
    /// </summary>
    bool enableRewardBoxCooltime()
    {
        return m_rewardBoxCooltime < DateTime.UtcNow;
    }

    void generateRandomBox()
    {        
        
    }

    public override void SetPlayerHealthSlider(Player player)
    {
        
    }

    /// <summary>
    /// The base handler runs first; a pending reset skips all stage logic. User deaths can end the
    /// stage as a failure, enemy deaths pay rewards and can end it as a clear. m_endStage guards
    /// both outcomes so each fires only once per stage.
    /// </summary>
    protected override void creatureDied(Creature creature)
    {
        base.creatureDied(creature);

        if (m_resetFlag)
        {
            return;
        }

		if (creature.GetPlayerType() == PlayerType.kUser)
		{
            GetUser().DieCreature(creature);

            // Failure triggers only when every user creature is dead and the stage has not already
            // ended.
            if (checkAllDied(m_user.GetCreatureGroup().GetCreatures())
				&& false == m_endStage)
            {
                m_endStage = true;
                DungeonFailed();
            }
        }
        else
        {
            // Unsubscribes first so the same creature cannot pay a second reward if Died is raised
            // again.
            creature.Died -= creatureDied;
            GetUser().AddKillCount();
            CostType costType = CostType.kNone;
            // The reward comes from the enemy player and the current group data, not from the
            // individual creature, so each kill pays the same amount.
            double cost = GetRewardCost(m_enemy, out costType);
			TMonoSingleton<SoundManager>.Instance.PlaySFX(
				global::DSAudioClipBox.GetAudioClip(AudioClipType.fx_goldGet));
			if (null != creature &&
				null != creature.GetRenderer().GetRootObject())
			{
				
                EffectFunc effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.Coin_effect);
				effect.transform.position = creature.GetRenderer().GetPosition();
			}

            // Once every enemy creature is both dead and disposed, this kill's reward is paid
            // through enemyCreatureAllDied together with the stage clear instead of the per-kill
            // branch below.
            if (checkAllDied(m_enemy.GetCreatureGroup().GetCreatures())
            && checkAllDisposed(m_enemy.GetCreatureGroup().GetCreatures()))
            {
                if (false == m_endStage)
                {
                    m_endStage = true;
                    enemyCreatureAllDied(costType, cost);
                }
            }
            else
            {
				// Gold from ordinary kills is added without saving, while other currencies go
				// through AddCost; both are then recorded via ChangeCost.
				if (CostType.kGold == costType)
				{
					TMonoSingleton<UserManager>.Instance.AddGoldDontSave(costType, cost);
				}
				else
				{
					TMonoSingleton<UserManager>.Instance.AddCost(costType, cost);
				}
                ConsumeCostData consumeData = new ConsumeCostData();
                consumeData.type = costType;
                consumeData.cost = cost;
                consumeData.description = "일반던전 몹처치";
                consumeData.option = string.Empty;
				TMonoSingleton<UserManager>.Instance.ChangeCost(consumeData);
            }
        }
    }

    /// <summary>
    /// Pays the final kill's reward and logs it to analytics, removes the user creatures' health
    /// sliders, may grant a clear bonus from the random box table, counts a daily mission clear and
    /// then moves to the next stage.
    /// </summary>
    private void enemyCreatureAllDied(CostType costType, double cost)
    {
        TMonoSingleton<UserManager>.Instance.AddCost(costType, cost);

        DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(costType), AnalyticsAction.KillEnemy,
            string.Empty, cost);

        ConsumeCostData consumeData = new ConsumeCostData();
        consumeData.type = costType;
        consumeData.cost = cost;
        consumeData.description = "일반던전 몹처치";
        consumeData.option = string.Empty;
		TMonoSingleton<UserManager>.Instance.ChangeCost(consumeData);

        List<Creature> creatures = m_user.GetCreatureGroup().GetCreatures();
        for (int i = 0; i < creatures.Count; ++i)
        {
            if (null != creatures[i].healthSlider)
            {
                creatures[i].healthSlider.Remove();
                creatures[i].healthSlider = null;
            }
        }


        // The clear bonus needs random box data and a successful roll of the clear ratio; its
        // reward is added to the user and shown in an alert popup.
        if(m_randomBoxData != null && CommonLogic.CheckChance(m_randomBoxData.battle_story_clear_random_ratio))
        {
            var boxid = m_randomBoxData.battle_story_clear_random_id;
            RandomTableData boxData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[boxid];
            RandomTableTargetData targetData = RandomUtility.GenerateProbResult<RandomTableTargetData>(boxData.probList);
            
            TMonoSingleton<UserManager>.Instance.AddReward(targetData, "일반던전클리어");
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(
                    "popup_title_mail_reward"),
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(
                "popup_desc_sweepclear"), (CostType)targetData.target, targetData.count, targetData.option);
        }
        TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(
           MissionGoalType.kClearNormalStage, 1);
        
        ChangeState(DungeonState.kMoveStage);
    }

	/// <summary>
	/// Applies kill-reward passives to the base reward: with a base of 100, a rate of 20 and a flat
	/// value of 5, the result is 100 + 100 × 20 × 0.01 + 5 = 125.
	/// </summary>
	private double GetRewardCost(Player player, out CostType costType)
	{
        double singleCost = player.GetRewardCost(m_posGroupData, out costType);
        return singleCost + singleCost * m_adjustKillRewardCostRate * 0.01 + m_adjustKillRewardCostValue;
	}

    /// <summary>
    /// Stop and Start toggle the flag that DungeonFailed checks to skip the revive flow.
    /// </summary>
    public void Stop()
    {
        m_isStopped = true;
    }

    public void Start()
    {
        m_isStopped = false;
    }

    /// <summary>
    /// Handles a wiped user party. User revives are disabled first, even when the dungeon is
    /// stopped and the method returns early. Otherwise the device may vibrate, surviving enemies go
    /// idle, and a crystal revive is offered at the globally configured price.
    /// </summary>
    private void DungeonFailed()
    {
        EnableReviveUserCreature = false;
		if (m_isStopped)
		{
            return;
		}

        //Vibrate when lose normal dungeon
        if(TMonoSingleton<SoundManager>.Instance.Vibrate)
		    Handheld.Vibrate();

        // Surviving enemies are idled so they stop fighting while the failure popup is open.
        List<Creature> creatures = m_enemy.GetCreatureGroup().GetCreatures();
        for (int i = 0; i < creatures.Count; ++i)
        {
            if (false == creatures[i].IsDie())
            {
                creatures[i].ChangeState(CreatureState.kIdle);
                creatures[i].GetRenderer().Play(CreatureAnimationType.kIdle);
            }
        }

        CostType costType = CostType.kCrystal;
        double cost = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.
            battle_gold_revive_cost;

		// 비용이 0이면 팝업 띄우지 말고 바로 다음으로.
		if (0 == cost)
		{
			// With a price of zero no popup is shown and the dungeon moves back a stage directly.
			ChangeState(DungeonState.kMoveBeforeStage);
			return;
		}

        PopupViewDelegate viewDelegate = new PopupViewDelegate();
        // Button 0 retreats to the previous stage, button 1 tries to buy a full revive, and any
        // other index only re-enables revives.
        viewDelegate.ButtonClicked += (buttonIndex) =>
            {
                if (0 == buttonIndex)
                {
                    ChangeState(DungeonState.kMoveBeforeStage);
                }
                else if(1 == buttonIndex)
                {
                    if(TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
                    {
                        // Payment is recorded as a negative cost; m_endStage is cleared so the
                        // restarted fight can end again as a clear or failure.
                        TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
                        ConsumeCostData consumeData = new ConsumeCostData();
                        consumeData.type = costType;
                        consumeData.cost = -cost;
                        consumeData.description = "모두 부활(일반던전)";
                        consumeData.option = string.Empty;
						TMonoSingleton<UserManager>.Instance.ChangeCost(consumeData);
                        m_endStage = false;
                        EnableReviveUserCreature = true;

                        List<Creature> userCreatures = m_user.GetCreatureGroup().GetCreatures();
                        for(int i = 0 ; i < userCreatures.Count ; ++i)
                        {
                            // The creature at index 0 skips the revive-time reset and the pet
                            // debuff change; every creature, including index 0, still gets the
                            // sound, effect, full heal and attack state.
                            if (i != 0)
                            {
                                userCreatures[i].ResetReviveTime();
                                if (userCreatures[i] is PetCreature)
                                {
                                    (userCreatures[i] as PetCreature).EnableCharacterDebuff(false);
                                }
                            }
                            TMonoSingleton<SoundManager>.Instance.PlaySFX(
                                global::DSAudioClipBox.GetAudioClip(AudioClipType.fx_active_shieldBreak));
                            if (null != userCreatures[i] &&
                                null != userCreatures[i].GetRenderer())
                            {
                                EffectFunc effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.ef_resurrection);
                                effect.transform.position = userCreatures[i].GetRenderer().GetPosition();
                            }
                            // Healing by MaxHp restores full health; the green text is drawn only
                            // when at least 1 HP was actually restored.
                            BigInteger revivedHP = userCreatures[i].Recover(userCreatures[i].Stat.MaxHp);
                            if (revivedHP >= 1)
                            {
                                (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).
                                    DrawDamageText(userCreatures[i].GetRenderer().GetObject(),
                                    string.Format("<color=#27FF44FF>{0}</color>", revivedHP.ToAlphabetString()), false);
                            }
                            userCreatures[i].ChangeState(CreatureState.kAttack);                            
                            userCreatures[i].AttachSymbolMarkUI();
                        }
                        // Enemies still alive are sent back to running so the fight resumes.
                        for (int i = 0; i < creatures.Count; ++i)
                        {
                            if (false == creatures[i].IsDie())
                            {
                                creatures[i].ChangeState(CreatureState.kRun);
                            }
                        }

						// If the enemies were already all dead and disposed when the party fell,
						// the clear is paid out here, since no further enemy death will trigger
						// it.
						if (checkAllDied(m_enemy.GetCreatureGroup().GetCreatures())
						&& checkAllDisposed(m_enemy.GetCreatureGroup().GetCreatures()))
						{
							CostType rewardCostType = CostType.kNone;
							double rewardCost = GetRewardCost(m_enemy, out rewardCostType);
							enemyCreatureAllDied(rewardCostType, rewardCost);
						}
                    }
                    else
                    {
                        // Shortfall feedback uses the crystal popup for crystals and a tooltip for
                        // other currencies.
                        if(CostType.kCrystal == costType)
                            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                        else
                            TooltipTextComponent.PlayCostNotEnoughMessage(costType);
                    }
                }
                else
                {
                    EnableReviveUserCreature = true;
                }
            };

        TMonoSingleton<UIManager>.Instance.PopupController.DisplayBattleFailedPopup(costType, cost, viewDelegate);
    }

    /// <summary>
    /// Builds the enemy description for a level: selects the stage's group data (kept in
    /// m_posGroupData), rebuilds monster renderers only when the group differs from the displayed
    /// one, sets the background, then fills the creature list.
    /// </summary>
    PlayerInfo getLevelEnemy(int level)
    {
        PlayerInfo enemy = new PlayerInfo();
        enemy.creatureInfos = new List<CreatureInfo>();
		enemy.level = level;
		enemy.type = PlayerType.kNormalDungeonEnemy;
        m_posGroupData = getMonsterPosGroupData(level);
        if (false == TMonoSingleton<MonsterGroupManager>.Instance.IsEqualGroupData(m_posGroupData))
        {
            TMonoSingleton<MonsterGroupManager>.Instance.ClearMonsterRenderers();
            TMonoSingleton<MonsterGroupManager>.Instance.UpdateMonsterRenderers(m_posGroupData);
        }
        GetRenderer().SetDungeonBackground(m_posGroupData.background);

        enemy.creatureInfos = getCreatureInfos(level, m_posGroupData);
        return enemy;
    }

    /// <summary>
    /// Refreshes the background for the current level without generating an enemy.
    /// </summary>
    public void SetCurrentDungeonLevelBackground()
    {
        MonsterPosGroupData groupData = getMonsterPosGroupData((int)m_level);
        GetRenderer().SetDungeonBackground(groupData.background);
    }

    /// <summary>
    /// Returns the group of this dungeon type with the smallest last_stage_id that is still at or
    /// above the level, or null when none qualifies. With groups ending at stages 10, 20 and 30,
    /// level 15 picks the one ending at 20 and level 31 returns null; callers read the result's
    /// fields directly.
    /// </summary>
    MonsterPosGroupData getMonsterPosGroupData(int level)
    {
        MonsterPosGroupData groupData = null;
        foreach (KeyValuePair<int, MonsterPosGroupData> kvp in m_monsterPosGroupDataStorage.MonsterPosGroupDataDict)
        {
            if(level <= kvp.Value.last_stage_id)
            {
                if((int)GetDungeonType() != kvp.Value.dungeon_type)
                {
                    continue;
                }

                if (null != groupData)
                {
                    if (kvp.Value.last_stage_id < groupData.last_stage_id)
                    {
                        groupData = kvp.Value;
                    }
                }
                else
                {
                    groupData = kvp.Value;
                }
            }
        }
        return groupData;
    }
    
    /// <summary>
    /// Scales the story's base monster attack and HP by the level adjustment and the group
    /// multipliers, then splits them evenly across the group's monster count. For example, attack
    /// 1000 × adjust 2 × atk_add 1.5 ÷ 3 monsters gives 1000 per monster.
    /// </summary>
    List<CreatureInfo> getCreatureInfos(int level, MonsterPosGroupData groupData)
    {
        List<CreatureInfo> infos = new List<CreatureInfo>();

        double adjustAttackValue = 0;
        double adjustHealthValue = 0;

        TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage.GetAdjustDungeonLevelValue(GetDungeonType(), level, out adjustAttackValue, out adjustHealthValue);
        double atk = (m_battleStoryData.monster_attack * adjustAttackValue * groupData.atk_add) / groupData.monster_count;
        double hp = (m_battleStoryData.monster_hp * adjustHealthValue * groupData.hp_add) / groupData.monster_count;

        // Formatting with "0" rounds the double to a whole-number string, which the BigInteger
        // constructor parses.
        BigInteger singleAtk = new BigInteger(atk.ToString("0"));
        BigInteger singleHp = new BigInteger(hp.ToString("0"));

        MonsterGroupData monsterGroup = TMonoSingleton<LogicDataManager>.Instance.MonsterGroupDataStorage.MonsterGroupDataDict[groupData.monster_group_id];
        // The ID list is copied before shuffling so the stored monster group keeps its order;
        // shuffling varies which monsters appear each time.
        List<int> monsterIdList = new List<int>(monsterGroup.monsters);
        CommonLogic.Shuffle(monsterIdList);

        // At most monster_count creatures are made, and fewer when the group lists fewer IDs; each
        // still gets a share divided by monster_count, so with 5 requested and 3 listed the
        // enemy's total stats are three fifths of the computed amount.
        for (int j = 0; j < groupData.monster_count; ++j)
        {
            if(j < monsterIdList.Count)
            {
                CreatureInfo info = new CreatureInfo();
                int stupidId = monsterIdList[j];
                info.id = stupidId;
                info.attack = singleAtk;
                info.health = singleHp;
                info.type = CreatureType.kNormalMonster;
                infos.Add(info);
            }
        }

        return infos;
    }
    
    /// <summary>
    /// Restarts from level 1, grants a fresh fever period and asks the base dungeon to reset.
    /// </summary>
    public void Reincarnation()
    {
        Level = 1;
        
        RegistFever();

        ShouldReset(true);
    }

    /// <summary>
    /// Replaces any saved fever with a new one. Duration is the default plus percentage and flat
    /// bonuses: with a default of 30 s, a 50% rate and +10 s it is 30 + 15 + 10 = 55 s. A
    /// non-positive duration stops the effect and leaves no fever saved.
    /// </summary>
    public void RegistFever()
    {
        ClientSaveData.RemoveFeverInfo();

        double duration = GameConstant.FeverDefaultDuration
            + GameConstant.FeverDefaultDuration * TMonoSingleton<UserManager>.
            Instance.userPlayer.adjustFeverDurationRateValue * 0.01 + TMonoSingleton<UserManager>.
            Instance.userPlayer.adjustFeverDurationValue;
        if (duration > 0)
        {
            FeverInfo feverInfo = new FeverInfo();
            feverInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(duration);
            ClientSaveData.SaveFeverInfo(feverInfo);
        }
        else
        {
            m_feverEffect.ForceStop();
            ClientSaveData.RemoveFeverInfo();
        }
    }

    /// <summary>
    /// Shows the effect in fever mode; when it finishes, the saved fever info is cleared so it is
    /// not resumed.
    /// </summary>
    public void PlayFever(float speed, double duration)
    {
        m_feverEffect.transform.position = new Vector3(0f, -2.5f, 0f);
        m_feverEffect.Play(true, speed, duration, () =>
        {
            ClientSaveData.RemoveFeverInfo();
        });
    }

    /// <summary>
    /// A running fever is never interrupted, but a running non-fever play is stopped and replaced;
    /// nothing is cleared when this play ends.
    /// </summary>
    public void PlayNormalFever(float speed, double duration)
    {
        //이미 재생중이라면, 피버타임이 아닐 때만 재생함
        if (m_feverEffect.IsPlaying()) 
        {
            if (m_feverEffect.IsFever())
                return;
            else
            {
                m_feverEffect.ForceStop();
            }
        }
        
        m_feverEffect.transform.position = new Vector3(0f, -2.5f, 0f);
        m_feverEffect.Play(false, speed, duration, () =>
        {
        });
    }

    public void StopFever()
    {
        m_feverEffect.ForceStop();
    }

    public bool IsReincarnationEffectPlaying()
    {
        return m_reincarnationEffect.IsPlaying;
    }

    /// <summary>
    /// Moves the reincarnation effect into view and runs it; the effect calls the given actions.
    /// </summary>
    public void PlayReincarnationEffect(Action step1, Action taskDone)
    {
        m_reincarnationEffect.transform.position = new Vector3(0f, 2f, 150f);
        m_reincarnationEffect.Play(step1, taskDone);
    }

    public override bool IsApplied(Passive passive)
    {
        return m_appliedPassives.Contains(passive);
    }

    /// <summary>
    /// Records the passive and applies it by target type: enemy attack and health passives go to
    /// each creature of the current enemy, kill-gold passives adjust the reward modifiers, and
    /// time-gold passives pay out once right away. Other target types are only recorded. The shown
    /// code returns true in every case.
    /// </summary>
    public override bool ToTarget(Passive passive)
    {
        m_appliedPassives.Add(passive);

        switch (passive.targetType)
        {
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
                if (null != m_enemy)
                {
                    List<Creature> creatures = m_enemy.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < creatures.Count; ++i)
                    {
                        creatures[i].ToTarget(passive);
                    }
                }
                break;

            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                if (null != m_enemy)
                {
                    List<Creature> creatures = m_enemy.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < creatures.Count; ++i)
                    {
                        creatures[i].ToTarget(passive);
                    }
                }
                break;

            case PassiveTargetType.kGoldGain_KillEnemy:
                enablePassive(passive, ref m_adjustKillRewardCostValue, ref m_adjustKillRewardCostRate);
                break;

            // Pays a percentage of the current enemy's reward per creature: a reward of 200 with
            // option 10 and 3 creatures gives 200 × 10 × 0.01 × 3 = 60 gold. With no creatures it
            // pays the percentage once.
            case PassiveTargetType.kGoldGain_Time:
                {
                    CostType costType;
                    double singleCost = m_enemy.GetRewardCost(m_posGroupData, out costType);
                    List<Creature> creatures = m_enemy.GetCreatureGroup().GetCreatures();
                    if (creatures.Count > 0)
                    {                       
                        singleCost = singleCost * passive.option * 0.01 * creatures.Count;                        
                    }
                    else
                    {
                        singleCost = singleCost * passive.option * 0.01;
                    }

					TMonoSingleton<UserManager>.Instance.AddCost(CostType.kGold, singleCost);
                    DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(CostType.kGold),
                        AnalyticsAction.Passive_TimeGold, passive.id.ToString(), singleCost);

                    ConsumeCostData consumeData = new ConsumeCostData();
                    consumeData.type = CostType.kGold;
                    consumeData.cost = singleCost;
                    consumeData.description = "패시브";
                    consumeData.option = passive.id.ToString();
					TMonoSingleton<UserManager>.Instance.ChangeCost(consumeData);                
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// Removes one recorded instance and undoes the effect. Enemy stat passives are ended only on
    /// creatures that report having them; time-gold needs no undo because its payout was one-off.
    /// </summary>
    public override bool EndPassive(Passive passive)
    {
        m_appliedPassives.Remove(passive);

        switch (passive.targetType)
        {
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
                {
                    List<Creature> creatures = m_enemy.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < creatures.Count; ++i)
                    {
                        if (creatures[i].IsApplied(passive))
                        {
                            creatures[i].EndPassive(passive);
                        }
                    }
                }
                break;

            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                {
                    List<Creature> creatures = m_enemy.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < creatures.Count; ++i)
                    {
                        if (creatures[i].IsApplied(passive))
                        {
                            creatures[i].EndPassive(passive);
                        }
                    }
                }
                break;

            case PassiveTargetType.kGoldGain_KillEnemy:
                disablePassive(passive, ref m_adjustKillRewardCostValue, ref m_adjustKillRewardCostRate);
                break;

            case PassiveTargetType.kGoldGain_Time:
                break;
        }

        return true;
    }

    /// <summary>
    /// Adds the passive's option to the flat or the rate modifier depending on its option type;
    /// other option types change nothing.
    /// </summary>
    private void enablePassive(Passive passive, ref double value, ref double rateValue)
    {
        if (PassiveOptionType.kAddValue == passive.optionType)
        {
            value += passive.option;
        }
        else if (PassiveOptionType.kAddRateValue == passive.optionType)
        {
            rateValue += passive.option;
        }
    }
    /// <summary>
    /// Exact inverse of enablePassive, so the modifiers return to their prior values only when each
    /// enable is matched by one disable with the same passive.
    /// </summary>
    private void disablePassive(Passive passive, ref double value, ref double rateValue)
    {
        if (PassiveOptionType.kAddValue == passive.optionType)
        {
            value -= passive.option;
        }
        else if (PassiveOptionType.kAddRateValue == passive.optionType)
        {
            rateValue -= passive.option;
        }
    }
}
