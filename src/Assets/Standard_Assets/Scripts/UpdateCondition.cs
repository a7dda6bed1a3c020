/*
 * Two condition checkers that differ in how the required target scales with level and how progress
 * comes in: one adds up amounts in hundredths, the other takes each reported value as the new
 * current count.
 */
using UnityEngine;

public class TimeTypeCondition : ConditionChecker
{
    public TimeTypeCondition()
    {
    }

    public override void SetRequireConditionCount(double count, double addCount, int level)
    {
        // For count 500, addCount 100 and level 3: 5 + 2 = 7.
        requireConditionCount = (count * 0.01) + (addCount * 0.01 * (level - 1));
    }

    public override void AddConditionCount(double count)
    {
        if (!double.IsNaN(count))
        {
            currentConditionCount += count;
        }
    }
}


public class UpdateCondition : ConditionChecker
{
    public UpdateCondition()
    {
    }

    public override void SetRequireConditionCount(double count, double addCount, int level)
    {
        requireConditionCount = count + (addCount * (level - 1));
    }

    public override void AddConditionCount(double count)
    {
        currentConditionCount = count;
    }

    public override void ResetCurrentCondition()
    {
        // do nothing
    }
}
