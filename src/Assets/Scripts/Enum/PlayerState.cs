public enum PlayerState
{
	kEnter = 1,
	kPlay = 2,
}
