/*
 * Represents the player's own hero in battle as a Creature, backed by a Hero record from the user
 * manager that supplies its stats, revive time and instance id. The base constructor calls
 * initializeProperty before this class's constructor body runs, so Hero is looked up lazily on
 * first use, and stats are built from both the hero and the static character table. ToTarget and
 * EndPassive apply and undo passives, filter symbol-specific ones through checkSymbol, and pass
 * stat changes to the base buff helpers. The hero's level-up event is subscribed in the
 * constructor and unsubscribed in Dispose; when it fires, attack and HP are rebuilt and a level-up
 * effect is shown.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PelbeLor.Library;

public class Character : Creature, IPassiveOwner
{
	/// <summary>
	/// Cache for the Hero property; it stays null until the first access.
	/// </summary>
	Hero m_hero;
	/// <summary>
	/// Set by ToTarget when an active-skill passive fires while this character is alive, just
	/// before the state switches to kSkill.
	/// </summary>
	public Passive currentActiveSkill;

	/// <summary>
	/// By the time this body runs, the base constructor has already called initializeProperty and
	/// GetReviveTime, and both reached the hero through the lazy Hero getter. Enabling the hero and
	/// subscribing to level-ups are undone in Dispose.
	/// </summary>
	public Character(CharacterRenderer renderer, CreatureInfo info) : base(renderer, info)
	{
		Hero.EnableCharacter();
		Hero.LevelUpEvent += levelUpEvent;
	}

	public override bool CanRevive()
	{
		return false;
	}

	public override DateTime GetReviveTime()
	{
		return Hero.reviveTime;
	}

	public override CreatureType GetCreatureType()
	{
		return CreatureType.kCharacter;
	}

	public override UInt64 GetCreatureInstanceId()
	{
		return Hero.instanceId;
	}

	public override CostType GetCostType()
	{
		return CostType.kCrystal;
	}

	/// <summary>
	/// Character cost is reported as zero crystals.
	/// </summary>
	public override BigInteger GetCost()
	{
		return 0;
	}

	public override void ResetReviveTime()
	{
	}

	/// <summary>
	/// Finds the hero by m_creatureInfo.id on first access and caches it. If the lookup returns
	/// null, nothing is cached, so the next access tries again.
	/// </summary>
	public Hero Hero
	{
		get
		{
			if (m_hero == null)
			{
				m_hero = TMonoSingleton<UserManager>.Instance.userHero.FindHero(m_creatureInfo.id);
			}

			return m_hero;
		}
	}

	public void StartPassive(Passive passive)
	{
	}

	public PassiveOwnerType GetOwnerType()
	{
		return PassiveOwnerType.kCharacter;
	}

	public ulong GetOwnerId()
	{
		return m_creatureInfo.instanceId;
	}

	/// <summary>
	/// A character can own active passives only while its CurrentHp is at least 1.
	/// </summary>
	public bool EnableOwner()
	{
		return !IsDie();
	}

	/// <summary>
	/// Reverses the constructor's enable and subscription before the base class releases the
	/// renderer, UI and effects.
	/// </summary>
	public override void Dispose()
	{
		Hero.DisableCharacter();
		Hero.LevelUpEvent -= levelUpEvent;
		base.Dispose();
	}

	/// <summary>
	/// Adds the hero's main passives first and then its sub passives to the player's passive
	/// collection.
	/// </summary>
	public void RegisterPassive()
	{
		for (int i = 0; i < Hero.passives.Count; i++)
		{
			TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(Hero.passives[i]);
		}

		for (int i = 0; i < Hero.subPassives.Count; i++)
		{
			TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(Hero.subPassives[i]);
		}
	}

    public override PlayerType GetPlayerType()
    {
        return PlayerType.kUser;
    }

    /// <summary>
    /// Attack and HP are formatted with no decimals and parsed into BigInteger, so 1234.6 becomes
    /// 1235. Critical rate is scaled by 100, so 0.05 is stored as 5. This is the same scale
    /// addPassiveStatBuffValue uses for flat critical-chance buffs.
    /// </summary>
    protected override void initializeProperty()
	{
		CharacterData data = TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.CharacterDataDict[m_creatureInfo.id];
		m_symbol = Hero.data.symbol;

		m_stat = new CreatureStat();
		m_stat.InitializeStats(new BigInteger(Hero.Attack.ToString("0")), new BigInteger(Hero.HP.ToString("0")),
			data.attack_delay, true);
		m_stat.SetInitializeStat(CreatureStatType.AttackRange, data.attack_range);
		m_stat.SetInitializeStat(CreatureStatType.MoveSpeed, data.move_speed);
		m_stat.SetInitializeStat(CreatureStatType.CriticalChance, data.critical_rate * 100);
		m_stat.SetInitializeStat(CreatureStatType.CriticalDamage, data.critical_damage);
		CommonLogic.SetDefaultSymbolStat(m_stat, Hero.data.symbol);
    }

    /// <summary>
    /// Rebuilds attack and HP from the new level, passing false where initializeProperty passed
    /// true. The attack delay is taken from Hero.data here, not from the character table.
    /// </summary>
    private void levelUpEvent(int level)
	{
		m_stat.InitializeStats(new BigInteger(Hero.Attack.ToString("0")), new BigInteger(Hero.HP.ToString("0")),
			Hero.data.attack_delay, false);
		EffectFunc effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.ef_LvUp);
		effect.transform.position = GetRenderer().GetPosition();
	}

	/// <summary>
	/// Compares a symbol number derived from a passive target type with the hero's symbol. Zero or
	/// below matches every symbol.
	/// </summary>
	private bool checkSymbol(int symbolType)
	{
		//전 속성 대상의 경우
		if (symbolType <= 0)
			return true;

		return symbolType == Hero.data.symbol;
	}

	//패시브 적용
	public override bool ToTarget(Passive passive)
	{
		// Recording the passive lets IsApplied report it and lets EndPassive remove it. Target
		// types that no case lists are recorded and still return true.
		bob.Add(passive);
		switch (passive.targetType)
		{
			case PassiveTargetType.kCurrentCharacterHealth:
				// 체력 재생
				// 대상의 경우 캐릭터 클래스 구분이 없어서...
				if (false == IsDie() && passive.optionType == PassiveOptionType.kHealthRateHeal)
				{
					// The option is a percent of max HP. With option 5 and MaxHp 1000, Recover is
					// asked for 50; at CurrentHp 980 it is clamped and returns 20, and that
					// returned value is the one drawn as green text.
					BigInteger healValue = Recover(BigInteger.DoubleMultiplication(Stat.MaxHp, passive.option * 0.01));
					(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame)
						.DrawDamageText(GetRenderer().GetObject(), "<color=#27FF44FF>" + healValue.ToAlphabetString() + "</color>",
							false);

					// The secondary effect is one-shot: it is tracked in m_appliedEffect2List only
					// until its animation ends, so Dispose can still turn it off while it plays.
					if (passive.data.effect2 != 0)
					{
						var effectType = (EffectType) passive.data.effect2;

						EffectFunc effectFunc = TMonoSingleton<EffectManager>.Instance.GetEffect(effectType);
						if (null != effectFunc)
						{
							effectFunc.transform.SetParent(GetRenderer().GetTransform());
							effectFunc.transform.localPosition = Vector3.zero;
							m_appliedEffect2List.Add(effectFunc);
							effectFunc.SetAnimationDoneEvent(() => { m_appliedEffect2List.Remove(effectFunc); });
							effectFunc.Play();
						}
					}
                }
				break;
			// These are the symbol-filtered versions of the heal above. Subtracting 416 from the
			// target type gives the symbol number passed to checkSymbol; after that the heal is
			// the same.
			case PassiveTargetType.kCurrentCharacterHealth_Hammer:
			case PassiveTargetType.kCurrentCharacterHealth_Sword:
			case PassiveTargetType.kCurrentCharacterHealth_Bow:
			case PassiveTargetType.kCurrentCharacterHealth_Wand:
				// 체력 재생
				if (checkSymbol((int)passive.targetType - 416) 
                    && false == IsDie() && passive.optionType == PassiveOptionType.kHealthRateHeal)
				{
					BigInteger healValue = Recover(BigInteger.DoubleMultiplication(Stat.MaxHp, passive.option * 0.01));
					(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame)
						.DrawDamageText(GetRenderer().GetObject(), "<color=#27FF44FF>" + healValue.ToAlphabetString() + "</color>",
							false);

					if (passive.data.effect2 != 0)
					{
						var effectType = (EffectType) passive.data.effect2;

						EffectFunc effectFunc = TMonoSingleton<EffectManager>.Instance.GetEffect(effectType);
						if (null != effectFunc)
						{
							effectFunc.transform.SetParent(GetRenderer().GetTransform());
							effectFunc.transform.localPosition = Vector3.zero;
							m_appliedEffect2List.Add(effectFunc);
							effectFunc.SetAnimationDoneEvent(() => { m_appliedEffect2List.Remove(effectFunc); });
							effectFunc.Play();
						}
					}
                }
				break;
			// These user-wide buffs apply whatever the hero's symbol.
			case PassiveTargetType.kUserCreatureAttackPower:
				// 유저 모든 대원 공격력 증가
				addPassiveStatBuff(passive, CreatureStatType.Attack);
				break;
			// The AllType label and the four symbol labels share one body. Each stat group
			// subtracts its own offset (401, 411, 421, 431, 441) to get the symbol number for
			// checkSymbol, and EndPassive uses the same offsets so a buff is removed only when it
			// was added.
			case PassiveTargetType.kCharacterAttack_AllType:
				// 캐릭터 공격력 증가
			case PassiveTargetType.kCharacterAttack_Hammer:
			case PassiveTargetType.kCharacterAttack_Sword:
			case PassiveTargetType.kCharacterAttack_Bow:
			case PassiveTargetType.kCharacterAttack_Wand:
				if (checkSymbol((int)passive.targetType - 401))
				{
					addPassiveStatBuff(passive, CreatureStatType.Attack);
				}

				break;
			case PassiveTargetType.kUserCreatureHealth:
				// 유저 모든 대원 체력 증가
				addPassiveStatBuff(passive, CreatureStatType.MaxHealth);

				break;
			case PassiveTargetType.kCharacterHealth_AllType:
				// 캐릭터 체력 증가
			case PassiveTargetType.kCharacterHealth_Hammer:
			case PassiveTargetType.kCharacterHealth_Sword:
			case PassiveTargetType.kCharacterHealth_Bow:
			case PassiveTargetType.kCharacterHealth_Wand:
				if (checkSymbol((int)passive.targetType - 411))
				{
					addPassiveStatBuff(passive, CreatureStatType.MaxHealth);
				}

				break;
			case PassiveTargetType.kUserCreatureAttackSpeed:
				// 유저 모든 대원 공격 속도 증가
				addPassiveStatBuff(passive, CreatureStatType.AttackSpeed);

				break;
			case PassiveTargetType.kCharacterAttackSpeed_AllType:
				// 캐릭터 공격 속도 증가
			case PassiveTargetType.kCharacterAttackSpeed_Hammer:
			case PassiveTargetType.kCharacterAttackSpeed_Sword:
			case PassiveTargetType.kCharacterAttackSpeed_Bow:
			case PassiveTargetType.kCharacterAttackSpeed_Wand:
				if (checkSymbol((int)passive.targetType - 421))
				{
					addPassiveStatBuff(passive, CreatureStatType.AttackSpeed);
				}

				break;
			case PassiveTargetType.kCharacterCriticalChance_AllType:
				// 캐릭터 치명타 확률 증가
			case PassiveTargetType.kCharacterCriticalChance_Hammer:
			case PassiveTargetType.kCharacterCriticalChance_Sword:
			case PassiveTargetType.kCharacterCriticalChance_Bow:
			case PassiveTargetType.kCharacterCriticalChance_Wand:
				if (checkSymbol((int)passive.targetType - 431))
				{
					addPassiveStatBuff(passive, CreatureStatType.CriticalChance);
				}

				break;
			case PassiveTargetType.kCharacterCriticalDamage_AllType:
				// 캐릭터 치명타 피해량 증가
			case PassiveTargetType.kCharacterCriticalDamage_Hammer:
			case PassiveTargetType.kCharacterCriticalDamage_Sword:
			case PassiveTargetType.kCharacterCriticalDamage_Bow:
			case PassiveTargetType.kCharacterCriticalDamage_Wand:
				if (checkSymbol((int)passive.targetType - 441))
				{
					addPassiveStatBuff(passive, CreatureStatType.CriticalDamage);
				}

				break;
			case PassiveTargetType.kUserCreatureMoveSpeed:
				// 이동속도 증가
				addPassiveStatBuff(passive, CreatureStatType.MoveSpeed);

				break;
			// A dead character cannot cast, so the passive's cooldown is reset instead of the
			// skill being started.
			case PassiveTargetType.kCastingCharacterActiveSkill:
				// 스킬 사용
				if (IsDie())
				{
					passive.ResetCooltime();
				}
				else
				{
					currentActiveSkill = passive;
					ChangeState(CreatureState.kSkill);
				}

				break;
		}

		return true;
	}

	//패시브 해제
	public override bool EndPassive(Passive passive)
	{
		// Mirrors ToTarget using removePassiveStatBuff. The heal and skill cases leave no stat
		// buff behind, so they only drop the passive from the applied list.
		bob.Remove(passive);

		switch (passive.targetType)
		{
			case PassiveTargetType.kCurrentCharacterHealth:
				break;
			case PassiveTargetType.kUserCreatureAttackPower:
				// 유저 모든 대원 공격력 증가
				removePassiveStatBuff(passive, CreatureStatType.Attack);
				break;
			case PassiveTargetType.kCharacterAttack_AllType:
				// 캐릭터 공격력 증가
			case PassiveTargetType.kCharacterAttack_Hammer:
			case PassiveTargetType.kCharacterAttack_Sword:
			case PassiveTargetType.kCharacterAttack_Bow:
			case PassiveTargetType.kCharacterAttack_Wand:
				if (checkSymbol((int)passive.targetType - 401))
				{
					removePassiveStatBuff(passive, CreatureStatType.Attack);
				}

				break;
			case PassiveTargetType.kUserCreatureHealth:
				// 유저 모든 대원 체력 증가
				removePassiveStatBuff(passive, CreatureStatType.MaxHealth);
				break;
			case PassiveTargetType.kCharacterHealth_AllType:
				// 캐릭터 체력 증가
			case PassiveTargetType.kCharacterHealth_Hammer:
			case PassiveTargetType.kCharacterHealth_Sword:
			case PassiveTargetType.kCharacterHealth_Bow:
			case PassiveTargetType.kCharacterHealth_Wand:
				if (checkSymbol((int)passive.targetType - 411))
				{
					removePassiveStatBuff(passive, CreatureStatType.MaxHealth);
				}

				break;
			case PassiveTargetType.kUserCreatureAttackSpeed:
				// 유저 모든 대원 공격 속도 증가
				removePassiveStatBuff(passive, CreatureStatType.AttackSpeed);

				break;
			case PassiveTargetType.kCharacterAttackSpeed_AllType:
				// 캐릭터 공격 속도 증가
			case PassiveTargetType.kCharacterAttackSpeed_Hammer:
			case PassiveTargetType.kCharacterAttackSpeed_Sword:
			case PassiveTargetType.kCharacterAttackSpeed_Bow:
			case PassiveTargetType.kCharacterAttackSpeed_Wand:
				if (checkSymbol((int)passive.targetType - 421))
				{
					removePassiveStatBuff(passive, CreatureStatType.AttackSpeed);
				}

				break;
			case PassiveTargetType.kCharacterCriticalChance_AllType:
				// 캐릭터 치명타 확률 증가
			case PassiveTargetType.kCharacterCriticalChance_Hammer:
			case PassiveTargetType.kCharacterCriticalChance_Sword:
			case PassiveTargetType.kCharacterCriticalChance_Bow:
			case PassiveTargetType.kCharacterCriticalChance_Wand:
				if (checkSymbol((int)passive.targetType - 431))
				{
					removePassiveStatBuff(passive, CreatureStatType.CriticalChance);
				}

				break;
			case PassiveTargetType.kCharacterCriticalDamage_AllType:
				// 캐릭터 치명타 피해량 증가
			case PassiveTargetType.kCharacterCriticalDamage_Hammer:
			case PassiveTargetType.kCharacterCriticalDamage_Sword:
			case PassiveTargetType.kCharacterCriticalDamage_Bow:
			case PassiveTargetType.kCharacterCriticalDamage_Wand:
				if (checkSymbol((int)passive.targetType - 441))
				{
					removePassiveStatBuff(passive, CreatureStatType.CriticalDamage);
				}

				break;
			case PassiveTargetType.kUserCreatureMoveSpeed:
				// 이동속도 증가
				removePassiveStatBuff(passive, CreatureStatType.MoveSpeed);

				break;
			case PassiveTargetType.kCastingCharacterActiveSkill:
				break;
		}

		return true;
	}
}
