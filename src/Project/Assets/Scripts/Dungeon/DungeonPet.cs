/*
 * Runs a pet-war match between the user's creature group and an enemy group. `updateTime` counts
 * match time while the dungeon is in `kPlay`. After 60 seconds it raises the pet attack value by 2
 * about every 10 seconds and shows buff effects on both sides. When one side is wiped out, or the
 * match is forced to end, `DungeonFinished` waits on a timer and then runs the ending. The ending
 * idles the survivors, updates the ranking score on a win, records the result in the saved
 * opponent list and shows the result popup. `SetMatchData` has to be called before the ending,
 * because both the score and the opponent-list update read `m_matchData`.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public class DungeonPet : Dungeon, IPassiveOwner
{
    protected Passive m_dungeonPassive;

    protected int m_reviveAllCount;


    private const int NumberOfMaximumMonsters = 20;

    /// <summary>
    /// Seconds counted only while `m_timeCheck` is on, the time limit is nonzero and the state is
    /// `kPlay`.
    /// </summary>
    protected double m_playTime;
    /// <summary>
    /// Loaded from global `pvp_battle_time`. `updateTime` only checks it against zero, and a zero
    /// value turns off the match clock and the buffs.
    /// </summary>
    protected double m_clearTimeLimit;
    /// <summary>
    /// Set only once, by the first `DungeonFinished` call. It stops later deaths and later finish
    /// calls from scheduling a second ending.
    /// </summary>
    protected bool m_isFinished;
    /// <summary>
    /// Cleared as soon as the match is decided, so the clock and buffs stop during the delay before
    /// the ending.
    /// </summary>
    protected bool m_timeCheck;
    /// <summary>
    /// Starts at 10, so the first buff fires on the first tick once 60 seconds have passed.
    /// </summary>
    private double m_buffTimer;
    protected DSClientData.UserPetWarMatchData m_matchData;
    protected bool m_isBot;
    /// <summary>
    /// Goes up by 2 for each buff. `GetPetAttackValue` reports 1.0 while this is still zero.
    /// </summary>
    private double m_petAttackValue;

    /// <summary>
    /// Passives applied through `ToTarget` and not yet ended. `IsApplied` searches this list.
    /// </summary>
    private List<Passive> m_appliedPassives = new List<Passive>();

	private double m_adjustEnemyAttackValue;
	private double m_adjustEnemyAttackRate;
	private double m_adjustEnemyHealthValue;
	private double m_adjustEnemyHealthRate;

	/// <summary>
	/// Sums of the flat and rate options of the active `kGoldGain_KillEnemy` passives.
	/// `enablePassive` and `disablePassive` move them up and down.
	/// </summary>
	private double m_adjustKillRewardCostValue;
	private double	m_adjustKillRewardCostRate;



	/// <summary>
	/// Turns off user creature revival, switches the bottom button to pet-play mode, resets the
	/// counters and reads the time limit from global data.
	/// </summary>
	public DungeonPet(DungeonType type) : base(type)
    {
        EnableReviveUserCreature = false;
        GameUI.GetCompetitionView().ChangePetPlayBottomButton(true);

        Level = 0;

        m_reviveAllCount = 0;
        m_isFinished = false;
        m_timeCheck = true;
        m_clearTimeLimit = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_battle_time;
        m_buffTimer = 10.0;

        m_petAttackValue = 0;
    }

    public void StartPassive(Passive passive)
    {
    }

    public PassiveOwnerType GetOwnerType()
    {
        return PassiveOwnerType.kDungeon;
    }

    /// <summary>
    /// The dungeon type enum value is used as the owner id.
    /// </summary>
    public ulong GetOwnerId()
    {
        return (ulong)this.GetDungeonType();
    }

    public bool EnableOwner()
    {
        return true;
    }

    public void StartDungeonPassive()
    {
    }

    public void StopDungeonPassive()
    {
    }

    public override Player GenerateCurrentLevelMonster()
    {
        return null;
    }

    public override void SetPlayerHealthSlider(Player player)
    {
    }

    /// <summary>
    /// The base handling runs first. Deaths are then ignored during a reset or after the match has
    /// finished. `m_endStage` makes sure only the first wipe-out counts: an enemy wipe-out is a
    /// victory and a user wipe-out is a defeat.
    /// </summary>
    protected override void creatureDied(Creature creature)
    {
        base.creatureDied(creature);

        if (m_resetFlag || m_isFinished)
            return;

        if (creature.IsEnemy())
        {
            if (m_enemy.GetCreatureGroup().IsAllDead() && !m_endStage)
            {
                m_endStage = true;
                DungeonFinished(victory: true);
            }
        }
        else
        {
            if (m_user.GetCreatureGroup().IsAllDead() && !m_endStage)
            {
                m_endStage = true;
                DungeonFinished(victory: false);
            }
        }
    }

    /// <summary>
    /// Can be called more than once. Each call stops the clock, but only the first call gives
    /// `playDungeonEnding` to an `UpdateTimer` started with 1.0.
    /// </summary>
    public void DungeonFinished(bool victory)
    {
        m_timeCheck = false;

        if (!m_isFinished)
        {
            m_isFinished = true;

            PelbeLor.Library.UpdateTimer timer = new PelbeLor.Library.UpdateTimer();

            timer.Start(1.0, () =>
            {
                playDungeonEnding(victory);
            });
        }
    }

    /// <summary>
    /// Play time is always added to the user, even when the match clock is off.
    /// </summary>
    protected override void updateTime(double seconds)
    {
        GetUser().AddPlayTime(seconds);
        if (m_clearTimeLimit != 0.0f && m_timeCheck && m_stateController.CurrentState == DungeonState.kPlay)
        {
            m_playTime += seconds;

            // Listeners get the elapsed seconds in `m_playTime`.
            if (DungeonPlayTimeLeft != null)
            {
                DungeonPlayTimeLeft.Invoke(m_playTime);
            }

            // Example: at 60.02 s the buff timer is 10, so the value becomes 2 and the timer goes
            // to 0 and then 0.02. Near 70 s the timer reaches 10 again and the value becomes 4.
            if (m_playTime >= 60.0)
            {
                if (m_buffTimer >= 10.0)
                {
                    m_buffTimer = 0.0f;
                    addPetBuff();

                    DisplayPetBuffEffects();
                }
                m_buffTimer += seconds;
            }
        }
    }

    /// <summary>
    /// For each living creature on both sides, this starts the dungeon buff effect unless one is
    /// already playing. It always places a new `attack_up` effect, at twice its scale, on the
    /// creature's renderer.
    /// </summary>
    private void DisplayPetBuffEffects()
    {
        List<Creature> creatures = m_user.GetCreatureGroup().GetCreatures();
        for (int i = 0; i < creatures.Count; ++i)
        {
            if (creatures[i].IsDie() == false)
            {
                if (!creatures[i].IsBuffEffectPlaying())
                {
                    creatures[i].PlayDungeonTimeBuffEffect();
                }

                EffectFunc ef = PelbeLor.Library.TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.attack_up);
                ef.transform.localScale = Vector2.one * 2.0f;
                ef.transform.position = creatures[i].GetRenderer().GetTransform().position;
            }
        }

        List<Creature> enemyCreatures = m_enemy.GetCreatureGroup().GetCreatures();
        for (int i = 0; i < enemyCreatures.Count; ++i)
        {
            if (enemyCreatures[i].IsDie() == false)
            {
                if (!enemyCreatures[i].IsBuffEffectPlaying())
                {
                    enemyCreatures[i].PlayDungeonTimeBuffEffect();
                }

                EffectFunc ef = PelbeLor.Library.TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.attack_up);
                ef.transform.localScale = Vector2.one * 2.0f;
                ef.transform.position = enemyCreatures[i].GetRenderer().GetTransform().position;
            }
        }
    }

    private void addPetBuff()
    {
        m_petAttackValue += 2.0;
    }

    /// <summary>
    /// Survivors on both sides are set to idle first, so nothing keeps acting while the result is
    /// worked out and shown.
    /// </summary>
    private void playDungeonEnding(bool victory)
    {
        List<Creature> creatures = m_user.GetCreatureGroup().GetCreatures();
        for (int i = 0; i < creatures.Count; ++i)
        {
            if (creatures[i].IsDie() == false)
            {
                creatures[i].ChangeState(CreatureState.kIdle);
            }
        }

        List<Creature> enemys = m_enemy.GetCreatureGroup().GetCreatures();
        for (int i = 0; i < enemys.Count; ++i)
        {
            if (enemys[i].IsDie() == false)
            {
                enemys[i].ChangeState(CreatureState.kIdle);
            }
        }

        calculrateAndUpdateScore(victory);
        updatePetWarOpponentListData(victory);

        GameUI.GetCompetitionView().ChangePetPlayBottomButton(false);
    }

    /// <summary>
    /// Finds the opponent by `userId` and writes `Win` or `LoseOrDraw` at the same index in the
    /// parallel `foughtFlagList`. Nothing is saved if there is no saved data, no matching opponent,
    /// or the index is past the end of the flag list.
    /// </summary>
    private void updatePetWarOpponentListData(bool victory)
    {
        DSClientData.PetWarOpponentListData petWarOpponentListData = ClientSaveData.LoadPetWarOpponentListData();
        if (petWarOpponentListData != null)
        {
            int idx = petWarOpponentListData.matchDataList.FindIndex(
                x => (x.userId == m_matchData.userId));

            if (idx >= 0 && idx < petWarOpponentListData.foughtFlagList.Count)
            {
                if (victory)
                {
                    petWarOpponentListData.foughtFlagList[idx] = MatchingResultType.Win;
                }
                else
                {
                    petWarOpponentListData.foughtFlagList[idx] = MatchingResultType.LoseOrDraw;
                }

                ClientSaveData.SavePetWarOpponentListData(petWarOpponentListData);
            }
        }
    }

    /// <summary>
    /// Moves straight to the outro, with no result, score or opponent-list update.
    /// </summary>
    public void ForceOutDungeon()
    {
        ChangeState(DungeonState.kOutro, false);
        StopDungeonPassive();
    }

    /// <summary>
    /// Counts as a loss. If the match has already finished, this only stops the clock.
    /// </summary>
    public void ForceFinishDungeon()
    {
        DungeonFinished(false);
    }

    public override bool IsApplied(Passive passive)
    {
        return m_appliedPassives.Contains(passive);
    }

    /// <summary>
    /// Adds the passive to the applied list every time it is called, so the same passive can appear
    /// twice. Enemy attack and enemy health targets change nothing here. Kill-gold passives add to
    /// the reward adjustments. Time-gold passives pay `passive.option` gold right away, log an
    /// analytics event and record the cost change. Always returns true.
    /// </summary>
    public override bool ToTarget(Passive passive)
    {
        m_appliedPassives.Add(passive);

        PassiveTargetType targetType = passive.targetType;
        switch (targetType)
        {
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
                break;
            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                break;
            case PassiveTargetType.kGoldGain_KillEnemy:
                enablePassive(passive, ref m_adjustKillRewardCostValue, ref m_adjustKillRewardCostRate);
                break;
            case PassiveTargetType.kGoldGain_Time:
                TMonoSingleton<UserManager>.Instance.AddCost(CostType.kGold, passive.option);
                DSGoogleAnalyticsV4Support.LogEvent(AnalyticsCategory.Get_Gold, AnalyticsAction.Passive_TimeGold, passive.id.ToString(), passive.option);

                // The cost record carries a fixed description and uses the passive id as its
                // option.
                ConsumeCostData costData = new ConsumeCostData();
                costData.type = CostType.kGold;
                costData.cost = passive.option;
                costData.description = "패시브";
                costData.option = passive.id.ToString();
                TMonoSingleton<UserManager>.Instance.ChangeCost(costData);
                break;
        }

        return true;
    }

    /// <summary>
    /// Removes only the first matching entry. Kill-gold adjustments are undone, but gold already
    /// paid by a time-gold passive is kept.
    /// </summary>
    public override bool EndPassive(Passive passive)
    {
        m_appliedPassives.Remove(passive);

        PassiveTargetType targetType = passive.targetType;
        switch (targetType)
        {
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
                break;
            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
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
    /// `kAddValue` adds the option to the flat value and `kAddRateValue` adds it to the rate. Any
    /// other option type leaves both unchanged. Example: a flat value of 0 with an option of 5
    /// becomes 5, and `disablePassive` brings it back to 0.
    /// </summary>
    private void enablePassive(Passive passive, ref double value, ref double rateValue)
    {
        if (passive.optionType == PassiveOptionType.kAddValue)
        {
            value = value + passive.option;
        }
        else if (passive.optionType == PassiveOptionType.kAddRateValue)
        {
            rateValue = rateValue + passive.option;
        }
    }

    private void disablePassive(Passive passive, ref double value, ref double rateValue)
    {
        if (passive.optionType == PassiveOptionType.kAddValue)
        {
            value = value - passive.option;
        }
        else if (passive.optionType == PassiveOptionType.kAddRateValue)
        {
            rateValue = rateValue - passive.option;
        }
    }

	public DSClientData.UserPetWarMatchData GetCurrentMatchData()
	{
		return m_matchData;
	}

	public void SetMatchData(DSClientData.UserPetWarMatchData matchData, bool isBot)
	{
		m_matchData = matchData;
		m_isBot = isBot;
	}

	public DSClientData.UserPetWarMatchData GetMatchData()
	{
		return m_matchData;
	}

	/// <summary>
	/// Example: before any buff this returns 1.0. After one buff it returns 2.0, and after two
	/// buffs 4.0.
	/// </summary>
	public double GetPetAttackValue()
	{
		return m_petAttackValue <= 0 ? 1.0 : m_petAttackValue;
	}

    public bool IsFinished()
	{
		return m_isFinished;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

    /// <summary>
    /// The score is worked out inside the ranking callback. On a loss, no score is sent and the
    /// popup shows a reward of 0.
    /// </summary>
    private void calculrateAndUpdateScore(bool victory)
    {
        TMonoSingleton<UserManager>.Instance.userRanking.GetMyRankingInfo("petwar_season2", (rankingInfo) =>
            {
                var globalValue = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData;
                double default_score = globalValue.pvp_score_default;

                // Uses the default score when there is no ranking info. The score is cut to a
                // whole number by the int cast.
                int curSeasonScore = rankingInfo == null ? (int) default_score : (int) rankingInfo.Score;
                int rewardScore = 0;
                if (victory)
                {
                    double victoryDefault = globalValue.pvp_score_atk_victory_default;
                    double victoryAdd = globalValue.pvp_score_victory_add;
                    double victoryMin = globalValue.pvp_score_victory_min;
                    double victoryRange = globalValue.pvp_score_victory_range;

                    // Example: with a current score of 1000, an opponent score of 1250, a range of
                    // 100, an add cap of 5, a default of 20 and a minimum of 10, the value is 2.5.
                    // It stays 2.5 under the cap and is cut to 2, so the reward is 22. An opponent
                    // at 0 with a current score of 3000 gives −30 and a sum of −10, which the
                    // minimum raises to 10.
                    double value = (m_matchData.score - curSeasonScore) / victoryRange;
                    value = System.Math.Min(value, victoryAdd);

                    double reward = victoryDefault + (long) value;
                    reward = System.Math.Max(reward, victoryMin);

                    rewardScore = (int) reward;

                    TMonoSingleton<UserManager>.Instance.userRanking.RequestRankingSetScore("petwar_season2", curSeasonScore + reward);
                }

                PelbeLor.Library.TMonoSingleton<UIManager>.Instance.PopupController.DisplayPetWarResultPopup(victory, curSeasonScore + rewardScore, rewardScore);
            }
        );
    }
}
