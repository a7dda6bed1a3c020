public enum CreatureStatType
{
	Attack = 0,
	MaxHealth = 1,
	AttackSpeed = 2,
	AttackDelay = 3,
	AttackRange = 4,
	MoveSpeed = 5,
	CriticalChance = 6,
	CriticalDamage = 7,
	SymbolHammer = 8,
	SymbolSword = 9,
	SymbolBow = 10,
	SymbolWand = 11,
}
