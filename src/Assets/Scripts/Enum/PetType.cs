public enum PetType
{
	kPet = 1,
	kEgg = 2,
}
