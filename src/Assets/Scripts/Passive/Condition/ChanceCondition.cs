/*
 * Condition that passes by chance: the level-scaled requirement is the chance handed to
 * CommonLogic.CheckChance, and the accumulated count plays no part in Check.
 */
using UnityEngine;
using PelbeLor.Library;

public class ChanceCondition : ConditionChecker
{
	public ChanceCondition() : base()
	{
	}

	override public void SetRequireConditionCount(double count, double addCount, int level)
	{
		requireConditionCount = count + addCount * (level - 1);
	}

	override public void AddConditionCount(double count)
	{
		currentConditionCount = currentConditionCount + count;
	}

	override public bool Check()
	{
		return CommonLogic.CheckChance(requireConditionCount);
	}
}
