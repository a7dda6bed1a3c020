public enum SceneTransitionAnimationType
{
	kBasic = 0,
	kFadeInOut = 1,
	kFadeInOutBlack = 2,
}
