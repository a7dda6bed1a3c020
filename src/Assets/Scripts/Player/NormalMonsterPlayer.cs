/*
 * Player for normal monster groups. It reads its kill-reward settings from the battle story entry
 * with key 1, whatever the player info holds. It accepts and ends passives without applying them,
 * feeds each attack into the user's damage-rate passives, and splits a level-scaled kill reward
 * across the group's creatures.
 */
using System.Collections.Generic;
using PelbeLor.Library;

public class NormalMonsterPlayer : Player
{
	private BattleStoryData m_data;
	private List<Passive> m_appliedPassives = new List<Passive>();

	public NormalMonsterPlayer(PlayerInfo info) : base(info)
	{
		m_data = TMonoSingleton<LogicDataManager>.Instance.BattleStoryDataStorage.BattleStoryDataDict[1];
	}

	//---------------------------------------------------------
	// IPassiveTarget
	//---------------------------------------------------------
	public override bool IsApplied(Passive passive)
	{
		return m_appliedPassives.Contains(passive);
	}

	public override bool ToTarget(Passive passive)
	{
		return true;
	}

	public override bool EndPassive(Passive passive)
	{
		return true;
	}

	public override void updatePlayTime(double dt)
	{

	}

	public override void AddAttackCount(Creature creature)
	{
		// Each attack adds 1 to every user passive whose condition type is kGetDamageRate.
		List<Passive> list = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveConditionType.kGetDamageRate);

		for (int i = 0; i < list.Count; ++i)
		{
			list[i].AddConditionCount(1);
		}
	}

	public override double GetRewardCost(MonsterPosGroupData posGroupData, out CostType costType)
	{
		costType = (CostType)m_data.monsterkill_cost_type;

		// The rate table is zero-based by level, so level 1 reads index 0.
		double mul = TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage.GetNormalDungeonMonsterKillRewardRate(m_info.level - 1);


		// Example: monsterkill_cost 100, rate 1.5, four creatures gives 100 * 1.5 / 4 = 37.5 per
		// kill.
		return m_data.monsterkill_cost * mul / m_info.creatureInfos.Count;
	}
}
