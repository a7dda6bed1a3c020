using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

/// <summary>
/// One monster row from the "monster" table. Every key read below must be present, and each value
/// must already be boxed as the type it is cast to, or the cast throws.
/// </summary>
[Serializable]
public class MonsterData
{ 
	public string name; // 몬스터 명칭
	public int symbol; // 심볼 id
	public BigInteger attack_range; // 몬스터 공격 사정거리
	public BigInteger attack_delay; // 몬스터 공격 속도
	public BigInteger move_speed; // 몬스터 이동속도
	public string texture; // asset bundle name;
	public string portrait;
	public int appear_effect;
	public int motion_scale;
	public int piercing; // 몬스터 외형을 통과하여 타격 가능여부
	public List<float> monster_motion; // 이펙트 재생 타이밍 등록. // 근접일 경우 공격 타이밍(1회 발동)을 등록, 원거리 공격의 경우 발포시점(여러번 발동 가능)을 시간으로 등록. 단위 0.01 초
	
	
	public static MonsterData LoadFromPlist(PList plist)
	{
		var data = new MonsterData();
		data.name = (string)plist["name"];
		// The value is unboxed as int first, so the plist must store a whole number; a stored long
		// or double throws instead of converting.
		data.attack_range = new BigInteger((Int64)(int)plist["attack_range"]);
		data.attack_delay = new BigInteger((Int64)(int)plist["attack_delay"]);
		data.move_speed = new BigInteger((Int64)(int)plist["move_speed"]);
		data.symbol = (int)plist["symbol"];
		data.texture = (string)plist["texture"];
		data.portrait = (string)plist["portrait"];
		data.appear_effect = (int)plist["appear_effect"];
		data.motion_scale = (int)plist["motion_scale"];
		data.piercing = (int)plist["piercing"];

		data.monster_motion = new List<float>();
		// Each list element is itself a dictionary, and all of its values are appended in
		// enumeration order, so the flat list can hold more entries than the list has elements.
		var motion_scaleMotionListValue = (List<object>)plist["monster_motion"];
		foreach (var motion_scaleMotionListDataValue in motion_scaleMotionListValue)
		{
			var motion_scaleMotionListDataTarget = (PList)motion_scaleMotionListDataValue;
			foreach (var motion_scaleMotionDataTarget in motion_scaleMotionListDataTarget)
				data.monster_motion.Add((float)motion_scaleMotionDataTarget.Value);
		}		
		return data;
	}
}
