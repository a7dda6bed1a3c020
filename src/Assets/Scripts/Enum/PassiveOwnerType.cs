public enum PassiveOwnerType
{
	kCharacter = 1,
	kPet = 2,
	kTreasure = 3,
	kBuffStore = 4,
	kReincarnation = 5,
	kDungeon = 6,
	kReward = 7,
}
