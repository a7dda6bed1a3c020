public enum SceneType
{
	kLogoScene = 0,
	kRefreshGame = 1,
	kGame = 2,
	kChangeData = 3,
}
