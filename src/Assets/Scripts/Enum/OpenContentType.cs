public enum OpenContentType
{
	Equipment = 0,
	CharacterPassive = 1,
	Pet = 2,
	Treasure = 3,
	Dungeon = 4,
	PvP = 5,
	Store = 6,
}
