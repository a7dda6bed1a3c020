public enum StockType
{
	kUnlimit = 0,
	kDaily = 1,
	kMonthly = 2,
	kDays = 3,
}
