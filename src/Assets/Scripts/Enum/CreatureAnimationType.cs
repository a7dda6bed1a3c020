public enum CreatureAnimationType
{
	kIdle = 0,
	kRun = 1,
	kAttack = 2,
	kSkill = 3,
	kCritical = 4,
	kDie = 5,
	kGetDamaged = 6,
}
