public enum GameTipType
{
	Equipment = 1,
}
