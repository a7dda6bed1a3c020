/*
 * Serializable party slot list of creature instance ids plus a collection data id, expanded into
 * CreatureInfo entries through the user hero and pet lookups.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;

[Serializable]
public class PartyMemberData
{
	public List<ulong> creatureIds;

	public int collectionDataId;

	public PartyMemberData()
	{
		this.creatureIds = new List<ulong>();
	}

	public List<CreatureInfo> GetPartyMemeberPlayerInfo()
	{
		List<CreatureInfo> list = new List<CreatureInfo>();
		// Slot 0 is looked up as a hero and every later slot as a pet, and zero ids are skipped
		// without shifting slots. For example, ids [7, 0, 9] give hero 7 and pet 9.
		for (int i = 0; i < this.creatureIds.Count; i++)
		{
			if (this.creatureIds[i] != 0UL)
			{
				CreatureInfo creatureInfo = new CreatureInfo();
				int num = 0;
				if (i == 0)
				{
					num = TMonoSingleton<UserManager>.Instance.userHero.FindHero(this.creatureIds[i]).id;
				}
				else
				{
					num = TMonoSingleton<UserManager>.Instance.userPet.FindPet(this.creatureIds[i]).id;
				}
				creatureInfo.id = num;
				creatureInfo.instanceId = this.creatureIds[i];
				creatureInfo.type = ((i != 0) ? CreatureType.kPet : CreatureType.kHero);
				list.Add(creatureInfo);
			}
		}
		return list;
	}
}
