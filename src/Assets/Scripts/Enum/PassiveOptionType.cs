public enum PassiveOptionType
{
	kAddValue = 1,
	kAddRateValue = 2,
	kHealthRateHeal = 3,
	kAddRateMultyValue = 21,
}
