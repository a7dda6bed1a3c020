public enum OpenType
{
	kNormalDungeonLevel = 1,
	kReincarnationCount = 2,
	kCrystal = 3,
	kCharacterLevel = 4,
}
