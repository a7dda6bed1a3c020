public enum MatchingResultType
{
	Noting = 0,
	Win = 1,
	Victory = 1,
	LoseOrDraw = 2,
}
