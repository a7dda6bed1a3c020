/// <summary>
/// Fixes the requirement at 1 whatever the inputs and sums every added count, so Check passes once
/// the total reaches 1.
/// </summary>
public class ActionCondition : ConditionChecker
{
	public ActionCondition() : base()
	{
	}

	override public void SetRequireConditionCount(double count, double addCount, int level)
	{
		requireConditionCount = 1;
	}

	override public void AddConditionCount(double count)
	{
		currentConditionCount = currentConditionCount + count;
	}
}
