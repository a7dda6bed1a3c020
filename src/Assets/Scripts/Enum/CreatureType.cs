public enum CreatureType
{
	kCharacter = 1,
	kHero = 1,
	kPet = 2,
	kPetWar = 3,
	kNormalMonster = 4,
	kMonsterAttackEnemy = 5,
	kObject = 6,
}
