using System;
using PelbeLor.Library;

public interface IReviveableCreature
{
	bool CanRevive();
	CreatureType GetCreatureType();
	UInt64 GetCreatureInstanceId();
	CostType GetCostType();
	BigInteger GetCost();
	void ResetReviveTime();
}
