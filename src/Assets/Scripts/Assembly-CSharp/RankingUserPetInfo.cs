/*
 * Serializable ranking pet entry with a data id, grade and level.
 */
using System;
using UnityEngine;

[Serializable]
public class RankingUserPetInfo
{
	public int dataId;

	public int grade;

	public int level;

	public RankingUserPetInfo()
	{
	}
}
