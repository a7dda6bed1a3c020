using System.Collections.Generic;
using PelbeLor.Library;

public class CreatureInfo
{
	public int id;
	public ulong instanceId;
	public CreatureType type;
	public BigInteger attack;
	public BigInteger health;
	public BigInteger attackSpeed;
	public int level;
	public int grade;

	// 펫 대전 상대 펫
	public bool isPetWarEnemy;
	public bool isBot;
	public string onwerId;
	public List<int> passiveIds;
	public List<int> passiveLevels;
}
