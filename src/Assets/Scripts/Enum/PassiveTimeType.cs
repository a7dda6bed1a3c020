public enum PassiveTimeType
{
	kInfinity = 1,
	kSecond = 11,
	kAfterSecond = 12,
}
