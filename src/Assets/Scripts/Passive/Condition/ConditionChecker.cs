/*
 * Base for passive conditions: subclasses decide the requirement and how counts accumulate, Check
 * by default passes once the count reaches the requirement, and a reset zeroes only the count.
 */
using UnityEngine;
using PelbeLor.Library;

public abstract class ConditionChecker
{
	public double requireConditionCount;
	public double currentConditionCount;

	protected ConditionChecker()
	{
	}

	abstract public void AddConditionCount(double count);
	abstract public void SetRequireConditionCount(double count, double addCount, int level);

	virtual public bool Check()
	{
		return currentConditionCount >= requireConditionCount;
	}

	public virtual void ResetCurrentCondition()
    {
        currentConditionCount = 0;
    }
}
