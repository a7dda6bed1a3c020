public enum RankType
{
	kFixed = 1,
}
