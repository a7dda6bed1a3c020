/*
 * Extends Player for the user's side. It tracks the equipped weapon and armor, turns game events
 * into condition counts on passives held by userPassive, and folds applied passives into paired
 * flat and percent adjustment fields. The events are elapsed time, kills, deaths, attacks,
 * critical hits and reincarnation. ToTarget and EndPassive are the only methods that change those
 * fields, adding or subtracting each passive's option. The Calculate and GetAdjust methods read
 * the sums to lower costs, shorten pet revive cooldowns or raise rewards. Equipment stats reach
 * the first creature of the group through a static Equipment callback that the constructor points
 * at this instance.
 */
using System.Collections.Generic;
using PelbeLor.Library;

public class UserPlayer : Player {
	/// <summary>
	/// Created in the constructor; holds the weapon and armor slots that the buff and level-up
	/// methods index by EquipmentType.
	/// </summary>
	public UserEquipment userEquipment = null;
	/// <summary>
	/// Created in the constructor; every condition-count update in this class looks passives up
	/// here by PassiveConditionType.
	/// </summary>
	public UserPassive userPassive = null;

	/// <summary>
	/// Reincarnation golden key bonus. The Value field is a flat amount added after the percent in
	/// the Rate field is applied, as Reincarnation shows. Both start at zero, so with no passive
	/// applied the reward is unchanged.
	/// </summary>
	public double m_adjustReincarnationRewardGoldenKeyValue = 0d;
	public double m_adjustReincarnationRewardGoldenKeyRate = 0d;
	/// <summary>
	/// From here on each adjustment is a pair: the plain Value is a flat amount and the RateValue
	/// is a percent, multiplied by 0.01 where it is used. ToTarget adds a passive's option to one
	/// member of the pair and EndPassive subtracts it, so each field holds the running sum over
	/// applied passives.
	/// </summary>
	public double adjustLevelUpHammerPetConsumptionValue = 0.0;
	public double adjustLevelUpHammerPetConsumptionRateValue = 0.0;
	public double adjustLevelUpSwordPetConsumptionValue = 0.0;
	public double adjustLevelUpSwordPetConsumptionRateValue = 0.0;
	public double adjustLevelUpBowPetConsumptionValue = 0.0;
	public double adjustLevelUpBowPetConsumptionRateValue = 0.0;
	public double adjustLevelUpWandPetConsumptionValue = 0.0;
	public double adjustLevelUpWandPetConsumptionRateValue = 0.0;
	/// <summary>
	/// Pet purchase discounts, read by CalculatePurchasePetCost. An all-type passive is written
	/// into each of the four symbol pairs rather than into a field of its own.
	/// </summary>
	public double adjustPurchaseHammerPetConsumptionValue = 0.0;
	public double adjustPurchaseHammerPetConsumptionRateValue = 0.0;
	public double adjustPurchaseSwordPetConsumptionValue = 0.0;
	public double adjustPurchaseSwordPetConsumptionRateValue = 0.0;
	public double adjustPurchaseBowPetConsumptionValue = 0.0;
	public double adjustPurchaseBowPetConsumptionRateValue = 0.0;
	public double adjustPurchaseWandPetConsumptionValue = 0.0;
	public double adjustPurchaseWandPetConsumptionRateValue = 0.0;
	public double adjustPurchaseTreasureConsumptionValue = 0.0;
	public double adjustPurchaseTreasureConsumptionRateValue = 0.0;
	public double adjustGradeUpHammerPetConsumptionValue = 0.0;
	public double adjustGradeUpHammerPetConsumptionRateValue = 0.0;
	public double adjustGradeUpSwordPetConsumptionValue = 0.0;
	public double adjustGradeUpSwordPetConsumptionRateValue = 0.0;
	public double adjustGradeUpBowPetConsumptionValue = 0.0;
	public double adjustGradeUpBowPetConsumptionRateValue = 0.0;
	public double adjustGradeUpWandPetConsumptionValue = 0.0;
	public double adjustGradeUpWandPetConsumptionRateValue = 0.0;
	/// <summary>
	/// Dungeon clear rewards. Unlike the cost pairs, grade-up dungeons keep a shared All pair apart
	/// from the per-weapon pairs, and the GetAdjustRewardDungeonClear methods add the All pair to
	/// the matching one when read.
	/// </summary>
	public double adjustRewardSoulStoneDungeonClearValue = 0.0;
	public double adjustRewardSoulStoneDungeonClearRateValue = 0.0;
	public double adjustRewardGradeUpAllDungeonClearValue = 0.0;
	public double adjustRewardGradeUpAllDungeonClearRateValue = 0.0;
	public double adjustRewardGradeUpHammerDungeonClearValue = 0.0;
	public double adjustRewardGradeUpHammerDungeonClearRateValue = 0.0;
	public double adjustRewardGradeUpSwordDungeonClearValue = 0.0;
	public double adjustRewardGradeUpSwordDungeonClearRateValue = 0.0;
	public double adjustRewardGradeUpBowDungeonClearValue = 0.0;
	public double adjustRewardGradeUpBowDungeonClearRateValue = 0.0;
	public double adjustRewardGradeUpWandDungeonClearValue = 0.0;
	public double adjustRewardGradeUpWandDungeonClearRateValue = 0.0;
	public double adjustRewardGoldDungeonClearValue = 0.0;
	public double adjustRewardGoldDungeonClearRateValue = 0.0;
	public double adjustRewardSoulStoneFromSoldPetValue = 0.0;
	public double adjustRewardSoulStoneFromSoldPetRateValue = 0.0;
	public double adjustRewardSoulStoneFromSoldTreasureValue = 0.0;
	public double adjustRewardSoulStoneFromSoldTreasureRateValue = 0.0;
	/// <summary>
	/// Gold upgrade discounts used by CalculateEquipmentCost and CalculateCharacterSkillCost. The
	/// combined target types in ToTarget write into several of these pairs at once.
	/// </summary>
	public double adjustUpgradeWeaponValue = 0.0;
	public double adjustUpgradeWeaponRateValue = 0.0;
	public double adjustUpgradeArmorValue = 0.0;
	public double adjustUpgradeArmorRateValue = 0.0;
	public double adjustUpgradeCharacterPassiveValue = 0.0;
	public double adjustUpgradeCharacterPassiveRateValue = 0.0;
	/// <summary>
	/// Per-symbol pet revive cooldown reductions. CalculatePetReviveCooltime adds its caller's own
	/// adjustments on top of these before applying them.
	/// </summary>
	public double adjustHammerPetReviveCooltimeValue = 0.0;
	public double adjustHammerPetReviveCooltimeRateValue = 0.0;
	public double adjustSwordPetReviveCooltimeValue = 0.0;
	public double adjustSwordPetReviveCooltimeRateValue = 0.0;
	public double adjustBowPetReviveCooltimeValue = 0.0;
	public double adjustBowPetReviveCooltimeRateValue = 0.0;
	public double adjustWandPetReviveCooltimeValue = 0.0;
	public double adjustWandPetReviveCooltimeRateValue = 0.0;
	/// <summary>
	/// Summed by ToTarget and EndPassive like the other pairs; no method in this class applies them
	/// to a value.
	/// </summary>
	public double adjustFeverDurationValue = 0.0;
	public double adjustFeverDurationRateValue = 0.0;
	public double adjustOfflineRewardSpeedValue = 0.0;
	public double adjustOfflineRewardSpeedRateValue = 0.0;

	/// <summary>
	/// Condition types that each character or pet attack advances together in AddAttackCount, so
	/// one attack adds one to both kAttackCount and kAttackRate passives.
	/// </summary>
	private PassiveConditionType[] m_attackCountPassiveConditionTypes = new PassiveConditionType[]{
		PassiveConditionType.kAttackCount,
		PassiveConditionType.kAttackRate
	};

	/// <summary>
	/// Passives applied through ToTarget, in order of application. Being a List, it can hold the
	/// same passive more than once, and EndPassive's Remove takes out only one occurrence.
	/// </summary>
	private List<Passive> m_appliedPassives = new List<Passive>();

	public UserPlayer(PlayerInfo info) : base(info)
	{
		this.userEquipment = new UserEquipment();
		this.userPassive = new UserPassive();
		// StatValueChanged is reached through the type name, so it is shared by all Equipment.
		// Plain assignment replaces any earlier handler, so the most recently constructed
		// UserPlayer is the one notified.
		Equipment.StatValueChanged = equipmentStatValueChanged;
	}

	/// <summary>
	/// The user side has no reward cost: costType is always kInvalid and the amount 0, whatever
	/// posGroupData holds.
	/// </summary>
	public override double GetRewardCost(MonsterPosGroupData posGroupData, out CostType costType)
	{
		costType = CostType.kInvalid;
		return 0;
	}
	
	/// <summary>
	/// Adds dt, in whatever unit the caller uses, to every passive conditioned on kTime. With no
	/// such passives the loop does nothing.
	/// </summary>
	public override void updatePlayTime(double dt)
	{
		var passives = this.userPassive.GetPassives(PassiveConditionType.kTime);
		for(int i = 0; i < passives.Count; ++i)
		{
			passives[i].AddConditionCount(dt);
		}
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// Runs when any Equipment reports a stat change. If the slot for that equipment's type is
	/// occupied, the slot's equipment stat is cleared and then the changed equipment's statValue is
	/// added, so Attack or MaxHealth takes the new value instead of adding to the old one. An empty
	/// slot leaves stats untouched.
	/// </summary>
	private void equipmentStatValueChanged(Equipment equipment)
	{
		Equipment currentEquipment = this.userEquipment.GetEquipment(equipment.type);
		if(currentEquipment != null)
		{
			this.ClearEquipmentBuff(equipment.type);
			this.AddEquipmentBuff(equipment.type, equipment.statValue);
		}
	}

	/// <summary>
	/// Puts the equipment in the slot, then tells ForceUpdatePassive which kind changed; any type
	/// other than kWeapon is reported as an armor change. No character stat is touched here, and
	/// UpdateLevelData runs last, once the slot already holds the new equipment.
	/// </summary>
	public void ChangeEquipment(EquipmentType type, Equipment equipment)
	{
		this.userEquipment.SetEquipment(type, equipment);

		if(type == EquipmentType.kWeapon)		ForceUpdatePassive.WeaponEquipmentChanged();
		else									ForceUpdatePassive.ArmorEquipmentChanged();
		equipment.UpdateLevelData();
	}

	/// <summary>
	/// Clears the slot's stat before emptying the slot, then reports the change the same way
	/// ChangeEquipment does.
	/// </summary>
	public void ClearCurrentEquipment(EquipmentType type)
	{
		this.ClearEquipmentBuff(type);
		this.userEquipment.ClearEquipment(type);

		if(type == EquipmentType.kWeapon)		ForceUpdatePassive.WeaponEquipmentChanged();
		else									ForceUpdatePassive.ArmorEquipmentChanged();
	}

	/// <summary>
	/// Delegates to the equipment in that slot; an empty (null) slot throws on the LevelUp call.
	/// addLevel defaults to one.
	/// </summary>
	public void LevelUpEquipment(EquipmentType type, int addLevel = 1)
	{
		this.userEquipment.equipments[type].LevelUp(addLevel);
	}

	/// <summary>
	/// Weapons feed Attack and armor feeds MaxHealth. Any other EquipmentType is ignored here,
	/// unlike the weapon-or-else-armor split in ChangeEquipment.
	/// </summary>
	public void AddEquipmentBuff(EquipmentType type, double amount)
	{
		if(type == EquipmentType.kWeapon)
		{
			GetCharacter().Stat.AddEquipmentStat(CreatureStatType.Attack, amount);
		}
		else if(type == EquipmentType.kArmor)
		{
			GetCharacter().Stat.AddEquipmentStat(CreatureStatType.MaxHealth, amount);
		}
	}

	/// <summary>
	/// Adds the statValue of each non-null slot to the matching stat. No existing equipment stat is
	/// cleared first; RemoveAllEquipmentBuff is the counterpart that clears both.
	/// </summary>
	public void SetAllEquipmentBuff()
	{
		Equipment weapon = this.userEquipment.equipments[EquipmentType.kWeapon];
		if(weapon != null)
		{
			GetCharacter().Stat.AddEquipmentStat(CreatureStatType.Attack, weapon.statValue);
		}

		Equipment armor = this.userEquipment.equipments[EquipmentType.kArmor];
		if(armor != null)
		{
			GetCharacter().Stat.AddEquipmentStat(CreatureStatType.MaxHealth, armor.statValue);
		}
	}

	/// <summary>
	/// Clears both equipment stats whatever is equipped; the slots themselves keep their equipment.
	/// </summary>
	public void RemoveAllEquipmentBuff()
	{
		GetCharacter().Stat.ClearEquipmentStat(CreatureStatType.Attack);
		GetCharacter().Stat.ClearEquipmentStat(CreatureStatType.MaxHealth);
	}

	/// <summary>
	/// Uses the same type split as AddEquipmentBuff; other types clear nothing.
	/// </summary>
	public void ClearEquipmentBuff(EquipmentType type)
	{
		if(type == EquipmentType.kWeapon)
		{
			GetCharacter().Stat.ClearEquipmentStat(CreatureStatType.Attack);
		}
		else if(type == EquipmentType.kArmor)
		{
			GetCharacter().Stat.ClearEquipmentStat(CreatureStatType.MaxHealth);
		}
	}

	/// <summary>
	/// Takes the first creature of the group as the character. If that creature is not a Character,
	/// the as-cast yields null and a caller reading Stat throws.
	/// </summary>
	public Character GetCharacter()
	{
		return this.m_creatureGroup.GetCreatures()[0] as Character;
	}

	/// <summary>
	/// The base kill count is updated first, then passives are advanced by the type of the dungeon
	/// DungeonManager currently reports.
	/// </summary>
	public override void AddKillCount()
	{
		base.AddKillCount();
		addKillCountPassiveCondition(TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType());
	}

	/// <summary>
	/// Collects every kill-conditioned passive that applies to the dungeon type and adds one to
	/// each. kDungeonEnemyKill_All passives count in every dungeon. The four weapon grade-up
	/// dungeons also count the shared GradeupAll passives plus their own: a kill in a kBow dungeon
	/// advances All, GradeupAll and GradeUpBow passives. Dungeon types without a case count only
	/// the All passives.
	/// </summary>
	private void addKillCountPassiveCondition(DungeonType type)
	{
		List<Passive> passiveList = new List<Passive>();
		// Results are copied into a fresh list so that several condition types can be merged
		// before any counting happens.
		passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_All));

		switch(type)
		{
			case DungeonType.kNormal:			passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_Normal)); break;
			case DungeonType.kSoulStone:		passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_SoulStone)); break;
			case DungeonType.kGold:				passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_Gold)); break;

			case DungeonType.kHammer:			passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_GradeupAll));
												passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_GradeUpHammer));
												break;
			
			case DungeonType.kSword:			passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_GradeupAll));
												passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_GradeUpSword));
												break;
			
			case DungeonType.kBow:				passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_GradeupAll));
												passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_GradeUpBow));
												break;
			
			case DungeonType.kWand:				passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_GradeupAll));
												passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kDungeonEnemyKill_GradeUpWand));
												break;
		}

		for(int i = 0; i < passiveList.Count; ++i)
		{
			passiveList[i].AddConditionCount(1);
		}	
	}

	/// <summary>
	/// Player handles the death first, then death-count passives for that creature advance.
	/// </summary>
	public override void DieCreature (Creature creature)
	{
		base.DieCreature (creature);

		addDeathCreaturePassiveCondition(creature);
	}

	/// <summary>
	/// Builds the list of death-count passives that match the dead creature and adds one to each.
	/// Characters and pets each have an All condition plus a per-kind condition, found by
	/// offsetting from an _Infinite enum member. Any other creature type leaves the list empty, so
	/// nothing changes.
	/// </summary>
	private void addDeathCreaturePassiveCondition(Creature creature)
	{
		List<Passive> passiveList = new List<Passive>();
		CreatureType type = creature.GetCreatureType();
		if(type == CreatureType.kCharacter)
		{
			Character target = creature as Character;
			// The hero id becomes an offset from CharacterStartId. A hero whose id is
			// CharacterStartId + 2 selects the condition two enum values past
			// kCharacterDeathCount_Infinite.
			int symbol = target.Hero.id - GameConstant.CharacterStartId;

			passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kCharacterDeathCount_All));

			// The enum value comes from integer arithmetic, so the per-hero conditions must follow
			// kCharacterDeathCount_Infinite in hero id order for the right passives to be found.
			passiveList.AddRange(this.userPassive.GetPassives((PassiveConditionType)((int)PassiveConditionType.kCharacterDeathCount_Infinite + (int)symbol)));
		}
		else if(type == CreatureType.kPet)
		{
			PetCreature target = creature as PetCreature;

			passiveList.AddRange(this.userPassive.GetPassives(PassiveConditionType.kPetDeathCount_All));
			
			// Same enum arithmetic for pets, offset by the symbol value from the pet's data.
			passiveList.AddRange(this.userPassive.GetPassives((PassiveConditionType)((int)PassiveConditionType.kPetDeathCount_Infinite + target.Pet.data.symbol)));

			// kCurrentPetDeathCount passives count only the death of the pet that owns them. A
			// passive is kept when its owner type is kPet and its owner id equals the dead
			// creature's instanceId.
			List<Passive> currentPetDeathCount = this.userPassive.GetPassives(PassiveConditionType.kCurrentPetDeathCount);
			for(int i = 0; i < currentPetDeathCount.Count; ++i)
			{
				if(currentPetDeathCount[i].owner.GetOwnerType() == PassiveOwnerType.kPet && currentPetDeathCount[i].owner.GetOwnerId() == creature.GetInfo().instanceId)
				{
					passiveList.Add(currentPetDeathCount[i]);
				}
			}
		}

		for(int i = 0; i < passiveList.Count; ++i)
		{
			passiveList[i].AddConditionCount(1);
		}
	}
	
	/// <summary>
	/// After Player records the attack, an attack by a character or pet adds one to every passive
	/// under each type in m_attackCountPassiveConditionTypes. Attacks by other creature types
	/// change no passive.
	/// </summary>
	public override void AddAttackCount(Creature creature)
	{
		base.AddAttackCount(creature);

		if(creature.GetInfo().type == CreatureType.kCharacter || creature.GetInfo().type == CreatureType.kPet)
		{
			List<Passive> passiveList = new List<Passive>();
			for(int i = 0; i < this.m_attackCountPassiveConditionTypes.Length; ++i)
			{
				passiveList.AddRange(this.userPassive.GetPassives(this.m_attackCountPassiveConditionTypes[i]));
			}
			
			for(int i = 0; i < passiveList.Count; ++i)
			{
				passiveList[i].AddConditionCount(1);
			}
		}
	}

	/// <summary>
	/// Uses the same character-or-pet filter as AddAttackCount, but advances only
	/// kCriticalAttackCount passives, iterating the list GetPassives returns without copying it.
	/// </summary>
	public override void AddCriticalAttackCount(Creature creature)
	{
		base.AddCriticalAttackCount(creature);

		if(creature.GetInfo().type == CreatureType.kCharacter || creature.GetInfo().type == CreatureType.kPet)
		{
			List<Passive> passiveList = this.userPassive.GetPassives(PassiveConditionType.kCriticalAttackCount);
			for(int i = 0; i < passiveList.Count; ++i)
			{
				passiveList[i].AddConditionCount(1);
			}
		}
	}

	/// <summary>
	/// Runs a reincarnation in a fixed order. It raises and saves the count, records the daily
	/// mission, resets gold, hero equipment levels and both equipment slots, then pays and logs the
	/// golden key reward. Next it replaces reincarnation passives with the group named by
	/// data.passive_group, advances reincarnation-count passives, refreshes the game UI, shows the
	/// result popup and backs up user data. rewardGoldenKey is the base reward before adjustment.
	/// </summary>
	public void Reincarnation(ReincarnationData data, double rewardGoldenKey)
	{
		// lastReincarnationCount is the count after this reincarnation, computed before the
		// increment so it can be reused for saving, the cost record option and the passive
		// updates. A stored count of 3 gives 4 in every one of those places.
		int lastReincarnationCount = TMonoSingleton<UserManager>.Instance.reincarnationCount + 1;
		++TMonoSingleton<UserManager>.Instance.reincarnationCount;
		ClientSaveData.SaveReincarnationCount(lastReincarnationCount);
		
		TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kReincarnationCount, 1);
		
		// Gold is set to zero directly, before the golden key reward is added.
		TMonoSingleton<UserManager>.Instance.Gold = 0;
		TMonoSingleton<UserManager>.Instance.userHero.ClearEquipmentLevelSaveAllHeroInfos();
		
		// Each call clears the slot's stat before emptying it and notifies ForceUpdatePassive.
		this.ClearCurrentEquipment(EquipmentType.kWeapon);
		this.ClearCurrentEquipment(EquipmentType.kArmor);
		
		// Applies the reincarnation adjustments as they stand before ChangeReincarnationPassives
		// runs below: percent first, then the flat amount. A base of 100 with a 20 percent rate
		// and a flat 5 gives 100 + 20 + 5 = 125. This adjusted amount is what is added, logged,
		// recorded and shown.
		rewardGoldenKey = rewardGoldenKey + (rewardGoldenKey * (this.m_adjustReincarnationRewardGoldenKeyRate * 0.01)) + this.m_adjustReincarnationRewardGoldenKeyValue;
		TMonoSingleton<UserManager>.Instance.AddCost(CostType.kGoldenKey, rewardGoldenKey);
		
		DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(CostType.kGoldenKey), AnalyticsAction.Reincarnation, string.Empty, rewardGoldenKey);
		// The same adjusted amount is passed to ChangeCost as a golden key record, with a fixed
		// description and the new reincarnation count as its option.
		ConsumeCostData consumeCost = new ConsumeCostData ();
		consumeCost.type = CostType.kGoldenKey;
		consumeCost.cost = rewardGoldenKey;
		consumeCost.description = "환생";
		consumeCost.option = lastReincarnationCount.ToString ();
		TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCost);
		
		// The passive group is looked up by data.passive_group and handed over together with the
		// new count.
		this.userPassive.ChangeReincarnationPassives(TMonoSingleton<LogicDataManager>.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[data.passive_group], lastReincarnationCount);
		
		// kReincarnationCount passives advance by one per reincarnation. The
		// kReincarnationCount_Infinite passives below are given the full new count instead, e.g. 4
		// on the fourth reincarnation.
		List<Passive> reincarnationCountPassiveCondition = this.userPassive.GetPassives(PassiveConditionType.kReincarnationCount);
		for(int i = 0; i < reincarnationCountPassiveCondition.Count; ++i)
		{
			reincarnationCountPassiveCondition[i].AddConditionCount(1);
		}
		
		reincarnationCountPassiveCondition = this.userPassive.GetPassives(PassiveConditionType.kReincarnationCount_Infinite);
		for(int i = 0; i < reincarnationCountPassiveCondition.Count; ++i)
		{
			reincarnationCountPassiveCondition[i].AddConditionCount(lastReincarnationCount);
		}
		
		(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).TotalRefreshView();
		
		// The statement before this one casts the kGame UI to UIGame and calls it, so a missing UI
		// or one of another type throws there. The popup then shows the adjusted golden key
		// amount.
		TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_reincarnationresult"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_reincarnationresult"), CostType.kGoldenKey, rewardGoldenKey);
		
		// The backup runs last, after every local change above has been made.
		TMonoSingleton<UserManager>.Instance.BackupUserDataToServer();
	}

	/// <summary>
	/// Flat dungeon-clear reward bonus for a dungeon type. Soul stone and gold dungeons use their
	/// own field. The four grade-up dungeons add the shared All field to their own: All 10 and
	/// Hammer 5 give 15 for kHammer. Any other type, kNormal included, gets 0.
	/// </summary>
	public double GetAdjustRewardDungeonClearValue(DungeonType type)
	{
		double result = 0;
		
		switch(type)
		{
		case DungeonType.kSoulStone:	result = this.adjustRewardSoulStoneDungeonClearValue; break;
		case DungeonType.kGold:			result = this.adjustRewardGoldDungeonClearValue; break;

		case DungeonType.kHammer:		result = this.adjustRewardGradeUpAllDungeonClearValue + this.adjustRewardGradeUpHammerDungeonClearValue; break;
		case DungeonType.kSword:		result = this.adjustRewardGradeUpAllDungeonClearValue + this.adjustRewardGradeUpSwordDungeonClearValue; break;
		case DungeonType.kBow:			result = this.adjustRewardGradeUpAllDungeonClearValue + this.adjustRewardGradeUpBowDungeonClearValue; break;
		case DungeonType.kWand:			result = this.adjustRewardGradeUpAllDungeonClearValue + this.adjustRewardGradeUpWandDungeonClearValue; break;
		}

		return result;
	}
	
	/// <summary>
	/// Same lookup for percent bonuses, but the sum is returned as a fraction: All 10 plus Sword 5
	/// in a kSword dungeon gives 15 * 0.01 = 0.15.
	/// </summary>
	public double GetAdjustRewardDungeonClearRateValue(DungeonType type)
	{
		double result = 0;
		
		switch(type)
		{
		case DungeonType.kSoulStone:	result = this.adjustRewardSoulStoneDungeonClearRateValue; break;
		case DungeonType.kGold:			result = this.adjustRewardGoldDungeonClearRateValue; break;
		
		case DungeonType.kHammer:		result = this.adjustRewardGradeUpAllDungeonClearRateValue + this.adjustRewardGradeUpHammerDungeonClearRateValue; break;
		case DungeonType.kSword:		result = this.adjustRewardGradeUpAllDungeonClearRateValue + this.adjustRewardGradeUpSwordDungeonClearRateValue; break;
		case DungeonType.kBow:			result = this.adjustRewardGradeUpAllDungeonClearRateValue + this.adjustRewardGradeUpBowDungeonClearRateValue; break;
		case DungeonType.kWand:			result = this.adjustRewardGradeUpAllDungeonClearRateValue + this.adjustRewardGradeUpWandDungeonClearRateValue; break;
		}
		
		return result * 0.01;
	}

	/// <summary>
	/// Lowers a gold upgrade cost by the slot's percent and then its flat discount; any type other
	/// than kWeapon uses the armor pair. Cost 1000 with rate 10 and value 50 gives 1000 - 100 - 50
	/// = 850. The result is returned as computed, with no rounding or bounds.
	/// </summary>
	public double CalculateEquipmentCost(EquipmentType type, double cost)
	{
		if(type == EquipmentType.kWeapon)
		{
			return cost - (cost * this.adjustUpgradeWeaponRateValue * 0.01) - this.adjustUpgradeWeaponValue;
		}
		else
		{
			return cost - (cost * this.adjustUpgradeArmorRateValue * 0.01) - this.adjustUpgradeArmorValue;
		}
	}

	/// <summary>
	/// Same formula with the character passive pair: cost 200 with rate 25 and value 0 gives 150.
	/// </summary>
	public double CalculateCharacterSkillCost(double cost)
	{
		return cost - (cost * this.adjustUpgradeCharacterPassiveRateValue * 0.01) - this.adjustUpgradeCharacterPassiveValue;
	}

	/// <summary>
	/// Revive cooldown for a pet of the given symbol. The caller's adjustValue and adjustRateValue
	/// are added to this player's pair, then result = cooltime - cooltime * rate% - flat, cast to
	/// int, which truncates toward zero. Cooltime 61 with a total rate of 10 and no flat amount
	/// gives 61 - 6.1 = 54.9, returned as 54. A symbol without a case returns cooltime unchanged
	/// and ignores the caller's adjustments as well.
	/// </summary>
	public int CalculatePetReviveCooltime(SymbolType type, int cooltime, double adjustValue, double adjustRateValue)
	{
		int result = cooltime;
		switch(type)
		{
		case SymbolType.kHammer:	result = (int)(result - (result * (this.adjustHammerPetReviveCooltimeRateValue + adjustRateValue) * 0.01) - (this.adjustHammerPetReviveCooltimeValue + adjustValue)); break;
		case SymbolType.kSword:		result = (int)(result - (result * (this.adjustSwordPetReviveCooltimeRateValue + adjustRateValue) * 0.01) - (this.adjustSwordPetReviveCooltimeValue + adjustValue)); break;
		case SymbolType.kBow:		result = (int)(result - (result * (this.adjustBowPetReviveCooltimeRateValue + adjustRateValue) * 0.01) - (this.adjustBowPetReviveCooltimeValue + adjustValue)); break;
		case SymbolType.kWand:		result = (int)(result - (result * (this.adjustWandPetReviveCooltimeRateValue + adjustRateValue) * 0.01) - (this.adjustWandPetReviveCooltimeValue + adjustValue)); break;
		}
		
		return result;
	}

	/// <summary>
	/// Purchase cost after the symbol's percent and then flat discount: cost 500 with rate 20 and
	/// value 10 gives 500 - 100 - 10 = 390. Symbols without a case return cost as given.
	/// </summary>
	public double CalculatePurchasePetCost(SymbolType type, double cost)
	{
		double result = cost;
		switch(type)
		{
		case SymbolType.kHammer:	result = result - (result * this.adjustPurchaseHammerPetConsumptionRateValue * 0.01) - this.adjustPurchaseHammerPetConsumptionValue; break;
		case SymbolType.kSword:		result = result - (result * this.adjustPurchaseSwordPetConsumptionRateValue * 0.01) - this.adjustPurchaseSwordPetConsumptionValue; break;
		case SymbolType.kBow:		result = result - (result * this.adjustPurchaseBowPetConsumptionRateValue * 0.01) - this.adjustPurchaseBowPetConsumptionValue; break;
		case SymbolType.kWand:		result = result - (result * this.adjustPurchaseWandPetConsumptionRateValue * 0.01) - this.adjustPurchaseWandPetConsumptionValue; break;
		}
		
		return result;
	}

	/// <summary>
	/// Same shape for level-up costs, using the LevelUp pairs.
	/// </summary>
	public double CalculateLevelUpPetCost(SymbolType type, double cost)
	{
		double result = cost;
		switch(type)
		{
		case SymbolType.kHammer:	result = result - (result * this.adjustLevelUpHammerPetConsumptionRateValue * 0.01) - this.adjustLevelUpHammerPetConsumptionValue; break;
		case SymbolType.kSword:		result = result - (result * this.adjustLevelUpSwordPetConsumptionRateValue * 0.01) - this.adjustLevelUpSwordPetConsumptionValue; break;
		case SymbolType.kBow:		result = result - (result * this.adjustLevelUpBowPetConsumptionRateValue * 0.01) - this.adjustLevelUpBowPetConsumptionValue; break;
		case SymbolType.kWand:		result = result - (result * this.adjustLevelUpWandPetConsumptionRateValue * 0.01) - this.adjustLevelUpWandPetConsumptionValue; break;
		}

		return result;
	}

	/// <summary>
	/// Same shape for grade-up costs, using the GradeUp pairs.
	/// </summary>
	public double CalculateGradeUpPetCost(SymbolType type, double cost)
	{
		double result = cost;
		switch(type)
		{
		case SymbolType.kHammer:	result = result - (result * this.adjustGradeUpHammerPetConsumptionRateValue * 0.01) - this.adjustGradeUpHammerPetConsumptionValue; break;
		case SymbolType.kSword:		result = result - (result * this.adjustGradeUpSwordPetConsumptionRateValue * 0.01) - this.adjustGradeUpSwordPetConsumptionValue; break;
		case SymbolType.kBow:		result = result - (result * this.adjustGradeUpBowPetConsumptionRateValue * 0.01) - this.adjustGradeUpBowPetConsumptionValue; break;
		case SymbolType.kWand:		result = result - (result * this.adjustGradeUpWandPetConsumptionRateValue * 0.01) - this.adjustGradeUpWandPetConsumptionValue; break;
		}
		
		return result;		
	}

	/// <summary>
	/// True while the passive has been applied through ToTarget and not yet removed by EndPassive.
	/// </summary>
	public override bool IsApplied (Passive passive)
	{
		return this.m_appliedPassives.Contains(passive);	
	}

	/// <summary>
	/// Records the passive and adds its option to the adjustment pairs selected by targetType.
	/// All-type and combined targets apply the same option to each pair they cover, so one 10
	/// percent all-type passive raises all four per-symbol rates by 10. A target type without a
	/// case, or an option type other than kAddValue and kAddRateValue, is still recorded but
	/// changes no field. Always returns true.
	/// </summary>
	public override bool ToTarget(Passive passive)
	{
		this.m_appliedPassives.Add(passive);

		switch(passive.targetType)
		{
		case PassiveTargetType.kGoldenKeyGain_Reincarnation:													enablePassive(passive, ref this.m_adjustReincarnationRewardGoldenKeyValue, ref this.m_adjustReincarnationRewardGoldenKeyRate); break;
		
				
		// Pet level-up discounts. The all-type case repeats the same option across the four symbol
		// pairs that CalculateLevelUpPetCost reads.
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_AllType:										enablePassive(passive, ref this.adjustLevelUpHammerPetConsumptionValue, ref this.adjustLevelUpHammerPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustLevelUpSwordPetConsumptionValue, ref this.adjustLevelUpSwordPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustLevelUpBowPetConsumptionValue, ref this.adjustLevelUpBowPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustLevelUpWandPetConsumptionValue, ref this.adjustLevelUpWandPetConsumptionRateValue);
																												break;
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Hammer:											enablePassive(passive, ref this.adjustLevelUpHammerPetConsumptionValue, ref this.adjustLevelUpHammerPetConsumptionRateValue); break;
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Sword:											enablePassive(passive, ref this.adjustLevelUpSwordPetConsumptionValue, ref this.adjustLevelUpSwordPetConsumptionRateValue); break;
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Bow:											enablePassive(passive, ref this.adjustLevelUpBowPetConsumptionValue, ref this.adjustLevelUpBowPetConsumptionRateValue); break;
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Wand:											enablePassive(passive, ref this.adjustLevelUpWandPetConsumptionValue, ref this.adjustLevelUpWandPetConsumptionRateValue); break;
		
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_AllType:										enablePassive(passive, ref this.adjustPurchaseHammerPetConsumptionValue, ref this.adjustPurchaseHammerPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustPurchaseSwordPetConsumptionValue, ref this.adjustPurchaseSwordPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustPurchaseBowPetConsumptionValue, ref this.adjustPurchaseBowPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustPurchaseWandPetConsumptionValue, ref this.adjustPurchaseWandPetConsumptionRateValue);
																												break;
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Hammer:										enablePassive(passive, ref this.adjustPurchaseHammerPetConsumptionValue, ref this.adjustPurchaseHammerPetConsumptionRateValue); break;
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Sword:											enablePassive(passive, ref this.adjustPurchaseSwordPetConsumptionValue, ref this.adjustPurchaseSwordPetConsumptionRateValue); break;
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Bow:											enablePassive(passive, ref this.adjustPurchaseBowPetConsumptionValue, ref this.adjustPurchaseBowPetConsumptionRateValue); break;
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Wand:											enablePassive(passive, ref this.adjustPurchaseWandPetConsumptionValue, ref this.adjustPurchaseWandPetConsumptionRateValue); break;
		case PassiveTargetType.kSoulStoneConsumption_PurchaseTreasure:											enablePassive(passive, ref this.adjustPurchaseTreasureConsumptionValue, ref this.adjustPurchaseTreasureConsumptionRateValue); break;
		
		
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_AllType:									enablePassive(passive, ref this.adjustGradeUpHammerPetConsumptionValue, ref this.adjustGradeUpHammerPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustGradeUpSwordPetConsumptionValue, ref this.adjustGradeUpSwordPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustGradeUpBowPetConsumptionValue, ref this.adjustGradeUpBowPetConsumptionRateValue);
																												enablePassive(passive, ref this.adjustGradeUpWandPetConsumptionValue, ref this.adjustGradeUpWandPetConsumptionRateValue);
																												break;
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Hammer:									enablePassive(passive, ref this.adjustGradeUpHammerPetConsumptionValue, ref this.adjustGradeUpHammerPetConsumptionRateValue); break;
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Sword:									enablePassive(passive, ref this.adjustGradeUpSwordPetConsumptionValue, ref this.adjustGradeUpSwordPetConsumptionRateValue); break;
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Bow:										enablePassive(passive, ref this.adjustGradeUpBowPetConsumptionValue, ref this.adjustGradeUpBowPetConsumptionRateValue); break;
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Wand:										enablePassive(passive, ref this.adjustGradeUpWandPetConsumptionValue, ref this.adjustGradeUpWandPetConsumptionRateValue); break;
		
		// Each dungeon-clear and selling reward target maps to exactly one pair. The all-type
		// grade-up target has its own pair, which is summed with the specific one when read.
		case PassiveTargetType.kSoulStone_DungeonClear:															enablePassive(passive, ref this.adjustRewardSoulStoneDungeonClearValue, ref this.adjustRewardSoulStoneDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_AllType:											enablePassive(passive, ref this.adjustRewardGradeUpAllDungeonClearValue, ref this.adjustRewardGradeUpAllDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Hammer:											enablePassive(passive, ref this.adjustRewardGradeUpHammerDungeonClearValue, ref this.adjustRewardGradeUpHammerDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Sword:											enablePassive(passive, ref this.adjustRewardGradeUpSwordDungeonClearValue, ref this.adjustRewardGradeUpSwordDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Bow:												enablePassive(passive, ref this.adjustRewardGradeUpBowDungeonClearValue, ref this.adjustRewardGradeUpBowDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Wand:												enablePassive(passive, ref this.adjustRewardGradeUpWandDungeonClearValue, ref this.adjustRewardGradeUpWandDungeonClearRateValue); break;
		case PassiveTargetType.kGoldGain_GoldDungeonClear:														enablePassive(passive, ref this.adjustRewardGoldDungeonClearValue, ref this.adjustRewardGoldDungeonClearRateValue); break;
		case PassiveTargetType.kSoulStoneGain_SellPet:															enablePassive(passive, ref this.adjustRewardSoulStoneFromSoldPetValue, ref this.adjustRewardSoulStoneFromSoldPetRateValue); break;
		case PassiveTargetType.kSoulStoneGain_SellTreasure:														enablePassive(passive, ref this.adjustRewardSoulStoneFromSoldTreasureValue, ref this.adjustRewardSoulStoneFromSoldTreasureRateValue); break;
		

		// This combined target covers the weapon, armor and character passive pairs;
		// kGoldConsumption_AllEquipment below covers only weapon and armor.
		case PassiveTargetType.kGoldConsumption_AllEquipmentAndCharacterPassive:								enablePassive(passive, ref this.adjustUpgradeWeaponValue, ref this.adjustUpgradeWeaponRateValue);
																												enablePassive(passive, ref this.adjustUpgradeArmorValue, ref this.adjustUpgradeArmorRateValue);
																												enablePassive(passive, ref this.adjustUpgradeCharacterPassiveValue, ref this.adjustUpgradeCharacterPassiveRateValue);
	break;
		case PassiveTargetType.kGoldConsumption_AllEquipment:													enablePassive(passive, ref this.adjustUpgradeWeaponValue, ref this.adjustUpgradeWeaponRateValue);
																												enablePassive(passive, ref this.adjustUpgradeArmorValue, ref this.adjustUpgradeArmorRateValue);
																												break;
		case PassiveTargetType.kGoldConsumption_Weapon:															enablePassive(passive, ref this.adjustUpgradeWeaponValue, ref this.adjustUpgradeWeaponRateValue); break;
		case PassiveTargetType.kGoldConsumption_Armor:															enablePassive(passive, ref this.adjustUpgradeArmorValue, ref this.adjustUpgradeArmorRateValue); break;
		case PassiveTargetType.kGoldConsumption_CharacterPassive:												enablePassive(passive, ref this.adjustUpgradeCharacterPassiveValue, ref this.adjustUpgradeCharacterPassiveRateValue); break;
		
		
		// All-type revive reductions go into every per-symbol pair, so CalculatePetReviveCooltime
		// needs no separate all-type field.
		case PassiveTargetType.kDeathPetReviveTime_AllType:														enablePassive(passive, ref this.adjustHammerPetReviveCooltimeValue, ref this.adjustHammerPetReviveCooltimeRateValue);
																												enablePassive(passive, ref this.adjustSwordPetReviveCooltimeValue, ref this.adjustSwordPetReviveCooltimeRateValue);
																												enablePassive(passive, ref this.adjustBowPetReviveCooltimeValue, ref this.adjustBowPetReviveCooltimeRateValue);
																												enablePassive(passive, ref this.adjustWandPetReviveCooltimeValue, ref this.adjustWandPetReviveCooltimeRateValue);
																												break;
		case PassiveTargetType.kDeathPetReviveTime_Hammer:														enablePassive(passive, ref this.adjustHammerPetReviveCooltimeValue, ref this.adjustHammerPetReviveCooltimeRateValue); break;
		case PassiveTargetType.kDeathPetReviveTime_Sword:														enablePassive(passive, ref this.adjustSwordPetReviveCooltimeValue, ref this.adjustSwordPetReviveCooltimeRateValue); break;
		case PassiveTargetType.kDeathPetReviveTime_Bow:															enablePassive(passive, ref this.adjustBowPetReviveCooltimeValue, ref this.adjustBowPetReviveCooltimeRateValue); break;
		case PassiveTargetType.kDeathPetReviveTime_Wand:														enablePassive(passive, ref this.adjustWandPetReviveCooltimeValue, ref this.adjustWandPetReviveCooltimeRateValue); break;
		
		case PassiveTargetType.kFeverDuration:																	enablePassive(passive, ref this.adjustFeverDurationValue, ref this.adjustFeverDurationRateValue); break;
		
		
		case PassiveTargetType.kOfflineRewardSpeed:																enablePassive(passive, ref this.adjustOfflineRewardSpeedValue, ref this.adjustOfflineRewardSpeedRateValue); break;
		}
		
		return true;
	}
	
	/// <summary>
	/// Mirror of ToTarget: removes one recorded occurrence and subtracts the option from the same
	/// pairs. The subtraction cancels the earlier addition only if passive.option and optionType
	/// match what they were when applied. The fields change even when the passive was never
	/// recorded. Always returns true.
	/// </summary>
	public override bool EndPassive(Passive passive)
	{
		this.m_appliedPassives.Remove(passive);
		
		switch(passive.targetType)
		{
		case PassiveTargetType.kGoldenKeyGain_Reincarnation:													disablePassive(passive, ref this.m_adjustReincarnationRewardGoldenKeyValue, ref this.m_adjustReincarnationRewardGoldenKeyRate); break;
		
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_AllType:										disablePassive(passive, ref this.adjustLevelUpHammerPetConsumptionValue, ref this.adjustLevelUpHammerPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustLevelUpSwordPetConsumptionValue, ref this.adjustLevelUpSwordPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustLevelUpBowPetConsumptionValue, ref this.adjustLevelUpBowPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustLevelUpWandPetConsumptionValue, ref this.adjustLevelUpWandPetConsumptionRateValue);
																												break;
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Hammer:											disablePassive(passive, ref this.adjustLevelUpHammerPetConsumptionValue, ref this.adjustLevelUpHammerPetConsumptionRateValue); break;
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Sword:											disablePassive(passive, ref this.adjustLevelUpSwordPetConsumptionValue, ref this.adjustLevelUpSwordPetConsumptionRateValue); break;
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Bow:											disablePassive(passive, ref this.adjustLevelUpBowPetConsumptionValue, ref this.adjustLevelUpBowPetConsumptionRateValue); break;
		case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Wand:											disablePassive(passive, ref this.adjustLevelUpWandPetConsumptionValue, ref this.adjustLevelUpWandPetConsumptionRateValue); break;
		
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_AllType:										disablePassive(passive, ref this.adjustPurchaseHammerPetConsumptionValue, ref this.adjustPurchaseHammerPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustPurchaseSwordPetConsumptionValue, ref this.adjustPurchaseSwordPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustPurchaseBowPetConsumptionValue, ref this.adjustPurchaseBowPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustPurchaseWandPetConsumptionValue, ref this.adjustPurchaseWandPetConsumptionRateValue);
																												break;
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Hammer:										disablePassive(passive, ref this.adjustPurchaseHammerPetConsumptionValue, ref this.adjustPurchaseHammerPetConsumptionRateValue); break;
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Sword:											disablePassive(passive, ref this.adjustPurchaseSwordPetConsumptionValue, ref this.adjustPurchaseSwordPetConsumptionRateValue); break;
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Bow:											disablePassive(passive, ref this.adjustPurchaseBowPetConsumptionValue, ref this.adjustPurchaseBowPetConsumptionRateValue); break;
		case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Wand:											disablePassive(passive, ref this.adjustPurchaseWandPetConsumptionValue, ref this.adjustPurchaseWandPetConsumptionRateValue); break;
		case PassiveTargetType.kSoulStoneConsumption_PurchaseTreasure:											disablePassive(passive, ref this.adjustPurchaseTreasureConsumptionValue, ref this.adjustPurchaseTreasureConsumptionRateValue); break;
		
		
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_AllType:									disablePassive(passive, ref this.adjustGradeUpHammerPetConsumptionValue, ref this.adjustGradeUpHammerPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustGradeUpSwordPetConsumptionValue, ref this.adjustGradeUpSwordPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustGradeUpBowPetConsumptionValue, ref this.adjustGradeUpBowPetConsumptionRateValue);
																												disablePassive(passive, ref this.adjustGradeUpWandPetConsumptionValue, ref this.adjustGradeUpWandPetConsumptionRateValue);
																												break;
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Hammer:									disablePassive(passive, ref this.adjustGradeUpHammerPetConsumptionValue, ref this.adjustGradeUpHammerPetConsumptionRateValue); break;
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Sword:									disablePassive(passive, ref this.adjustGradeUpSwordPetConsumptionValue, ref this.adjustGradeUpSwordPetConsumptionRateValue); break;
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Bow:										disablePassive(passive, ref this.adjustGradeUpBowPetConsumptionValue, ref this.adjustGradeUpBowPetConsumptionRateValue); break;
		case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Wand:										disablePassive(passive, ref this.adjustGradeUpWandPetConsumptionValue, ref this.adjustGradeUpWandPetConsumptionRateValue); break;
		
		case PassiveTargetType.kSoulStone_DungeonClear:															disablePassive(passive, ref this.adjustRewardSoulStoneDungeonClearValue, ref this.adjustRewardSoulStoneDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_AllType:											disablePassive(passive, ref this.adjustRewardGradeUpAllDungeonClearValue, ref this.adjustRewardGradeUpAllDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Hammer:											disablePassive(passive, ref this.adjustRewardGradeUpHammerDungeonClearValue, ref this.adjustRewardGradeUpHammerDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Sword:											disablePassive(passive, ref this.adjustRewardGradeUpSwordDungeonClearValue, ref this.adjustRewardGradeUpSwordDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Bow:												disablePassive(passive, ref this.adjustRewardGradeUpBowDungeonClearValue, ref this.adjustRewardGradeUpBowDungeonClearRateValue); break;
		case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Wand:												disablePassive(passive, ref this.adjustRewardGradeUpWandDungeonClearValue, ref this.adjustRewardGradeUpWandDungeonClearRateValue); break;
		case PassiveTargetType.kGoldGain_GoldDungeonClear:														disablePassive(passive, ref this.adjustRewardGoldDungeonClearValue, ref this.adjustRewardGoldDungeonClearRateValue); break;
		case PassiveTargetType.kSoulStoneGain_SellPet:															disablePassive(passive, ref this.adjustRewardSoulStoneFromSoldPetValue, ref this.adjustRewardSoulStoneFromSoldPetRateValue); break;
		case PassiveTargetType.kSoulStoneGain_SellTreasure:														disablePassive(passive, ref this.adjustRewardSoulStoneFromSoldTreasureValue, ref this.adjustRewardSoulStoneFromSoldTreasureRateValue); break;
		
		
		case PassiveTargetType.kGoldConsumption_AllEquipmentAndCharacterPassive:								disablePassive(passive, ref this.adjustUpgradeWeaponValue, ref this.adjustUpgradeWeaponRateValue);
																												disablePassive(passive, ref this.adjustUpgradeArmorValue, ref this.adjustUpgradeArmorRateValue);
																												disablePassive(passive, ref this.adjustUpgradeCharacterPassiveValue, ref this.adjustUpgradeCharacterPassiveRateValue);
																												break;
		case PassiveTargetType.kGoldConsumption_AllEquipment:													disablePassive(passive, ref this.adjustUpgradeWeaponValue, ref this.adjustUpgradeWeaponRateValue);
																												disablePassive(passive, ref this.adjustUpgradeArmorValue, ref this.adjustUpgradeArmorRateValue);
																												break;
		case PassiveTargetType.kGoldConsumption_Weapon:															disablePassive(passive, ref this.adjustUpgradeWeaponValue, ref this.adjustUpgradeWeaponRateValue); break;
		case PassiveTargetType.kGoldConsumption_Armor:															disablePassive(passive, ref this.adjustUpgradeArmorValue, ref this.adjustUpgradeArmorRateValue); break;
		case PassiveTargetType.kGoldConsumption_CharacterPassive:												disablePassive(passive, ref this.adjustUpgradeCharacterPassiveValue, ref this.adjustUpgradeCharacterPassiveRateValue); break;
		
		
		case PassiveTargetType.kDeathPetReviveTime_AllType:														disablePassive(passive, ref this.adjustHammerPetReviveCooltimeValue, ref this.adjustHammerPetReviveCooltimeRateValue);
																												disablePassive(passive, ref this.adjustSwordPetReviveCooltimeValue, ref this.adjustSwordPetReviveCooltimeRateValue);
																												disablePassive(passive, ref this.adjustBowPetReviveCooltimeValue, ref this.adjustBowPetReviveCooltimeRateValue);
																												disablePassive(passive, ref this.adjustWandPetReviveCooltimeValue, ref this.adjustWandPetReviveCooltimeRateValue);
																												break;
		case PassiveTargetType.kDeathPetReviveTime_Hammer:														disablePassive(passive, ref this.adjustHammerPetReviveCooltimeValue, ref this.adjustHammerPetReviveCooltimeRateValue); break;
		case PassiveTargetType.kDeathPetReviveTime_Sword:														disablePassive(passive, ref this.adjustSwordPetReviveCooltimeValue, ref this.adjustSwordPetReviveCooltimeRateValue); break;
		case PassiveTargetType.kDeathPetReviveTime_Bow:															disablePassive(passive, ref this.adjustBowPetReviveCooltimeValue, ref this.adjustBowPetReviveCooltimeRateValue); break;
		case PassiveTargetType.kDeathPetReviveTime_Wand:														disablePassive(passive, ref this.adjustWandPetReviveCooltimeValue, ref this.adjustWandPetReviveCooltimeRateValue); break;
		
		case PassiveTargetType.kFeverDuration:																	disablePassive(passive, ref this.adjustFeverDurationValue, ref this.adjustFeverDurationRateValue); break;
		
		
		case PassiveTargetType.kOfflineRewardSpeed:																disablePassive(passive, ref this.adjustOfflineRewardSpeedValue, ref this.adjustOfflineRewardSpeedRateValue); break;
		}
		
		return true;	
	}

	/// <summary>
	/// A kAddValue option goes into the flat field and a kAddRateValue option into the percent
	/// field; other option types leave both unchanged.
	/// </summary>
	private void enablePassive(Passive passive, ref double value, ref double rateValue)
	{
		if(passive.optionType == PassiveOptionType.kAddValue)		value = value + passive.option;
		else if(passive.optionType == PassiveOptionType.kAddRateValue)	rateValue = rateValue + passive.option;	
	}
	
	/// <summary>
	/// Exact inverse of enablePassive for the same option and option type.
	/// </summary>
	private void disablePassive(Passive passive, ref double value, ref double rateValue)
	{
		if(passive.optionType == PassiveOptionType.kAddValue)			value = value - passive.option;
		else if(passive.optionType == PassiveOptionType.kAddRateValue)	rateValue = rateValue - passive.option;
	}
}
