/*
 * Condition whose requirement grows linearly with level and whose count accumulates until the base
 * Check sees it reach the requirement.
 */
using System;

public class BasicCondition : ConditionChecker
{
	public BasicCondition() : base()
	{
	}

	override public void SetRequireConditionCount(double count, double addCount, int level)
	{
		// Example: count 10, addCount 5, level 3 gives 10 + 5*2 = 20; at level 1 the requirement
		// is just count.
		requireConditionCount = count + addCount * (level - 1);
	}

	override public void AddConditionCount(double count)
	{
		// Skipping NaN keeps one bad input from turning the total into NaN, which would make the
		// comparison in Check fail for good.
		if (!Double.IsNaN(count))
			currentConditionCount = currentConditionCount + count;
	}
}
