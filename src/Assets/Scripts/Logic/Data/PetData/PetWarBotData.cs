/*
 * Reads one bot opponent entry: a nickname, a score and four fixed pet slots, each given as id,
 * grade and level, with every key required.
 */
using System;
using UnityEngine;

[Serializable]
public class PetWarBotData
{
	public string nickname;
	public int score;

	public int pet1_id;
	public int pet1_grade;
	public int pet1_level;

	public int pet2_id;
	public int pet2_grade;
	public int pet2_level;

	public int pet3_id;
	public int pet3_grade;
	public int pet3_level;

	public int pet4_id;
	public int pet4_grade;
	public int pet4_level;

	public static PetWarBotData LoadFromPlist(PList plist)
	{
		var data = new PetWarBotData();
		data.nickname = (string)plist["nickname"];
		data.score = (int)plist["score"];
		data.pet1_id = (int)plist["pet1_id"];
		data.pet1_grade = (int)plist["pet1_grade"];
		data.pet1_level = (int)plist["pet1_level"];
		data.pet2_id = (int)plist["pet2_id"];
		data.pet2_grade = (int)plist["pet2_grade"];
		data.pet2_level = (int)plist["pet2_level"];
		data.pet3_id = (int)plist["pet3_id"];
		data.pet3_grade = (int)plist["pet3_grade"];
		data.pet3_level = (int)plist["pet3_level"];
		data.pet4_id = (int)plist["pet4_id"];
		data.pet4_grade = (int)plist["pet4_grade"];
		data.pet4_level = (int)plist["pet4_level"];
		return data;
	}
}
