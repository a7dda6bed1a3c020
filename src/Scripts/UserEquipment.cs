/*
 * Holds one equipment per type, with weapon and armor slots created empty. GetEquipment returns
 * null for an empty slot or an absent type; ClearEquipment sets null, adding the key if it is
 * missing.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserEquipment {
	public Dictionary<EquipmentType, Equipment> equipments;

	public UserEquipment () {
		equipments = new Dictionary<EquipmentType, Equipment> ();
		equipments.Add (EquipmentType.kWeapon, null);
		equipments.Add (EquipmentType.kArmor, null);
	}

	public Equipment GetEquipment (EquipmentType type) {
		Equipment equipment = null;
		equipments.TryGetValue (type, out equipment);
		return equipment;
	}

	public void SetEquipment (EquipmentType type, Equipment equipment) {
		if (equipments.ContainsKey (type) == false) {
			equipments.Add (type, equipment);
		} else {
			equipments [type] = equipment;
		}
	}

	public void ClearEquipment (EquipmentType type) {
		equipments [type] = null;
	}
}
