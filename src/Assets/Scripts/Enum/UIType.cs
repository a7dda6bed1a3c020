public enum UIType
{
	kGame = 1,
	kChangeData = 2,
	kRanking = 3,
}
