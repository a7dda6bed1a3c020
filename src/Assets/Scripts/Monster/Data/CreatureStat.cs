using System.Collections.Generic;
using PelbeLor.Library;

// 현재 스탯 = (기본 + 장비 + 추가 버프) x (1 + 비율 버프)
public class CreatureStat
{
	private const int DefaultAttackSpeed = 100;

	private Dictionary<CreatureStatType, BigInteger> m_initializeStats = new Dictionary<CreatureStatType, BigInteger>();
	private Dictionary<CreatureStatType, BigInteger> m_equipmentStats = new Dictionary<CreatureStatType, BigInteger>();
	private Dictionary<CreatureStatType, BigInteger> m_addValueBuffs = new Dictionary<CreatureStatType, BigInteger>();
	private Dictionary<CreatureStatType, double> m_addRateBuffs = new Dictionary<CreatureStatType, double>();

	public BigInteger CurrentHp { get; set; }

	public BigInteger MaxHp
	{
		get { return GetCurrentStat(CreatureStatType.MaxHealth); }
	}

	public void InitializeStats(BigInteger attack, BigInteger health, BigInteger attackDelay, bool resetHp)
	{
		m_initializeStats[CreatureStatType.Attack] = attack;
		m_initializeStats[CreatureStatType.MaxHealth] = health;
		m_initializeStats[CreatureStatType.AttackDelay] = attackDelay;
		m_initializeStats[CreatureStatType.AttackSpeed] = DefaultAttackSpeed;

		if (resetHp)
			CurrentHp = MaxHp;
	}

	public void SetInitializeStat(CreatureStatType type, BigInteger value)
	{
		m_initializeStats[type] = value;
	}

	public BigInteger GetCurrentStat(CreatureStatType type)
	{
		BigInteger value = getStat(m_initializeStats, type) + getStat(m_equipmentStats, type) + getStat(m_addValueBuffs, type);
		double rate;
		if (m_addRateBuffs.TryGetValue(type, out rate) && rate != 0)
			value = BigInteger.DoubleMultiplication(value, 1 + rate);

		return value;
	}

	#region Buff
	public void AddBuff(CreatureStatType type, BigInteger value)
	{
		m_addValueBuffs[type] = getStat(m_addValueBuffs, type) + value;
	}

	public void AddBuff(CreatureStatType type, double rate)
	{
		double current;
		m_addRateBuffs.TryGetValue(type, out current);
		m_addRateBuffs[type] = current + rate;
	}

	public void RemoveBuff(CreatureStatType type, BigInteger value)
	{
		m_addValueBuffs[type] = getStat(m_addValueBuffs, type) - value;
	}

	public void RemoveBuff(CreatureStatType type, double rate)
	{
		AddBuff(type, -rate);
	}
	#endregion

	#region Equipment
	public void AddEquipmentStat(CreatureStatType type, double amount)
	{
		m_equipmentStats[type] = getStat(m_equipmentStats, type) + new BigInteger(amount.ToString("0"));
	}

	public void RemoveEquipmentStat(CreatureStatType type, double amount)
	{
		m_equipmentStats[type] = getStat(m_equipmentStats, type) - new BigInteger(amount.ToString("0"));
	}

	public void ClearEquipmentStat(CreatureStatType type)
	{
		m_equipmentStats.Remove(type);
	}
	#endregion

	private BigInteger getStat(Dictionary<CreatureStatType, BigInteger> stats, CreatureStatType type)
	{
		BigInteger value;
		return stats.TryGetValue(type, out value) ? value : new BigInteger(0);
	}
}
