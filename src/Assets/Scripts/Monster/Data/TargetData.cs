public struct TargetData
{
	public Creature target;
	public float distance;
	public bool isDie;
}
