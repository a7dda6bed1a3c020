public enum ContentsType
{
	kStage = 1,
	kMonsterAttack = 2,
	kPetWar = 3,
}
