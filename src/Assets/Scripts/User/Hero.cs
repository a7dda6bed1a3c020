/*
 * Represents one owned hero. It builds base and level-scaled stats from static data tables,
 * creates its passives from its character's passive group, and writes its growth state back
 * through ClientSaveData. The constructor must load data before updateStatus and addHeroPassive,
 * since both index tables by fields of data. LevelUp, WeaponLevelUp and ArmorLevelUp each save at
 * once, but only LevelUp recomputes stats and raises LevelUpEvent. As an IPassiveOwner it reports
 * kCharacter with its instance id and counts as enabled only after EnableCharacter and before
 * DisableCharacter.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;

public class Hero : IPassiveOwner
{
    /// <summary>
    /// Receives the new level after stats are updated and before the save.
    /// </summary>
    public Action<Int32> LevelUpEvent;
    
    public int id;
	public ulong instanceId;
    public CharacterData data;

	public List<Passive> passives;
	public List<Passive> subPassives;

	public DateTime reviveTime;
    public int level;
	public int weaponLevel;
	public int armorLevel;

    private bool isEnabled;

	/// <summary>
	/// The data fields hold the character's base values and the others hold the level part; Attack
	/// and HP add the two, so base attack 50 with a level value of 30 gives 80.
	/// </summary>
	private double m_dataAttack;
	private double m_dataHP;
	private double m_attack;
	private double m_hp;

    public Hero(DSClientData.CharacterGrowthInfo info)
    {
		instanceId = (ulong)info.dataId;
		id = info.dataId;
        level = info.level;
		weaponLevel = info.weaponLevel;
		armorLevel = info.armorLevel;

        isEnabled = false;

		data = TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.CharacterDataDict[id];
		// Round-trips the value through its string form to get a double.
		m_dataAttack = Double.Parse(data.attack.ToString());
		m_dataHP = Double.Parse(data.hp.ToString());
        
        updateStatus();
        addHeroPassive(info.passiveInfos);
    }

	public CreatureType GetCreatureType()
	{
		return CreatureType.kCharacter;
	}

	public int GetCreatureId()
	{
		return id;
	}

	public bool CanRevive()
	{
		// Revival needs UTC time strictly past reviveTime; an unset reviveTime is
		// DateTime.MinValue, so it allows revival at once.
		return TMonoSingleton<ClientTimeManager>.Instance.UtcTime > reviveTime;
	}

	public DateTime GetReviveTime()
	{
		return reviveTime;
	}

	public void StartPassive(Passive passive)
	{

	}

	#region IPassiveOwner구현
	//---------------------------------------------------------
	// IPassiveOwner
	public PassiveOwnerType GetOwnerType()
	{
		return PassiveOwnerType.kCharacter;
	}

	public ulong GetOwnerId()
	{
		return this.instanceId;
	}

	public bool EnableOwner()
	{
		return isEnabled;
	}
	#endregion


    public double Attack
    {
        get 
		{
			return (m_attack + m_dataAttack);
		}
    }

    public double HP
    {
        get 
		{
			return (m_hp + m_dataHP);
		}
    }
    
    private void addHeroPassive(List<DSClientData.PassiveSkillInfo> passiveInfos)
    {
        passives = new List<Passive>();
		subPassives = new List<Passive>();

		// Dictionary indexing throws KeyNotFoundException if the character's passive_group has no
		// entry.
		List<PassiveGroupData> group = TMonoSingleton<LogicDataManager>.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[data.passive_group];
		for (int i = 0; i < group.Count; ++i)
		{
			int passiveId = group[i].passive_id;
			// An entry with passive_id 0 is skipped whole, including its passive_id_2. Example:
			// group {5,6},{0,9},{7,0} with saved info {5 at level 3} gives passives 5@3 and 7@0,
			// and subPassives 6@3.
			if (0 == passiveId)
			{
				continue;
			}
			DSClientData.PassiveSkillInfo find = passiveInfos.Find((x) => { return (x.id == passiveId); });

			if (find != null)
			{
				passives.Add(new Passive(find.id, find.level, this));
			}
			else
			{
				passives.Add(new Passive(passiveId, 0, this));
			}

			int passiveId2 = group[i].passive_id_2;
			if (0 == passiveId2)
			{
				continue;
			}

			// The sub passive takes the level saved under the main passive's id, or 0 when none
			// was saved.
			if (find != null)
			{
				subPassives.Add(new Passive(passiveId2, find.level, this));
			}
			else
			{
				subPassives.Add(new Passive(passiveId2, 0, this));
			}
			
		}
        
    }

    public void EnableCharacter()
    {
        isEnabled = true;
    }

    public void DisableCharacter()
    { 
        isEnabled = false;
    }

	public Passive GetPassive(int passiveId)
	{
        
        // Searches only the main passives and returns null when none matches.
        return passives.Find((x) => { return ( x.id == passiveId ); } );
	}

    public void LevelUp(int addLevel=1)
    {
        // Stats are recomputed before the event and the save; a level with no row in the level
        // table makes updateStatus throw.
        level += addLevel;
        updateStatus();

        if (null != LevelUpEvent)
        {
            LevelUpEvent(level);
        }
        SaveHeroData();
    }
	public void WeaponLevelUp(int addLevel = 1)
	{
		// Only the level and the save change; no stat is recalculated here.
		weaponLevel += addLevel;
		SaveHeroData();
	}
	public void ArmorLevelUp(int addLevel = 1)
	{
		armorLevel += addLevel;
		SaveHeroData();
	}

    private void updateStatus()
    {
		// Reads the row for the current level and picks the entry for this character's symbol.
		m_attack = TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterLevelDataDict[level].attack_symbol[data.symbol];
		m_hp = TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterLevelDataDict[level].hp_symbol[data.symbol];
    }
    
	public void SaveHeroData()
	{
		DSClientData.CharacterGrowthInfo characterInfo = new DSClientData.CharacterGrowthInfo();
		characterInfo.dataId = id;
		characterInfo.level = level;
		characterInfo.weaponLevel = weaponLevel;
		characterInfo.armorLevel = armorLevel;

		// Only main passives are saved, since the constructor rebuilds sub passives from the main
		// passive's saved level.
		for (int i = 0; i < passives.Count; ++i)
		{
			DSClientData.PassiveSkillInfo passiveSkillInfo = new DSClientData.PassiveSkillInfo();
			passiveSkillInfo.id = passives[i].id;
			passiveSkillInfo.level = passives[i].level;

			characterInfo.passiveInfos.Add(passiveSkillInfo);
		}
		ClientSaveData.SaveCharacterGrowthInfo(characterInfo);
	}

	public void ClearEquipmentSaveHeroData()
	{
		// Zeroes both equipment levels first, then writes the same record that SaveHeroData
		// builds.
		weaponLevel = 0;
		armorLevel = 0;

		DSClientData.CharacterGrowthInfo characterInfo = new DSClientData.CharacterGrowthInfo();
		characterInfo.dataId = id;
		characterInfo.level = level;
		characterInfo.weaponLevel = weaponLevel;
		characterInfo.armorLevel = armorLevel;

		for (int i = 0; i < passives.Count; ++i)
		{
			DSClientData.PassiveSkillInfo passiveSkillInfo = new DSClientData.PassiveSkillInfo();
			passiveSkillInfo.id = passives[i].id;
			passiveSkillInfo.level = passives[i].level;

			characterInfo.passiveInfos.Add(passiveSkillInfo);
		}
		ClientSaveData.SaveCharacterGrowthInfo(characterInfo);
	}
}
