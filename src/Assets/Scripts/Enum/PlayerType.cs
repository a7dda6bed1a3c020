public enum PlayerType
{
	kUser = 1,
	kNormalDungeonEnemy = 2,
	kBossDungeonEnemy = 3,
	kGoldDungeonEnemy = 4,
	kPet = 5,
}
