public enum CreatureState
{
	kIdle = 1,
	kRun = 2,
	kAttack = 3,
	kSkill = 4,
	kDying = 5,
	kDie = 6,
	kBattleIdle = 7,
	kIdleRun = 8,
}
