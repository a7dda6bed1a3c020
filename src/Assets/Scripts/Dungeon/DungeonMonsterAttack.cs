/*
 * Runs an endless monster-wave dungeon. GenerateDefaultEnemyPlayer fills a renderer pool and lines
 * up 20 enemies at levels 1 to 20. Each time an enemy dies, creatureDied returns its renderer to
 * the pool, raises the level, spawns the next enemy already attacking, and counts the kill. When a
 * user creature dies and the object creature built in the constructor is also dead,
 * DungeonFinished idles the enemies and compares the kill count with the ranking's best score.
 * Passive hooks record applied passives and adjust the kill-reward accumulators.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DungeonMonsterAttack : Dungeon, IPassiveOwner
{
	/// <summary>
	/// Pool entry pairing a monster id with a reusable renderer; isFree is true while no living
	/// enemy uses the renderer.
	/// </summary>
	public class MonsterRenderer
	{
		public int id;
		public NormalMonsterRenderer renderer;
		public bool isFree;
	}

	protected List<BattleMonsterAttackMonsterData> m_monsterDataList;

	protected Passive m_dungeonPassive;

	protected int m_reviveAllCount;

	/// <summary>
	/// Number of enemies that generateEnemyPlayer queues up front, each one level higher than the
	/// last.
	/// </summary>
	private const int NumberOfMaximumMonsters = 20;

	protected double m_playTime;

	protected double m_clearTimeLimit;

	protected bool m_isFinished;

	public Player EnemyPlayer;

	public int KillCount;

	private ObjectCreature m_objectCreature;

	/// <summary>
	/// Renderer pool, created by GenerateDefaultEnemyPlayer and searched by generateNextEnemy and
	/// creatureDied.
	/// </summary>
	private List<MonsterRenderer> m_monsterRendererList;

	/// <summary>
	/// Passives recorded by ToTarget and removed by EndPassive; IsApplied answers from this list.
	/// </summary>
	private List<Passive> m_appliedPassives = new List<Passive>();

	private double m_adjustEnemyAttackValue;

	private double m_adjustEnemyAttackRate;

	private double m_adjustEnemyHealthValue;

	private double m_adjustEnemyHealthRate;

	/// <summary>
	/// Kill-reward accumulators that enablePassive and disablePassive change by passive.option,
	/// split between flat value and rate.
	/// </summary>
	private double m_adjustKillRewardCostValue;

	private double m_adjustKillRewardCostRate;

	public DungeonMonsterAttack(DungeonType type)
		: base(type)
	{
		base.EnableReviveUserCreature = false;
		generateObjectCreature();
		GameUI.GetCompetitionView().ChangePlayBottomButton(true);
		// Monster data is picked cyclically by level in generateNextEnemy.
		m_monsterDataList = TMonoSingleton<LogicDataManager>.Instance.BattleMonsterAttackMonsterDataStorage.BattleMonsterAttackMonsterDataList;
		base.Level = 0;
		m_reviveAllCount = 0;
		KillCount = 0;
		m_isFinished = false;
	}

	public void StartPassive(Passive passive)
	{
	}

	public PassiveOwnerType GetOwnerType()
	{
		return PassiveOwnerType.kDungeon;
	}

	public ulong GetOwnerId()
	{
		return (ulong)GetDungeonType();
	}

	public bool EnableOwner()
	{
		return true;
	}

	public void StartDungeonPassive()
	{
		// A result of -1 means there is no passive for today's reset time, so nothing is added.
		int monsterAttackTodayPassiveID = TMonoSingleton<UserManager>.Instance.userRanking.GetMonsterAttackTodayPassiveID(TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime);
		if (monsterAttackTodayPassiveID != -1)
		{
			m_dungeonPassive = new Passive(monsterAttackTodayPassiveID, 1, this);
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

	public static event Action<double> DungeonPlayTimeLeft;

	public ObjectCreature GetObjectCreature()
	{
		return m_objectCreature;
	}

	/// <summary>
	/// Destroys the object creature's root object first, then calls base disposal, then destroys
	/// every pooled renderer's root object, then disposes the enemy player.
	/// </summary>
	public override void Dispose()
	{
		if (m_objectCreature != null)
		{
			m_objectCreature.Dispose();
			UnityEngine.Object.DestroyImmediate(m_objectCreature.GetRenderer().GetRootObject());
		}
		base.Dispose();
		for (int i = 0; i < m_monsterRendererList.Count; i++)
		{
			UnityEngine.Object.DestroyImmediate(m_monsterRendererList[i].renderer.GetRootObject());
		}
		EnemyPlayer.Dispose();
	}

	/// <summary>
	/// Resets the level to 0 and preloads one free renderer per id in MonsterIdList. The pool must
	/// exist before generateEnemyPlayer claims renderers from it.
	/// </summary>
	public void GenerateDefaultEnemyPlayer()
	{
		m_level = 0;
		m_monsterRendererList = new List<MonsterRenderer>();
		List<int> monsterIdList = TMonoSingleton<LogicDataManager>.Instance.BattleMonsterAttackMonsterDataStorage.MonsterIdList;
		for (int i = 0; i < monsterIdList.Count; i++)
		{
			MonsterRenderer monsterRenderer = new MonsterRenderer();
			monsterRenderer.id = monsterIdList[i];
			monsterRenderer.renderer = new NormalMonsterRenderer(monsterIdList[i]);
			monsterRenderer.isFree = true;
			m_monsterRendererList.Add(monsterRenderer);
		}
		generateEnemyPlayer();
	}

	private void generateObjectCreature()
	{
		CreatureInfo creatureInfo = new CreatureInfo();
		creatureInfo.attack = 0;
		creatureInfo.health = 0;
		creatureInfo.attackSpeed = 0;
		creatureInfo.id = 1;
		creatureInfo.instanceId = 1uL;
		creatureInfo.type = CreatureType.kObject;
		// The creature comes from a zero-attack, zero-health kObject info; creatureDied checks
		// whether it is dead when a user creature dies.
		m_objectCreature = CreatureFactory.CreateCreature(creatureInfo) as ObjectCreature;
		m_objectCreature.Died += creatureDied;
	}

	private void generateEnemyPlayer()
	{
		PlayerInfo playerInfo = new PlayerInfo();
		playerInfo.creatureInfos = new List<CreatureInfo>();
		playerInfo.level = m_level;
		playerInfo.type = PlayerType.kNormalDungeonEnemy;
		EnemyPlayer = PlayerFactory.CreatePlayer(playerInfo);
		// The level is raised before each spawn, so the queue runs from level 1 to level 20. Enemy
		// i is placed at x = 17 + i, so the first is at 17 and the last at 36.
		for (int i = 0; i < NumberOfMaximumMonsters; i++)
		{
			m_level += 1;
			// Queued enemies are generated with autoAttack false, so they keep their lined-up
			// positions and are not set to attack.
			Creature creature = generateNextEnemy(false);
			EnemyPlayer.GetCreatureGroup().AddCreature(creature);
			creature.GetRenderer().SetLocalPosition(new Vector3(17 + i, -1.5f, 0f));
		}
		// Any previous enemy player is disposed before m_enemy points to the new queue.
		if (m_enemy != null)
		{
			m_enemy.Dispose();
		}
		m_enemy = EnemyPlayer;
	}

	private Creature generateNextEnemy(bool autoAttack = true)
	{
		Creature creature = null;
		NormalMonsterRenderer normalMonsterRenderer = null;
		// Requires m_level to be at least 1. For example, with 5 data entries, level 7 uses index
		// (7 − 1) % 5 = 1.
		BattleMonsterAttackMonsterData battleMonsterAttackMonsterData = m_monsterDataList[((int)m_level - 1) % m_monsterDataList.Count];
		double attackValue;
		double healthValue;
		bool isBoss;
		// Attack, health and boss status come from the level; a boss also triggers the boss
		// effect.
		TMonoSingleton<LogicDataManager>.Instance.BattleMonsterAttackDataStorage.GetMonsterStats(m_level, out attackValue, out healthValue, out isBoss);
		if (isBoss)
		{
			showBossEffect();
		}
		CreatureInfo creatureInfo = new CreatureInfo();
		creatureInfo.id = battleMonsterAttackMonsterData.monster_id;
		creatureInfo.instanceId = (ulong)battleMonsterAttackMonsterData.monster_id;
		creatureInfo.type = CreatureType.kMonsterAttackEnemy;
		// Doubles are formatted with "0", which rounds to a whole-number string, and then parsed
		// as base-10 big integers.
		creatureInfo.attack = new BigInteger(attackValue.ToString("0"), 10);
		creatureInfo.health = new BigInteger(healthValue.ToString("0"), 10);
		// Claims the first free pooled renderer with a matching monster id.
		for (int i = 0; i < m_monsterRendererList.Count; i++)
		{
			if (m_monsterRendererList[i].id == battleMonsterAttackMonsterData.monster_id && m_monsterRendererList[i].isFree)
			{
				normalMonsterRenderer = m_monsterRendererList[i].renderer;
				m_monsterRendererList[i].isFree = false;
				break;
			}
		}
		// If no free renderer matches, a new entry is added already marked taken, so the pool
		// grows.
		if (normalMonsterRenderer == null)
		{
			MonsterRenderer monsterRenderer = new MonsterRenderer();
			monsterRenderer.id = battleMonsterAttackMonsterData.monster_id;
			monsterRenderer.renderer = new NormalMonsterRenderer(battleMonsterAttackMonsterData.monster_id);
			monsterRenderer.isFree = false;
			m_monsterRendererList.Add(monsterRenderer);
			normalMonsterRenderer = monsterRenderer.renderer;
		}
		creature = CreatureFactory.GenerateMonsterAttackMonster(creatureInfo, normalMonsterRenderer);
		RegisterCreatureEvents(creature);
		SetCreatureParent(creature);
		// Enemies spawned after a kill start attacking at once from x = 17, the front of the line.
		if (autoAttack)
		{
			creature.ChangeState(CreatureState.kAttack, false);
			creature.GetRenderer().SetLocalPosition(new Vector3(17f, -1.5f, 0f));
		}
		creature.AttachSymbolMarkUI();
		return creature;
	}

	private void showBossEffect()
	{
		// The boss effect is shown only while the dungeon camera is showing and the game UI
		// exists.
		if (DungeonMainCamera.IsShowing)
		{
			UIGame uIGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
			if (null != uIGame)
			{
				uIGame.DisplayBossEffect();
			}
		}
	}

	/// <summary>
	/// Elapsed time is added to the user's play time.
	/// </summary>
	protected override void updateTime(double seconds)
	{
		GetUser().AddPlayTime(seconds);
	}

	public override Player GenerateCurrentLevelMonster()
	{
		return null;
	}

	public override void SetPlayerHealthSlider(Player player)
	{
	}

	protected override void creatureDied(Creature creature)
	{
		base.creatureDied(creature);
		// Deaths after a reset or after the run has finished are ignored beyond the base handling.
		if (m_resetFlag || m_isFinished)
		{
			return;
		}
		// For user creatures, the run ends only once the object creature is also dead; m_endStage
		// stops DungeonFinished from running twice.
		if (creature.GetPlayerType() == PlayerType.kUser)
		{
			GetUser().DieCreature(creature);
			if (m_objectCreature.IsDie() && !m_endStage)
			{
				m_endStage = true;
				DungeonFinished();
			}
			return;
		}
		// The handler is unsubscribed and the creature removed before disposal, so the dead enemy
		// raises no further events.
		creature.Died -= creatureDied;
		EnemyPlayer.GetCreatureGroup().RemoveCreature(creature);
		creature.Dispose();
		// Renderers found in the pool are freed for reuse; any other renderer's root object is
		// destroyed.
		MonsterRenderer monsterRenderer = m_monsterRendererList.Find((MonsterRenderer x) => x.renderer == creature.GetRenderer());
		if (monsterRenderer == null)
		{
			UnityEngine.Object.DestroyImmediate(creature.GetRenderer().GetRootObject());
		}
		else
		{
			monsterRenderer.isFree = true;
		}
		// Each kill advances the level by one, so the replacement enemy is one level above the
		// previous highest.
		m_level += 1;
		EnemyPlayer.GetCreatureGroup().AddCreature(generateNextEnemy());
		KillCount++;
		GameUI.SetCurrentKillCountText(KillCount);
	}

	public void DungeonFinished()
	{
		m_isFinished = true;
		// Surviving enemies are set to idle so they stop fighting.
		List<Creature> creatures = m_enemy.GetCreatureGroup().GetCreatures();
		for (int i = 0; i < creatures.Count; i++)
		{
			if (!creatures[i].IsDie())
			{
				creatures[i].ChangeState(CreatureState.kIdle, false);
			}
		}
		GameUI.GetCompetitionView().ChangePlayBottomButton(false);
		// A null ranking info counts as a best score of 0. The score is submitted only when it is
		// higher; for example, 12 kills against a best of 10 submits 12.
		TMonoSingleton<UserManager>.Instance.userRanking.GetMyRankingInfo("monsterattack_season2", delegate(SPASProtocol.RankingInfo rankingInfo)
		{
			int personalBestScore = ((rankingInfo == null) ? 0 : ((int)rankingInfo.Score));
			TMonoSingleton<UIManager>.Instance.PopupController.DisplayMonsterAttackEndPopup(KillCount, personalBestScore, null);
			if (KillCount > personalBestScore)
			{
				TMonoSingleton<UserManager>.Instance.userRanking.RequestRankingSetScore("monsterattack_season2", KillCount, null);
			}
		});
	}

	/// <summary>
	/// Switches to the outro state and removes today's dungeon passive if one was added.
	/// </summary>
	public void ForceOutDungeon()
	{
		ChangeState(DungeonState.kOutro, false);
		StopDungeonPassive();
	}

	public void ForceFinishDungeon()
	{
		DungeonFinished();
	}

	public override bool IsApplied(Passive passive)
	{
		return m_appliedPassives.Contains(passive);
	}

	/// <summary>
	/// Every passive is recorded. For kGoldGain_Time, passive.option gold is granted at once,
	/// logged to analytics, and recorded as a cost change. The other listed types are only
	/// recorded.
	/// </summary>
	public override bool ToTarget(Passive passive)
	{
		m_appliedPassives.Add(passive);
		switch (passive.targetType)
		{
		case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
		case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
		case PassiveTargetType.kGoldGain_KillEnemy:
			break;
		case PassiveTargetType.kGoldGain_Time:
			TMonoSingleton<UserManager>.Instance.AddCost(CostType.kGold, passive.option);
			DSGoogleAnalyticsV4Support.LogEvent(AnalyticsCategory.Get_Gold, AnalyticsAction.Passive_TimeGold, passive.id.ToString(), passive.option);
			TMonoSingleton<UserManager>.Instance.ChangeCost(new ConsumeCostData
			{
				type = CostType.kGold,
				cost = passive.option,
				description = "패시브",
				option = passive.id.ToString()
			});
			break;
		}
		return true;
	}

	/// <summary>
	/// Removes the passive from the list. For kGoldGain_KillEnemy, its option is subtracted from
	/// the kill-reward accumulators.
	/// </summary>
	public override bool EndPassive(Passive passive)
	{
		m_appliedPassives.Remove(passive);
		switch (passive.targetType)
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
	/// kAddValue adds option to the flat value and kAddRateValue adds it to the rate; other option
	/// types change nothing.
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

	/// <summary>
	/// Reverses enablePassive by subtracting option from the same accumulator that its option type
	/// selects.
	/// </summary>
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
