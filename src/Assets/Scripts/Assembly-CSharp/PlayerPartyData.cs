/*
 * Serializable party setup keyed by dungeon type. Every DungeonType value gets an empty
 * PartyMemberData up front, so lookups never miss.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerPartyData
{
	public Dictionary<DungeonType, PartyMemberData> PartyMembers;

	public PlayerPartyData()
	{
		this.PartyMembers = new Dictionary<DungeonType, PartyMemberData>();
		foreach (object obj in Enum.GetValues(typeof(DungeonType)))
		{
			DungeonType key = (DungeonType)obj;
			this.PartyMembers.Add(key, new PartyMemberData());
		}
	}
}
