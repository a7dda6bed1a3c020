/*
 * Reads one passive skill definition from a plist entry into flat fields. These are display
 * strings, a level cap, four raw type codes, a cooldown, base condition, time and option values
 * with matching _add values, level-up cost settings and two effect ids. Every key is read with a
 * direct cast and no presence check, so each entry must carry all of them with the stored type the
 * cast expects. No code here combines the base and _add values; the fields are stored exactly as
 * read.
 */
using System;
using UnityEngine;

[Serializable]
public class PassiveData
{
	public string name;
    public string desc;
	public string icon;

	public int max_level;

	/// <summary>
	/// These four codes stay plain ints; nothing here maps them to enums or checks their range.
	/// </summary>
	public int condition_type;
	public int target_type;
	public int time_type;
	public int option_type;

	public int cooltime;

	public double condition; //이벤트 발생 시 option 값의 값을 변경시키는 이벤트 주기를 결정, 0이면 조건 없이 게임 시작 시 즉시 적용
	public double time; //이벤트 발생 주기, 단위 0.01초
	public double option; //time, condition 에 따른 효과
	public double condition_add;
	public double time_add;
	public double option_add;

	/// <summary>
	/// Cost currency code, paired with levelup_cost as the base amount and levelup_cost_add as its
	/// increment.
	/// </summary>
	public int levelup_cost_type;
	public double levelup_cost;
	public double levelup_cost_add;
	
	public int effect;
	public int effect2;
	
	public static PassiveData LoadFromPlist(PList plist)
	{
		var data = new PassiveData();
        data.name = (string) plist["name"];
        data.desc = (string) plist["desc"];
		data.icon = (string)plist["icon"];

		data.max_level = (int)plist["max_level"]; ;

		data.condition_type = (int)plist["condition_type"]; ;
		data.target_type= (int)plist["target_type"]; ;
		data.time_type = (int)plist["time_type"]; ;
		data.option_type = (int)plist["option_type"];
		
		data.cooltime = (int)plist["cooltime"]; ;

		data.condition = (double)plist["condition"]; ;
		data.time = (double)plist["time"]; ;
		data.option = (double)plist["option"]; ;
		data.condition_add = (double)plist["condition_add"]; ;
		data.time_add = (double)plist["time_add"]; ;
		data.option_add =(double)plist["option_add"]; ;

		data.levelup_cost_type = (int)plist["levelup_cost_type"]; ;
		data.levelup_cost = (double)plist["levelup_cost"]; ;
		data.levelup_cost_add = (double)plist["levelup_cost_add"]; ;
		
		data.effect = (int)plist["effect"]; ;
		data.effect2 = (int)plist["effect2"]; ;
		return data;
	}
}
