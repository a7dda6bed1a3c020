/*
 * Serializable ranking payload of a nickname and pet infos, with the pet list starting empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UserDefaultRankingTypeData
{
	public string nickname;

	public List<RankingUserPetInfo> petInfos;

	public UserDefaultRankingTypeData()
	{
		this.petInfos = new List<RankingUserPetInfo>();
	}
}
