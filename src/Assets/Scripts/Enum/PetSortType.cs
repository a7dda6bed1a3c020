public enum PetSortType
{
	Level = 0,
	Attack = 1,
	Health = 2,
	Symbol = 3,
	Type = 4,
}
