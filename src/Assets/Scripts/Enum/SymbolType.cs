public enum SymbolType
{
	kNone = 0,
	kHammer = 1,
	kSword = 2,
	kBow = 3,
	kWand = 4,
}
