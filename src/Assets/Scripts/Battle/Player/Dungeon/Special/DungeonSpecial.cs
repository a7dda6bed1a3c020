/*
 * Runs a timed special dungeon stage from one stage table row. SetBattleTotalData stores the row
 * and the clear time limit, GenerateCurrentLevelMonster builds the enemy from the position group
 * for the current level, and updateTime counts down while the state is kPlay. Each enemy death
 * pays a kill reward. When every enemy is dead and disposed, the stage is cleared, a ticket is
 * spent, progress is saved, and the clear popup leads to kOutro. A user wipe or a timeout goes to
 * dungeonFailed, which offers a paid revive-all whose price grows with m_reviveAllCount. As a
 * passive owner, kill-reward passives adjust the fields that GetRewardCost reads.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

public class DungeonSpecial : Dungeon, IPassiveOwner
{
    /// <summary>
    /// Position group table taken once in the constructor; getMonsterPosGroupData scans it by level
    /// and dungeon type.
    /// </summary>
    protected MonsterPosGroupDataStorage m_monsterPosGroupDataStorage;

    public BattleTotalListData battleTotalListData;
    /// <summary>
    /// Current stage row; SetBattleTotalData must fill it before StartDungeonPassive, monster
    /// generation or the clear reward read it.
    /// </summary>
    public BattleTotalData battleTotalData;

    /// <summary>
    /// Kept so StopDungeonPassive removes the same instance that StartDungeonPassive added.
    /// </summary>
    protected Passive m_dungeonPassive;
    /// <summary>
    /// Paid revive-alls so far in this run; each one raises the next price in getReviveAllCost.
    /// </summary>
    protected int m_reviveAllCount;

    /// <summary>
    /// Seconds counted against m_clearTimeLimit; it only advances while m_timeCheck is true and the
    /// state is kPlay.
    /// </summary>
    protected double m_playTime;
    /// <summary>
    /// Zero means this dungeon type has no timer, and updateTime then never counts down.
    /// </summary>
    protected double m_clearTimeLimit;
    /// <summary>
    /// Cleared on stage clear and on failure so the countdown stops; set again after a successful
    /// revive.
    /// </summary>
    protected bool m_timeCheck;

    /// <summary>
    /// Group chosen by the latest getLevelEnemy call; GetRewardCost passes it to the enemy player
    /// to price each kill.
    /// </summary>
    private MonsterPosGroupData m_posGroupData;

    /// <summary>
    /// Flat and percent adjustments to monster attack. The health and kill-reward pairs below work
    /// the same way, and each rate is read as a percent.
    /// </summary>
    protected double m_adjustEnemyAttackValue;
    protected double m_adjustEnemyAttackRate;

    protected double m_adjustEnemyHealthValue;
    protected double m_adjustEnemyHealthRate;

    /// <summary>
    /// Only enablePassive and disablePassive change these, so applying and then ending the same
    /// passive cancels out.
    /// </summary>
    protected double m_adjustKillRewardCostValue;
    protected double m_adjustKillRewardCostRate;

    /// <summary>
    /// Passives currently applied to this owner, checked by IsApplied.
    /// </summary>
    protected List<Passive> m_appliedPassives = new List<Passive>();

    protected Dictionary<string, Task> m_passiveTaskDict;

    /// <summary>
    /// A new run starts at level 1 with no revives used and the timer enabled.
    /// </summary>
    public DungeonSpecial(DungeonType type)
        : base(type)
    {
        m_passiveTaskDict = new Dictionary<string, Task>();

        m_monsterPosGroupDataStorage = TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage;

        Level = 1;
        m_reviveAllCount = 0;
        m_timeCheck = true;
    }

    /// <summary>
    /// A stage_passive of 0 means the stage has none. Otherwise the passive is built at the current
    /// level, with this dungeon as its owner, and added to the user's passive list.
    /// </summary>
    public void StartDungeonPassive()
    {
        if (battleTotalData.stage_passive != 0)
        {
            m_dungeonPassive = new Passive(battleTotalData.stage_passive, (int)m_level, this);
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(m_dungeonPassive);
        }
    }

    public void StopDungeonPassive()
    {
        if (m_dungeonPassive != null)
        {
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.RemovePassive(m_dungeonPassive);
        }
    }

    /// <summary>
    /// Also recomputes m_clearTimeLimit, so this call must come before play starts for the
    /// countdown to use the right limit.
    /// </summary>
    public void SetBattleTotalData(BattleTotalListData listData, BattleTotalData battleTotalData)
    {
        this.battleTotalListData = listData;
        this.battleTotalData = battleTotalData;

        m_clearTimeLimit = getCurrentDungeonClearTimeLimit();
    }

    /// <summary>
    /// Gold and soul stone dungeons have their own timers; hammer, sword, bow and wand share the
    /// grade-up timer. Any other type gets 0.0, which leaves the stage untimed.
    /// </summary>
    protected double getCurrentDungeonClearTimeLimit()
    {
        DungeonType type = GetDungeonType();

        if (type == DungeonType.kGold)
        {
            return TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gold_stage_timer;
        }
        else if (type == DungeonType.kSoulStone)
        {
            return TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_soulstone_stage_timer;
        }
        else if (type == DungeonType.kHammer ||
            type == DungeonType.kSword ||
            type == DungeonType.kBow ||
            type == DungeonType.kWand)
        {
            return TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gradeup_stage_timer;
        }

        return 0.0;
    }

    /// <summary>
    /// The user's play time always grows, but the countdown needs a limit, an enabled timer and
    /// kPlay. Example: with a limit of 60, m_playTime at 59.5 and a tick of 1, the time left is
    /// max(-0.5, 0) = 0, which starts the timeout check.
    /// </summary>
    protected override void updateTime(double seconds)
    {
        GetUser().AddPlayTime(seconds);

        if (m_clearTimeLimit != 0.0 && m_timeCheck && m_stateController.CurrentState == DungeonState.kPlay)
        {
            m_playTime += seconds;

            // Clamped to zero so listeners never receive a negative time.
            double timePlayLeft = System.Math.Max(m_clearTimeLimit - m_playTime, 0);

            if (DungeonPlayTimeLeft != null)
            {
                DungeonPlayTimeLeft(timePlayLeft);
            }

            if (timePlayLeft <= 0)
            {
                List<Creature> enemyCreatures = m_enemy.GetCreatureGroup().GetCreatures();

                // If all enemies died by the deadline, the timeout does not fail the stage;
                // creatureDied handles the clear.
                if (checkAllDied(enemyCreatures) == false)
                {
                    // Moving to kStop first makes the countdown condition false. The revive cost
                    // type here is kInvalid, unlike the crystal type used for a user wipe.
                    ChangeState(DungeonState.kStop);
                    dungeonFailed(CostType.kInvalid);
                }
            }
        }
    }

    /// <summary>
    /// getLevelEnemy also sets m_posGroupData, refreshes monster renderers and sets the background.
    /// The enemy is then installed and its buffs reset; the override below skips health sliders.
    /// </summary>
    public override Player GenerateCurrentLevelMonster()
    {
        Player enemyPlayer = PlayerFactory.CreatePlayer(getLevelEnemy((int)m_level));
        enemyPlayer.GetCreatureGroup().AddCreature(enemyPlayer.GetPlayerInfo().creatureInfos);

        SetPlayerHealthSlider(enemyPlayer);
        SetEnemy(enemyPlayer);
        resetEnemyBuff();

        return enemyPlayer;
    }

    // 몬스터 HP바 제거
    public override void SetPlayerHealthSlider(Player player)
    {
        return;
    }
    
    /// <summary>
    /// The base handler always runs first, and during a reset nothing else happens. A user death
    /// checks for a wipe; an enemy death pays a reward and may clear the stage.
    /// </summary>
    protected override void creatureDied(Creature creature)
    {
        base.creatureDied(creature);

        if (m_resetFlag == true)
        {
            return;
        }

        if (creature.GetPlayerType() == PlayerType.kUser)
        {
            GetUser().DieCreature(creature);

            // m_endStage makes a wipe call dungeonFailed only once, even when several creatures
            // die.
            if (checkAllDied(m_user.GetCreatureGroup().GetCreatures()) && !m_endStage)
            {
                m_endStage = true;
                dungeonFailed(CostType.kCrystal);
            }
        }
        else
        {
            // Unsubscribing keeps the same enemy from paying its reward twice.
            creature.Died -= creatureDied;

            GetUser().AddKillCount();

            CostType rewardType;
            double rewardCost = GetRewardCost(m_enemy, out rewardType);

            TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.fx_goldGet));

            EffectFunc coin = null;

            // The coin effect is placed only while the creature still has a renderer.
            if (creature != null && creature.GetRenderer() != null)
            {
                coin = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.Coin_effect);
                coin.transform.position = creature.GetRenderer().GetPosition();
            }

            // The currency is added and the change is also recorded through ChangeCost with a
            // description.
            TMonoSingleton<UserManager>.Instance.AddCost(rewardType, rewardCost);
            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(rewardType), AnalyticsAction.KillEnemy, string.Empty, rewardCost);

            ConsumeCostData consumeCost = new ConsumeCostData();
            consumeCost.type = rewardType;
            consumeCost.cost = rewardCost;
            consumeCost.description = "스페셜던전 몹처치";
            consumeCost.option = string.Empty;
            TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCost);

            // A clear needs every enemy both dead and disposed; m_endStage keeps a second clear
            // from running.
            if (checkAllDied(m_enemy.GetCreatureGroup().GetCreatures()) &&
                checkAllDisposed(m_enemy.GetCreatureGroup().GetCreatures()) &&
                !m_endStage)
            {
                m_endStage = true;
                // Stopping the timer keeps updateTime from failing a stage that is already
                // cleared.
                m_timeCheck = false;

                List<Creature> userCreatures = m_user.GetCreatureGroup().GetCreatures();
                // User creatures drop their health bars and go idle for the clear screen.
                for (int i = 0; i < userCreatures.Count; ++i)
                {
                    if (null != userCreatures[i].healthSlider)
                    {
                        userCreatures[i].healthSlider.Remove();
                        userCreatures[i].healthSlider = null;
                    }

                    userCreatures[i].ChangeState(CreatureState.kIdle);
                    userCreatures[i].GetRenderer().Play(CreatureAnimationType.kIdle, true);
                }

                ClearLevel();
                // In this class a ticket is spent only on a clear, never on a failure.
                consumeTicket();
                StopDungeonPassive();

                ClientSaveData.SaveSpecialDungeonClearStage(GetDungeonType(), Level);

                addClearDungeonMissionCount(GetDungeonType());
                (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).TotalRefreshView();

                // The outro starts only after a button on the clear popup is clicked.
                clearDungeonReward(() => {
                    ChangeState(DungeonState.kOutro);
                });
            }
        }
    }

    /// <summary>
    /// The outro state is entered before the failure reward step.
    /// </summary>
    public void FailDungeon()
    {
        ChangeState(DungeonState.kOutro);
        failDungeonReward();
    }

    /// <summary>
    /// If tickets were at or above the maximum, recharging had not been running, so the next charge
    /// time is set to now plus the recharge time before one ticket is taken. Example: max 3 and
    /// current 3 set a charge time, then current becomes 2. The result is saved and the dungeon
    /// view refreshed.
    /// </summary>
    protected void consumeTicket()
    {
        DSClientData.DungeonTicketInfo ticketInfo = TMonoSingleton<UserManager>.Instance.GetDungeonTicketInfo(GetDungeonType());
        int ticketMax = (int)TMonoSingleton<UserManager>.Instance.GetTicketMaxCount(GetDungeonType());

        if (ticketInfo.current >= ticketMax)
        {
            ticketInfo.nextChargeTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(TMonoSingleton<UserManager>.Instance.GetTicketRechargeTime(GetDungeonType()));
        }

        ticketInfo.current -= 1;

        ClientSaveData.SaveDungeonTicketInfo(GetDungeonType(), ticketInfo);

        UIGame uiGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;

        if (null != uiGame)
        {
            uiGame.GetDungeonView().UpdateDungeonTicketInfo();
        }
    }

    /// <summary>
    /// The reward is clear_cost × (1 + rate) + flat, with the rate used as a fraction here.
    /// Example: 1000 × (1 + 0.2) + 50 = 1250. taskDone runs when any clear popup button is clicked.
    /// A clear_random_ratio roll may add a random table reward in a separate alert.
    /// </summary>
    protected virtual void clearDungeonReward(System.Action taskDone)
    {
        CostType rewardCostType = (CostType)battleTotalData.clear_cost_type;
        double rewardCost = battleTotalData.clear_cost * (1 + TMonoSingleton<UserManager>.Instance.userPlayer.GetAdjustRewardDungeonClearRateValue(GetDungeonType())) + TMonoSingleton<UserManager>.Instance.userPlayer.GetAdjustRewardDungeonClearValue(GetDungeonType());

        TMonoSingleton<UserManager>.Instance.AddCost(rewardCostType, rewardCost);
        DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(rewardCostType), DSGoogleAnalyticsV4Support.GetDungeonTypeAction(GetDungeonType()), string.Empty, rewardCost);

        ConsumeCostData consumeCost = new ConsumeCostData();
        consumeCost.type = rewardCostType;
        consumeCost.cost = rewardCost;
        consumeCost.description = "스페셜던전 클리어";
        consumeCost.option = string.Empty;
        TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCost);

        PopupViewDelegate eventHandler = new PopupViewDelegate();
        eventHandler.ButtonClicked += (index) => 
        {
            taskDone();
        };

        TMonoSingleton<UIManager>.Instance.PopupController.DisplayDungeonClearPopup(rewardCostType, rewardCost, eventHandler);

        if (CommonLogic.CheckChance(battleTotalData.clear_random_ratio) == true)
        {
            // clear_random_id must be a key in the table, or the dictionary indexer throws.
            RandomTableData randomTableData = TMonoSingleton<LogicDataManager>.Instance.RandomTableDataStorage.RandomTableDataDict[battleTotalData.clear_random_id];
            RandomTableTargetData rewardProb = RandomUtility.GenerateProbResult(randomTableData.probList);

            TMonoSingleton<UserManager>.Instance.AddReward(rewardProb,"스페셜던전클리어");
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_mail_reward"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_sweepclear"),
                (CostType)rewardProb.target, rewardProb.count, rewardProb.option);
        }
    }

    private void failDungeonReward()
    {
    }

    /// <summary>
    /// The enemy player's base price gets a percent rate and then a flat value. Example: base 200,
    /// rate 10 and value 5 give 200 + 20 + 5 = 225.
    /// </summary>
    private double GetRewardCost(Player player, out CostType costType)
    {
        double cost = player.GetRewardCost(m_posGroupData, out costType);

        return cost + cost * (m_adjustKillRewardCostRate * 0.01) + m_adjustKillRewardCostValue;
    }

    /// <summary>
    /// Gold, soul stone and all other non-event types charge base + increment × count; event
    /// dungeons charge a fixed cost. Example: base 10, increment 5 and count 2 give 20. A result of
    /// 0 makes dungeonFailed fail at once with no popup.
    /// </summary>
    protected double getReviveAllCost(int count)
    {
        DungeonType type = GetDungeonType();

        if (type == DungeonType.kGold)
        {
            return TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gold_revive_cost +
                TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gold_revive_cost_increment * count;
        }
        else if (type == DungeonType.kSoulStone)
        {
            return TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_soulstone_revive_cost +
                TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_soulstone_revive_cost_increment * count;
        }
        else if (type == DungeonType.kEvent)
        {
            return TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_event_revive_cost;
        }

        return TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gradeup_revive_cost +
            TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gradeup_revive_cost_increment * count;
    }

    /// <summary>
    /// Stops the timer, blocks user revival and idles living enemies. It then fails at once or
    /// shows the failed popup with a revive option.
    /// </summary>
    protected void dungeonFailed(CostType reviveCostType)
    {
        m_timeCheck = false;
        EnableReviveUserCreature = false;

        List<Creature> enemyCreatures = m_enemy.GetCreatureGroup().GetCreatures();

        for (int i = 0; i < enemyCreatures.Count; ++i)
        {
            if (enemyCreatures[i].IsDie() == false)
            {
                enemyCreatures[i].ChangeState(CreatureState.kIdle);
            }
        }

        // The lambda captures these locals, so a revive charges the price shown when the popup
        // opened.
        CostType revivalCostType = reviveCostType;
        double revivalCost = getReviveAllCost(m_reviveAllCount);

        if (revivalCost == 0)
        {
            FailDungeon();
            StopDungeonPassive();
        }
        else
        {
            PopupViewDelegate eventHandler = new PopupViewDelegate();
            eventHandler.ButtonClicked += (buttonIndex) =>
            {
                // Button 0 gives up the run; button 1 tries a paid revive-all.
                if (buttonIndex == 0)
                {
                    FailDungeon();
                    StopDungeonPassive();
                }
                else if (buttonIndex == 1)
                {
                    if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(revivalCostType, revivalCost) == true)
                    {
                        TMonoSingleton<UserManager>.Instance.AddCost(revivalCostType, -revivalCost);
                        DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetConsumeCostCategory(revivalCostType), AnalyticsAction.Revive_All, string.Empty, revivalCost);

                        ConsumeCostData consumeCost = new ConsumeCostData();
                        consumeCost.type = revivalCostType;
                        consumeCost.cost = -revivalCost;
                        consumeCost.description = "모두 부활(스페셜던전)";
                        consumeCost.option = string.Empty;
                        TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCost);

                        // Resetting m_endStage lets a later wipe fail again, and revival is
                        // allowed again.
                        m_endStage = false;
                        EnableReviveUserCreature = true;

                        List<Creature> userCreatures = m_user.GetCreatureGroup().GetCreatures();

                        for (int i = 0; i < userCreatures.Count; ++i)
                        {
                            // Only creatures after the first get their revive timer reset and, for
                            // pets, the character debuff turned off. Every creature then gets the
                            // effect, a full heal and the attack state.
                            if (i != 0)
                            {
                                userCreatures[i].ResetReviveTime();

                                if (userCreatures[i] is PetCreature)
                                {
                                    (userCreatures[i] as PetCreature).EnableCharacterDebuff(false);
                                }
                            }

                            TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.fx_active_shieldBreak));

                            EffectFunc revival = null;

                            if (userCreatures[i] != null && userCreatures[i].GetRenderer() != null)
                            {
                                revival = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.ef_resurrection);
                                revival.transform.position = userCreatures[i].GetRenderer().GetPosition();
                            }

                            BigInteger recoverAmount = userCreatures[i].Recover(userCreatures[i].Stat.MaxHp);

                            // Heal text is drawn only when something was actually recovered.
                            if (recoverAmount >= 1)
                            {
                                (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame)
                                    .DrawDamageText(userCreatures[i].GetRenderer().GetObject(),
                                               "<color=#27FF44FF>" + recoverAmount.ToAlphabetString() + "</color>",
                                               false);
                            }

                            userCreatures[i].ChangeState(CreatureState.kAttack);
                            userCreatures[i].AttachSymbolMarkUI();
                        }

                        // Living enemies go back to running, undoing the idle state set on
                        // failure.
                        for (int i = 0; i < enemyCreatures.Count; ++i)
                        {
                            if (enemyCreatures[i].IsDie() == false)
                            {
                                enemyCreatures[i].ChangeState(CreatureState.kRun);
                            }
                        }

                        // Raises the next revive price and restarts the countdown.
                        m_reviveAllCount++;

                        m_timeCheck = true;
                    }
                    else
                    {
                        // A crystal shortfall opens its own popup; other cost types show a tooltip
                        // message.
                        if (revivalCostType == CostType.kCrystal)
                        {
                            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
                        }
                        else
                        {
                            TooltipTextComponent.PlayCostNotEnoughMessage(revivalCostType);
                        }
                    }
                }
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayBattleFailedPopup(revivalCostType, revivalCost, eventHandler);
        }
    }

    /// <summary>
    /// Each type counts its own clear goal. Every type except gold also counts kClearStoneDungeon.
    /// Event and other types count nothing.
    /// </summary>
    private void addClearDungeonMissionCount(DungeonType type)
    {
        switch (type)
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

    /// <summary>
    /// Every special dungeon enemy uses the kGoldDungeonEnemy player type. Monster renderers are
    /// rebuilt only when the chosen group differs from the current one.
    /// </summary>
    private PlayerInfo getLevelEnemy(int level)
    {
        PlayerInfo playerInfo = new PlayerInfo();
        playerInfo.creatureInfos = new List<CreatureInfo>();
        playerInfo.level = level;
        playerInfo.type = PlayerType.kGoldDungeonEnemy;

        m_posGroupData = getMonsterPosGroupData(level);

        if (TMonoSingleton<MonsterGroupManager>.Instance.IsEqualGroupData(m_posGroupData) == false)
        {
            TMonoSingleton<MonsterGroupManager>.Instance.ClearMonsterRenderers();
            TMonoSingleton<MonsterGroupManager>.Instance.UpdateMonsterRenderers(m_posGroupData);
        }

        GetRenderer().SetDungeonBackground(m_posGroupData.background);

        playerInfo.creatureInfos = getCreatureInfos(level, m_posGroupData);

        return playerInfo;
    }

    /// <summary>
    /// Returns the group for this dungeon type with the smallest last_stage_id that is not below
    /// level, which is the tier covering that level. Example: tiers ending at 10, 20 and 30 with
    /// level 15 give 20. Returns null if level is past every tier.
    /// </summary>
    protected MonsterPosGroupData getMonsterPosGroupData(int level)
    {
        MonsterPosGroupData returnGroupData = null;

        foreach (KeyValuePair<int, MonsterPosGroupData> groupData in m_monsterPosGroupDataStorage.MonsterPosGroupDataDict)
        {
            if (level <= groupData.Value.last_stage_id && GetDungeonType() == (DungeonType)groupData.Value.dungeon_type)
            {
                if (returnGroupData != null)
                {
                    if (groupData.Value.last_stage_id < returnGroupData.last_stage_id)
                    {
                        returnGroupData = groupData.Value;
                    }
                }
                else
                {
                    returnGroupData = groupData.Value;
                }
            }
        }

        return returnGroupData;
    }

    /// <summary>
    /// Spawns monster_count monsters, capped at the length of the group's list. Each id is picked
    /// at random from the shuffled copy, so ids can repeat. Stats are rounded to whole numbers by
    /// the "0" format before becoming BigInteger.
    /// </summary>
    private List<CreatureInfo> getCreatureInfos(int level, MonsterPosGroupData groupData)
    {
        List<CreatureInfo> creatureInfos = new List<CreatureInfo>();
        MonsterGroupData monsterGroupData = TMonoSingleton<LogicDataManager>.Instance.MonsterGroupDataStorage.MonsterGroupDataDict[groupData.monster_group_id];

        // Shuffling a copy leaves the table data in its order.
        List<int> newMonsters = new List<int>(monsterGroupData.monsters);

        CommonLogic.Shuffle(newMonsters);

        for (int i = 0; i < groupData.monster_count; ++i)
        {
            if (i < newMonsters.Count)
            {
                CreatureInfo creatureInfo = new CreatureInfo();
                int randomIndex = UnityEngine.Random.Range(0, monsterGroupData.monsters.Count);
                int monsterIndex = newMonsters[randomIndex];
                creatureInfo.id = monsterIndex;
                creatureInfo.attack = new BigInteger(getMonsterAttackStat(groupData).ToString("0"));
                creatureInfo.health = new BigInteger(getMonsterHealthStat(groupData).ToString("0"));
                creatureInfo.type = CreatureType.kNormalMonster;

                creatureInfos.Add(creatureInfo);
            }
        }

        return creatureInfos;
    }

    /// <summary>
    /// Stage attack × atk_add, plus the percent rate, plus the flat value, split evenly among the
    /// monsters. Example: 1000 × 1.5 = 1500; a rate of 10 gives 1650; a value of 50 gives 1700;
    /// with 4 monsters each gets 425.
    /// </summary>
    protected virtual double getMonsterAttackStat(MonsterPosGroupData groupData)
    {
        double result = battleTotalData.monster_attack * groupData.atk_add;

        if (m_adjustEnemyAttackRate != 0)
        {
            result += (result * m_adjustEnemyAttackRate) * 0.01;
        }

        if (m_adjustEnemyAttackValue != 0)
        {
            result += m_adjustEnemyAttackValue;
        }

        return result / groupData.monster_count;
    }

    /// <summary>
    /// Built the same way as attack, from monster_hp, hp_add and the health adjustments.
    /// </summary>
    protected virtual double getMonsterHealthStat(MonsterPosGroupData groupData)
    {
        double result = battleTotalData.monster_hp * groupData.hp_add;

        if (m_adjustEnemyHealthRate != 0)
        {
            result += (result * m_adjustEnemyHealthRate) * 0.01;
        }

        if (m_adjustEnemyHealthValue != 0)
        {
            result +=  m_adjustEnemyHealthValue;
        }

        return result / groupData.monster_count;
    }

    public override bool IsApplied(Passive passive)
    {
        return m_appliedPassives.Contains(passive);
    }

    /// <summary>
    /// Records the passive first. Kill-reward passives add to the kill adjustments. Time-gold
    /// passives grant option gold at once, each time they are applied.
    /// </summary>
    public override bool ToTarget(Passive passive)
    {
        m_appliedPassives.Add(passive);

        switch(passive.targetType)
        {
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
                {
                    break;
                }
            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                {
                    break;
                }
            case PassiveTargetType.kGoldGain_KillEnemy:
                {
                    enablePassive(passive, ref m_adjustKillRewardCostValue, ref m_adjustKillRewardCostRate);
                    break;
                }
            case PassiveTargetType.kGoldGain_Time:
                {
                    TMonoSingleton<UserManager>.Instance.AddCost(CostType.kGold, passive.option);
                    DSGoogleAnalyticsV4Support.LogEvent(AnalyticsCategory.Get_Gold, AnalyticsAction.Passive_TimeGold, passive.id.ToString(), passive.option);

                    ConsumeCostData consumeCost = new ConsumeCostData();
                    consumeCost.type = CostType.kGold;
                    consumeCost.cost = passive.option;
                    consumeCost.description = "패시브";
                    consumeCost.option = passive.id.ToString();
                    TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCost);
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Reverses the kill-reward change; gold already paid by time passives stays with the user.
    /// </summary>
    public override bool EndPassive(Passive passive)
    {
        m_appliedPassives.Remove(passive);

        switch (passive.targetType)
        {
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
                {
                    break;
                }
            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                {
                    break;
                }
            case PassiveTargetType.kGoldGain_KillEnemy:
                {
                    disablePassive(passive, ref m_adjustKillRewardCostValue, ref m_adjustKillRewardCostRate);

                    break;
                }
            case PassiveTargetType.kGoldGain_Time:
                {
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// kAddValue goes to the flat value and kAddRateValue to the rate; other option types change
    /// nothing. disablePassive subtracts with the same rule.
    /// </summary>
    private void enablePassive(Passive passive, ref double value, ref double rateValue)
    {
        if (passive.optionType == PassiveOptionType.kAddValue)
        {
            value += passive.option;
        }
        else if (passive.optionType == PassiveOptionType.kAddRateValue)
        {
            rateValue += passive.option;
        }
    }

    private void disablePassive(Passive passive, ref double value, ref double rateValue)
    {
        if (passive.optionType == PassiveOptionType.kAddValue)
        {
            value -= passive.option;
        }
        else if (passive.optionType == PassiveOptionType.kAddRateValue)
        {
            rateValue -= passive.option;
        }

    }

}
