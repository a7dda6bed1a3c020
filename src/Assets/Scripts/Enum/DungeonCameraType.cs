public enum DungeonCameraType
{
	kSize = 1,
}
