public enum EffectType
{
	ef_LvUp = 1,
	ef_resurrection = 2,
	Coin_effect = 3,
	PASSIVE_EFFECT = 1000,
	AttackBuff_effect = 1001,
	ActivBuff_effect = 1002,
	attack_up = 1003,
	UI_EFFECT = 10000,
	LvUp_effect = 10001,
}
