/*
 * Computes one equipment piece's stat from level data plus passive bonuses and announces every
 * recalculation through a static event. The constructor and LevelUp both reload the data row for
 * the current level and then rerun UpdateLevelData. UpdateLevelData grows the base stat
 * geometrically with level, then applies the percentage bonus and the flat bonus that passives
 * have accumulated. Passives arrive through the IPassiveTarget methods, which record them, adjust
 * the two bonus totals and recalculate.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;

/*
 * Equipment Info
 */
public class Equipment : IPassiveTarget
{
	/// <summary>
	/// Static, so one handler hears about every Equipment instance, including the first
	/// recalculation made in the constructor.
	/// </summary>
	public static Action<Equipment> StatValueChanged;

	private List<Passive> m_appliedPassives = new List<Passive>();

    public EquipmentData data;

    public EquipmentType   type;
	public int             level;
	public int             symbol;

    public double statValue;

	private double m_adjustStatValue;
	private double m_adjustStatRate;

    public Equipment(EquipmentType type, int symbol, int level)
    {
        this.type   = type;
		this.symbol = symbol;
		this.level  = level;
        
        setEquipmentData();
        UpdateLevelData();
    }

    private void setEquipmentData()
    {
		data  = TMonoSingleton<LogicDataManager>.Instance.EquipmentDataStorage.GetCurrentEquipmentData(symbol, level);
    }

	public void LevelUp(int addLevel)
	{
		level += addLevel;
		setEquipmentData();
		UpdateLevelData();
	}

	// Level up에 따른 Status 변경 값을 구한다.
    private double getStatus()
    {
        // Example: weapon_status 100, weapon_status_add 110, level 3, start_level 1 gives 100 *
        // 1.1^2 = 121.
        return (type == EquipmentType.kWeapon) ? 
            data.weapon_status * Math.Pow(data.weapon_status_add*0.01f, level - (data.start_level)) : 
            data.armor_status * Math.Pow(data.armor_status_add*0.01f, level - (data.start_level));
    }
  
    /// <summary>
    /// The rate is applied before the flat value. Example: base 121, rate 10, value 5 gives 121 +
    /// 12.1 = 133.1, then 138.1. A total of zero or below is skipped.
    /// </summary>
    public void UpdateLevelData()
    {
		statValue = getStatus();
		if (m_adjustStatRate > 0)
		{
			statValue += statValue * (m_adjustStatRate * 0.01);
		}

		if (m_adjustStatValue > 0)
		{
			statValue += m_adjustStatValue;
		}

		if (null != StatValueChanged)
		{
			StatValueChanged(this);
		}
    }

	//---------------------------------------------------------
	// IPassiveTarget
	//---------------------------------------------------------
	public bool ToTarget(Passive passive)
	{
		// The passive is recorded whatever its target type. Both the weapon and the armor stat
		// types adjust this piece regardless of its own type, and for those types enablePassive
		// also recalculates, so StatValueChanged fires twice.
		m_appliedPassives.Add(passive);
		switch (passive.targetType)
		{
			case PassiveTargetType.kCurrentWeaponStat:
			case PassiveTargetType.kCurrentArmorStat:
				{
					enablePassive(passive, ref m_adjustStatValue, ref m_adjustStatRate);
					break;
				}
		}
		UpdateLevelData();

		return true;
	}

	public bool EndPassive(Passive passive)
	{
		// The subtraction below happens whether or not ToTarget saw this passive, so each call
		// should pair with an earlier ToTarget.
		m_appliedPassives.Remove(passive);
		switch (passive.targetType)
		{
			case PassiveTargetType.kCurrentWeaponStat:
			case PassiveTargetType.kCurrentArmorStat:
				{
					disablePassive(passive, ref m_adjustStatValue, ref m_adjustStatRate);
					break;
				}
		}

		UpdateLevelData();

		return true;
	}

	public bool IsApplied(Passive passive)
	{
		return m_appliedPassives.Contains(passive);
	}

	/// <summary>
	/// Option types other than kAddValue and kAddRateValue leave both totals unchanged.
	/// </summary>
	private void enablePassive(Passive passive, ref double value, ref double rateValue)
	{
		if (passive.optionType == PassiveOptionType.kAddValue)
		{
			value += passive.option;
		}
		else if (passive.optionType == PassiveOptionType.kAddRateValue)
		{
			rateValue += passive.option;
		}

		UpdateLevelData();
	}

	private void disablePassive(Passive passive, ref double value, ref double rateValue)
	{
		if (passive.optionType == PassiveOptionType.kAddValue)
		{
			value -= passive.option;
		}
		else if (passive.optionType == PassiveOptionType.kAddRateValue)
		{
			rateValue -= passive.option;
		}

		UpdateLevelData();
	}
}
