/*
 * Binds a player's pet to a battle creature. The Pet entity is found lazily by instance id and
 * supplies stats, revive time, revive cost and passives. The constructor hooks the pet's growth
 * events, which rebuild stats, and its passive-start event; Dispose removes these handlers and
 * ends the pet's passives before the base teardown. Attack and HP switch between total and
 * original values by dungeon type, so SetDungeonType should come before ResetStats or a growth
 * event. EnableCharacterDebuff applies and later undoes an attack and health penalty, and its
 * effect is hidden on death and shown again on revive.
 */
using System;
using PelbeLor.Library;
using UnityEngine;

/// <summary>
/// 펫 전투 오브젝트 Creature 클래스.
/// 펫 레벨, 등급에 따라 스탯의 변화 발생
/// </summary>
public class PetCreature : Creature
{
    /// <summary>
    /// 펫 엔티티.
    /// </summary>
    private Pet m_pet;

    /// <summary>
    /// 캐릭터 디버프 이펙트.
    /// </summary>
    private Animator m_characterDebuffEffect;

    /// <summary>
    /// 현재 던전 타입.
    /// 해당 펫의 스탯을 계산하고 적용시킬 때, 던전 타입에 따라 장비 스탯이 제외되는 경우가 발생할 수도 있음.
    /// 그러므로 던전 타입에 따라 스탯에 영향을 미침을 확인하기 위해 사용됨.
    /// </summary>
    private DungeonType m_currentDungeonType;

    /// <summary>
    /// 캐릭터 디버프가 적용 유무.
    /// </summary>
    private bool m_isCharacterDebuffApplied;

    /// <summary>
    /// 캐릭터 HP 감소 수치.
    /// </summary>
    private BigInteger m_characterCurrentHealthDebuffValue;

    /// <summary>
    /// 펫 전투 오브젝트 Creature 클래스.
    /// </summary>
    public PetCreature(PetRenderer renderer, CreatureInfo info) : base(renderer, info)
    {
        // All three growth events share levelUpEvent, which rebuilds the stats. Each subscription
        // here has a matching removal in Dispose.
        Pet.LevelUpEvent += levelUpEvent;
        Pet.StatLevelUpEvent += levelUpEvent;
        Pet.GradeUpEvent += levelUpEvent;
        Pet.StartPassiveEvent += startPassiveEvent;

        // The debuff effect is created under the renderer's root object and stays inactive until
        // EnableCharacterDebuff or ResetReviveTime shows it.
        m_characterDebuffEffect = InstantiationHelper.Instantiate<Animator>(Resources.Load<GameObject>("ef_pet_debuff"),
            renderer.GetRootObject().transform, false);
        m_characterDebuffEffect.gameObject.SetActive(false);
        m_isCharacterDebuffApplied = false;
        Pet.EnablePet();
    }

    /// <summary>
    /// 즉시 부활 가능한가? (부활 시간이 지났는지 확인)
    /// </summary>
    /// <returns>부활 가능/불가</returns>
    public override bool CanRevive()
    {
        // The pet can revive once its revive time is at or before the current client UTC time.
        return Pet.reviveTime <= TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
    }

    /// <summary>
    /// 부활 시간을 반환.
    /// </summary>
    public override DateTime GetReviveTime()
    {
        return Pet.reviveTime;
    }

    /// <summary>
    /// Creature 종류.
    /// </summary>
    public override CreatureType GetCreatureType()
    {
        return CreatureType.kPet;
    }

    /// <summary>
    /// Creature 인스턴스 아이디 반환.
    /// </summary>
    public override ulong GetCreatureInstanceId()
    {
        return Pet.instanceId;
    }

    /// <summary>
    /// 부활 화폐 Type을 반환.
    /// </summary>
    public override CostType GetCostType()
    {
        // The currency comes from the grade data for the pet's current grade and is cast to
        // CostType.
        return (CostType)Pet.data.gradeData[Pet.grade].revive_cost_type;
    }

    /// <summary>
    /// 부활 화폐 Value를 반환.
    /// </summary>
    public override BigInteger GetCost()
    {
        return Pet.GetReviveCost();
    }

    /// <summary>
    /// 부활 시간 초기화.
    /// 즉시 부활 비용에 대한 빌링 처리 후 부활시켜주기 위해 호출되는 함수.
    /// </summary>
    public override void ResetReviveTime()
    {
        Pet.ResetReviveTime();

        // SendDiedEvent hides the debuff effect on death without clearing the flag, so here the
        // effect is shown and restarted from its first frame.
        if (m_isCharacterDebuffApplied)
        {
            m_characterDebuffEffect.gameObject.SetActive(true);
            m_characterDebuffEffect.Play("ef_pet_debuff", 0, 0);
        }
    }

    /// <summary>
    /// 펫 엔티티.
    /// </summary>
    public Pet Pet
    {
        get
        {
            // getPet runs on first access and its result is cached. While it returns null, the
            // lookup is repeated on every access.
            if (m_pet == null)
                m_pet = getPet();

            return m_pet;
        }
    }

    /// <summary>
    /// 펫 엔티티 가져오기.
    /// </summary>
    protected virtual Pet getPet()
    {
        // Finds the pet in the user's pet list whose instance id matches the creature info; Find
        // yields null when no pet matches.
        return
            TMonoSingleton<UserManager>.Instance.userPet.pets.Find(
                p => { return m_creatureInfo.instanceId == p.instanceId; });
    }

    public void SetDungeonType(DungeonType type)
    {
        // Stored for the equipment-stat check in levelUpEvent and ResetStats. Until this is
        // called, the field holds the enum's default value.
        m_currentDungeonType = type;
    }

    /// <summary>
    /// 파괴자.
    /// </summary>
    public override void Dispose()
    {
        // Removes the four handlers added in the constructor from the cached Pet entity.
        Pet.LevelUpEvent -= levelUpEvent;
        Pet.StatLevelUpEvent -= levelUpEvent;
        Pet.GradeUpEvent -= levelUpEvent;
        Pet.StartPassiveEvent -= startPassiveEvent;

        Pet.DisablePet();

        // Every passive of the pet is ended before the base teardown runs.
        for (int index = 0; index < Pet.passives.Count; index++)
            Pet.passives[index].EndPassive();

        base.Dispose();
    }

    /// <summary>
    /// 사망 이벤트 전달.
    /// </summary>
    public override void SendDiedEvent()
    {
        // Pet.Die is called only in a normal dungeon. Other dungeon types get only the event, the
        // UI redraw and the effect change.
        if (TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kNormal)
            Pet.Die();

        if (Died != null)
            Died(this);

        (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).DrawCurrentPartyMemeberDiedCreature();

        // Only the effect is hidden. m_isCharacterDebuffApplied stays true, so the stat penalty
        // remains and ResetReviveTime can show the effect again.
        if (m_isCharacterDebuffApplied)
            m_characterDebuffEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// 부활 대기시간 가져오기.
    /// </summary>
    protected override int getReviveCooltime()
    {
        // Base revive wait for the pet's current grade.
        return Pet.data.gradeData[Pet.grade].revive_cooltime;
    }

    private void levelUpEvent(int level)
    {
        // Dungeons that allow equipment stats use the pet's total attack and HP, and other
        // dungeons use its original values. The attack delay always comes from the grade data.
        if (TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage
                .CheckEnableCharacterEquipmentStatDungeon(m_currentDungeonType))
        {
            // Values are formatted with no decimals before becoming BigInteger, so a fractional
            // 1234.6 becomes "1235". Unlike initializeProperty and ResetStats, this call passes
            // false as the last argument.
            m_stat.InitializeStats(new BigInteger(Pet.TotalAttack.ToString("0")),
                                   new BigInteger(Pet.TotalHP.ToString("0")),
                                   Pet.data.gradeData[Pet.grade].attack_delay,
                                   false);
        }
        else
        {
            m_stat.InitializeStats(new BigInteger(Pet.OriginalAttack.ToString("0")),
                                   new BigInteger(Pet.OriginalHP.ToString("0")),
                                   Pet.data.gradeData[Pet.grade].attack_delay,
                                   false);
        }

        // A level-up effect is fetched and placed at the renderer's position.
        var effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.ef_LvUp);

        effect.transform.position = GetRenderer().GetPosition();
    }

    private void startPassiveEvent(Passive passive)
    {
        // Only passives whose condition type is not the enum default get the activation effect.
        if (passive.conditionType != default(PassiveConditionType))
        {
            var effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.ActivBuff_effect);

            effect.transform.position = GetRenderer().GetPosition();
        }
    }

    /// <summary>
    /// 플레이어 종류
    /// </summary>
    public override PlayerType GetPlayerType()
    {
        return PlayerType.kUser;
    }

    /// <summary>
    /// 프로퍼티 초기화.
    /// </summary>
    protected override void initializeProperty()
    {
        m_stat = new CreatureStat();

        m_symbol = Pet.data.symbol;
        // Initial stats always use total attack and HP, whatever the dungeon type. Attack range,
        // move speed and symbol stats are set after them.
        m_stat.InitializeStats(new BigInteger(Pet.TotalAttack.ToString("0")),
                               new BigInteger(Pet.TotalHP.ToString("0")),
                               Pet.data.gradeData[Pet.grade].attack_delay,
                               true);
        m_stat.SetInitializeStat(CreatureStatType.AttackRange, Pet.data.gradeData[Pet.grade].attack_range);
        m_stat.SetInitializeStat(CreatureStatType.MoveSpeed, Pet.data.gradeData[Pet.grade].move_speed);

        CommonLogic.SetDefaultSymbolStat(m_stat, Pet.data.symbol);
    }

    /// <summary>
    /// 펫 스탯 재초기화. (레벨 업 등 지속적인 스탯 변경이 발생했을 때 재설정)
    /// </summary>
    public void ResetStats(bool isDie = false)
    {
        // Rebuilds stats from the pet's current data. Like levelUpEvent, it picks total or
        // original attack and HP by dungeon type, but it passes true as the last argument.
        m_symbol = Pet.data.symbol;

        if (TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage
                .CheckEnableCharacterEquipmentStatDungeon(m_currentDungeonType))
        {
            m_stat.InitializeStats(new BigInteger(Pet.TotalAttack.ToString("0")),
                                   new BigInteger(Pet.TotalHP.ToString("0")),
                                   Pet.data.gradeData[Pet.grade].attack_delay,
                                   true);
        }
        else
        {
            m_stat.InitializeStats(new BigInteger(Pet.OriginalAttack.ToString("0")),
                                   new BigInteger(Pet.OriginalHP.ToString("0")),
                                   Pet.data.gradeData[Pet.grade].attack_delay,
                                   true);
        }

        // With isDie set, current HP is forced to 0 after the rebuild, whatever InitializeStats
        // left in it.
        if (isDie)
            m_stat.CurrentHp = 0;
    }

    /// <summary>
    /// 패시브 대상.
    /// </summary>
    public override bool ToTarget(Passive passive)
    {
        // The passive goes into bob for every target type, including those the switch ignores.
        bob.Add(passive);

        // The pet-wide, current-pet and per-weapon target types for one stat share a case and add
        // the same buff.
        switch (passive.targetType)
        {
            case PassiveTargetType.kPetAttack_AllType:
            case PassiveTargetType.kCurrentPetAttack:
            case PassiveTargetType.kPetAttack_Hammer:
            case PassiveTargetType.kPetAttack_Sword:
            case PassiveTargetType.kPetAttack_Bow:
            case PassiveTargetType.kPetAttack_Wand:
                {
                    addPassiveStatBuff(passive, CreatureStatType.Attack, false);
                }
                break;
            case PassiveTargetType.kPetHealth_AllType:
            case PassiveTargetType.kCurrentPetMaxHealth:
            case PassiveTargetType.kPetHealth_Hammer:
            case PassiveTargetType.kPetHealth_Sword:
            case PassiveTargetType.kPetHealth_Bow:
            case PassiveTargetType.kPetHealth_Wand:
                {
                    addPassiveStatBuff(passive, CreatureStatType.MaxHealth, false);
                }
                break;
            case PassiveTargetType.kCurrentPetHealth_AllType:
            case PassiveTargetType.kCurrentPetHealth:
            case PassiveTargetType.kCurrentPetHealth_Hammer:
            case PassiveTargetType.kCurrentPetHealth_Sword:
            case PassiveTargetType.kCurrentPetHealth_Bow:
            case PassiveTargetType.kCurrentPetHealth_Wand:
                {
                    // 죽지 않았다면 체력 회복.
                    if (IsDie() == false && passive.optionType == PassiveOptionType.kHealthRateHeal)
                    {
                        // The amount Recover returns is drawn as green damage text in alphabet
                        // notation over the pet.
                        var value = Recover(BigInteger.DoubleMultiplication(Stat.MaxHp, passive.option * 0.01));
                        (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).DrawDamageText(
                            GetRenderer().GetObject(), string.Format("<color=#27FF44FF>{0}</color>",
                                                                     value.ToAlphabetString()));

                        // A non-zero effect2 is cast to an EffectType and played; 0 skips the
                        // extra effect.
                        if (passive.data.effect2 != 0)
                        {
                            var type = (EffectType)passive.data.effect2;
                            var effect = TMonoSingleton<EffectManager>.Instance.GetEffect(type);

                            if (null != effect)
                            {
                                // The effect is attached to the pet's transform at its origin. It
                                // stays in m_appliedEffect2List until its animation finishes, when
                                // the done callback removes it.
                                effect.transform.SetParent(GetRenderer().GetTransform());
                                effect.transform.localPosition = Vector3.zero;
                                m_appliedEffect2List.Add(effect);
                                effect.SetAnimationDoneEvent(() => m_appliedEffect2List.Remove(effect));
                                effect.Play();
                            }
                        }
                    }
                }
                break;
            case PassiveTargetType.kPetAttackSpeed_AllType:
            case PassiveTargetType.kCurrentPetAttackSpeed:
            case PassiveTargetType.kPetAttackSpeed_Hammer:
            case PassiveTargetType.kPetAttackSpeed_Sword:
            case PassiveTargetType.kPetAttackSpeed_Bow:
            case PassiveTargetType.kPetAttackSpeed_Wand:
                {
                    addPassiveStatBuff(passive, CreatureStatType.AttackSpeed, false);
                }
                break;

            case PassiveTargetType.kUserCreatureAttackPower:
                {
                    addPassiveStatBuff(passive, CreatureStatType.Attack, false);
                    break;
                }
            case PassiveTargetType.kUserCreatureHealth:
                {
                    addPassiveStatBuff(passive, CreatureStatType.MaxHealth, false);
                    break;
                }
            case PassiveTargetType.kUserCreatureAttackSpeed:
                {
                    addPassiveStatBuff(passive, CreatureStatType.AttackSpeed, false);
                    break;
                }
            case PassiveTargetType.kDeathCurrentPetReviveTime:
                {
                    // Flat and rate adjustments to the revive cooltime are kept separately on the
                    // pet. EndPassive subtracts the same option, so adding and removing must pair,
                    // and other option types are ignored.
                    if (passive.optionType == PassiveOptionType.kAddValue)
                        Pet.adjustReviveCooltimeValue += passive.option;
                    else if (passive.optionType == PassiveOptionType.kAddRateValue)
                        Pet.adjustReviveCooltimeRateValue += passive.option;
                    break;
                }
            case PassiveTargetType.kUserCreatureMoveSpeed:
                {
                    addPassiveStatBuff(passive, CreatureStatType.MoveSpeed, false);
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// 패시브 대상에서 제거.
    /// </summary>
    public override bool EndPassive(Passive passive)
    {
        // Mirrors ToTarget: the passive leaves bob and the matching stat buff is removed.
        bob.Remove(passive);

        switch (passive.targetType)
        {
            case PassiveTargetType.kPetAttack_AllType:
            case PassiveTargetType.kCurrentPetAttack:
            case PassiveTargetType.kPetAttack_Hammer:
            case PassiveTargetType.kPetAttack_Sword:
            case PassiveTargetType.kPetAttack_Bow:
            case PassiveTargetType.kPetAttack_Wand:
                {
                    removePassiveStatBuff(passive, CreatureStatType.Attack, false);
                }
                break;
            case PassiveTargetType.kPetHealth_AllType:
            case PassiveTargetType.kCurrentPetMaxHealth:
            case PassiveTargetType.kPetHealth_Hammer:
            case PassiveTargetType.kPetHealth_Sword:
            case PassiveTargetType.kPetHealth_Bow:
            case PassiveTargetType.kPetHealth_Wand:
                {
                    removePassiveStatBuff(passive, CreatureStatType.MaxHealth, false);
                }
                break;
            case PassiveTargetType.kPetAttackSpeed_AllType:
            case PassiveTargetType.kCurrentPetAttackSpeed:
            case PassiveTargetType.kPetAttackSpeed_Hammer:
            case PassiveTargetType.kPetAttackSpeed_Sword:
            case PassiveTargetType.kPetAttackSpeed_Bow:
            case PassiveTargetType.kPetAttackSpeed_Wand:
                {
                    removePassiveStatBuff(passive, CreatureStatType.AttackSpeed, false);
                }
                break;

            case PassiveTargetType.kUserCreatureAttackPower:
                {
                    removePassiveStatBuff(passive, CreatureStatType.Attack, false);
                    break;
                }
            case PassiveTargetType.kUserCreatureHealth:
                {
                    removePassiveStatBuff(passive, CreatureStatType.MaxHealth, false);
                    break;
                }
            case PassiveTargetType.kUserCreatureAttackSpeed:
                {
                    removePassiveStatBuff(passive, CreatureStatType.AttackSpeed, false);
                    break;
                }
            // Reverses the revive cooltime adjustment ToTarget made, using the same option value.
            case PassiveTargetType.kDeathCurrentPetReviveTime:
                {
                    if (passive.optionType == PassiveOptionType.kAddValue)
                        Pet.adjustReviveCooltimeValue -= passive.option;
                    else if (passive.optionType == PassiveOptionType.kAddRateValue)
                        Pet.adjustReviveCooltimeRateValue -= passive.option;
                    break;
                }
            case PassiveTargetType.kUserCreatureMoveSpeed:
                {
                    removePassiveStatBuff(passive, CreatureStatType.MoveSpeed, false);
                    break;
                }
        }

        return true;
    }


    /// <summary>
    /// Applies or lifts a penalty linked to the character. The applied flag makes a repeated call
    /// with the same value do nothing.
    /// </summary>
    public void EnableCharacterDebuff(bool enable)
    {
        // Table values are percentages turned into negative rates, so a table value of 30 gives
        // -0.3.
        var attackDebuffRateValue = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pet_characterdie_debuff_atk * -0.01f;
        var healthDebuffRateValue = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pet_characterdie_debuff_hp * -0.01f;

        if (enable)
        {
            if (m_isCharacterDebuffApplied == false)
            {
                TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.fx_active_weaponBreak));

                m_stat.AddBuff(CreatureStatType.Attack, attackDebuffRateValue);

                // The current-HP cut is computed from HP at the moment the penalty is applied, and
                // it is stored so removal gives back exactly that amount. With a negative rate the
                // stored value is negative, so adding it lowers HP.
                m_characterCurrentHealthDebuffValue = BigInteger.DoubleMultiplication(m_stat.CurrentHp, healthDebuffRateValue);
                m_stat.CurrentHp += m_characterCurrentHealthDebuffValue;

                m_stat.AddBuff(CreatureStatType.MaxHealth, healthDebuffRateValue);

                m_characterDebuffEffect.gameObject.SetActive(true);
                m_characterDebuffEffect.Play("ef_pet_debuff", 0, 0);
                m_isCharacterDebuffApplied = true;
            }
        }
        else
        {
            if (m_isCharacterDebuffApplied)
            {
                m_stat.RemoveBuff(CreatureStatType.Attack, attackDebuffRateValue);

                // Subtracting the stored negative amount gives back the HP taken, but only while
                // the pet still has HP; a pet at 0 stays at 0.
                if (m_stat.CurrentHp > 0)
                    m_stat.CurrentHp -= m_characterCurrentHealthDebuffValue;

                // RemoveBuff gets the same rates as AddBuff, read again from the table, so those
                // table values must not change between applying and removing the penalty.
                m_stat.RemoveBuff(CreatureStatType.MaxHealth, healthDebuffRateValue);

                m_characterDebuffEffect.gameObject.SetActive(false);
                m_isCharacterDebuffApplied = false;
            }
        }
    }
}
