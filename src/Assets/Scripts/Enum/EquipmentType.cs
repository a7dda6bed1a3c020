public enum EquipmentType
{
	kWeapon = 1,
	kArmor = 2,
}
