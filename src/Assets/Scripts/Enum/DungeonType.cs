public enum DungeonType
{
	kInvalid = 0,
	kNormal = 1,
	kSoulStone = 2,
	kGold = 3,
	kHammer = 4,
	kSword = 5,
	kBow = 6,
	kWand = 7,
	kMonsterAttack = 8,
	kPet = 9,
	kEvent = 10,
	kArena = 11,
	kAncientCoin = 12,
}
