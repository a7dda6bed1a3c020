/*
 * Models a single leveled passive effect. It builds its numbers from a PassiveData row, counts
 * trigger events through a ConditionChecker, and pushes its effect onto a list of IPassiveTarget
 * objects, either for a timed span or until it is ended. The constructor fixes the types and the
 * checker and then calls update(), which derives time and option from the level. The targets list
 * stays empty until SetTargets or SetPetWarModeTargets fills it. After that, AddConditionCount or
 * ReapplyPassive drive ApplyPassive, playEndActionTimer and EndPassive. InAction records whether
 * the effect currently sits on the targets, and update, ApplyPassive, EndPassive and the timer
 * callback all read or change it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PelbeLor.Library;
using UnityEngine;

public class Passive {
    /// <summary>
    /// Static and shared by every Passive. It is raised only for the pet and user-creature attack
    /// and health target types listed in checkAndSendPassiveStatusChangedAboutPetStatsEvent.
    /// </summary>
    public static event Action PassiveStatusChangedAboutPetStats;

    /// <summary>
    /// Chosen once from conditionType by generateConditionChecker. update() writes its required
    /// count from data.condition, data.condition_add and the level.
    /// </summary>
    public ConditionChecker conditionChecker;
    public int id;
    public int level;
    /// <summary>
    /// Row looked up by id in the constructor. Every derived value (time, option, cost, cooldown,
    /// max level) is read from it.
    /// </summary>
    public PassiveData data;
    public PassiveConditionType conditionType;
    public PassiveTargetType targetType;
    public PassiveOptionType optionType;
    public PassiveTimeType timeType;

    /// <summary>
    /// Effect duration for the kSecond and kAfterSecond time types, recomputed by update() as
    /// data.time + data.time_add * (level - 1).
    /// </summary>
    public double time;
    /// <summary>
    /// Effect strength handed to targets through ToTarget, recomputed by update() on every level
    /// change.
    /// </summary>
    public double option;

    /// <summary>
    /// Runs the countdown that ends a timed effect. RemainingBuffTime and playEndActionTimer read
    /// its RemainTime.
    /// </summary>
    protected UpdateTimer m_updateTimer;
    /// <summary>
    /// Earliest local time at which AddConditionCount accepts counts again. It starts at
    /// construction time, so the first trigger is not delayed.
    /// </summary>
    public DateTime cooltime;

    /// <summary>
    /// True while the effect is considered placed on the targets. update() re-applies the effect
    /// only when this is set, so a level change reaches the targets only while it is true.
    /// </summary>
    public bool InAction;

    public IPassiveOwner owner;

    /// <summary>
    /// Filled only by SetTargets or SetPetWarModeTargets, each of which clears it first. Until one
    /// of them runs, applying or ending the passive reaches no target.
    /// </summary>
    public List<IPassiveTarget> m_targets;

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException if id has no PassiveData row. The level
    /// is capped at data.max_level, for example a requested 12 with max_level 10 gives 10, but no
    /// lower bound is applied.
    /// </summary>
    public Passive(int id, int level, IPassiveOwner owner) {
        data = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[id];
        this.id = id;
        this.level = Math.Min(data.max_level, level);
        this.owner = owner;
        InAction = false;
        m_targets = new List<IPassiveTarget>();
        m_updateTimer = new UpdateTimer();
        // Setting cooltime to now lets the first qualifying AddConditionCount pass the cooldown
        // check at once.
        cooltime = DateTime.Now;
        conditionType = (PassiveConditionType)data.condition_type;
        targetType = (PassiveTargetType)data.target_type;
        optionType = (PassiveOptionType)data.option_type;
        timeType = (PassiveTimeType)data.time_type;
        // The checker must exist before update() runs, because update() calls
        // SetRequireConditionCount on it. Swapping these two lines would dereference a null
        // checker.
        generateConditionChecker(conditionType);
        update();
    }

    /// <summary>
    /// Builds a multi-line debug text wrapped in a rich-text color tag: red when the owner is
    /// disabled or the level is 0, otherwise white. It reads conditionChecker, so it needs a
    /// constructed instance.
    /// </summary>
    public string GetDescription() {
        StringBuilder str = new StringBuilder();
        bool enable = owner.EnableOwner() && level > 0;
        str.Append(!enable ? "<color=red>" : "<color=white>");
        str.AppendLine();
        str.AppendLine("************************************************");
        str.AppendLine(data.name);
        str.AppendLine(data.desc);
        str.AppendLine();
        str.AppendLine("id: " + id);
        str.AppendLine("level: " + level);
        str.AppendLine("conditionType: " + conditionType);
        str.AppendLine("targetType: " + targetType);
        str.AppendLine("timeType: " + timeType);
        str.AppendLine("conditionChecker.requireConditionCount: " + conditionChecker.requireConditionCount);
        str.AppendLine("time: " + time);
        str.AppendLine("option: " + option);
        str.AppendLine();
        str.AppendLine("owner Type: " + owner.GetOwnerType());
        str.AppendLine("owner Id: " + owner.GetOwnerId());
        str.AppendLine("owner is enabled: " + owner.EnableOwner());
        str.AppendLine("************************************************");
        str.AppendLine();
        str.Append("</color>");
        return str.ToString();
    }

    /// <summary>
    /// Joins id, owner type and owner id with no separator. These are the same three fields that
    /// IsEqual compares.
    /// </summary>
    public string GetInstanceKey() {
        return string.Format("{0}{1}{2}", id, owner.GetOwnerType(), owner.GetOwnerId());
    }

    /// <summary>
    /// Reports the timer's remaining time, or 0 if there is no timer. The constructor always
    /// creates one, so the fallback only applies if m_updateTimer is later set to null.
    /// </summary>
    public double RemainingBuffTime() {
        if (m_updateTimer != null) {
            return m_updateTimer.RemainTime;
        }
        return 0.0f;
    }

    /// <summary>
    /// Maps the condition type to a checker class. All pet-collection, reincarnation and
    /// treasure-collection counts get UpdateCondition, the three rate types get ChanceCondition,
    /// the active-skill type gets ActionCondition, and every other value falls back to
    /// BasicCondition.
    /// </summary>
    private void generateConditionChecker(PassiveConditionType type) {
        switch (type) {
            case PassiveConditionType.kPetCollectionCount_Infinite_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Wand:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade1_Wand:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade2_Wand:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade3_Wand:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade4_Wand:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade5_Wand:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_All:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Hammer:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Sword:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Bow:
            case PassiveConditionType.kPetCollectionCount_Infinite_Grade6_Wand:
                // ReapplyPassive treats UpdateCondition specially: it applies again only if
                // Check() still passes.
                conditionChecker = new UpdateCondition();
                break;
            case PassiveConditionType.kAttackRate:
            case PassiveConditionType.kGetDamageRate:
            case PassiveConditionType.kNormalDungeonStageClearRate:
                conditionChecker = new ChanceCondition();
                break;
            case PassiveConditionType.kReincarnationCount_Infinite:
            case PassiveConditionType.kTreasureCollectionCount_Infinite_All:
                conditionChecker = new UpdateCondition();
                break;
            case PassiveConditionType.kCharacterActiveSkill:
                conditionChecker = new ActionCondition();
                break;
            default:
                // Unlisted condition types, including any added to the enum later, land here
                // without error.
                conditionChecker = new BasicCondition();
                break;
        }
        // Clears any progress, so a fresh checker starts counting from zero.
        conditionChecker.ResetCurrentCondition();
    }

    /// <summary>
    /// Cost of the next level. For cost type 2 it grows linearly: cost 100, add 10, level 3 gives
    /// 100 + 10 * 3 = 130. Any other type grows geometrically, with levelup_cost_add read as a
    /// percentage: cost 100, add 110, level 3 gives 100 * 1.1^3 = 133.1.
    /// </summary>
    public double GetLevelUpCost() {
        if (data.levelup_cost_type == 2) {
            return data.levelup_cost + data.levelup_cost_add * level;
        }
        return data.levelup_cost * Math.Pow(data.levelup_cost_add * 0.01, level);
    }

    /// <summary>
    /// Also true when level is above max_level, which LevelUp can produce because it does not
    /// clamp.
    /// </summary>
    public bool IsMaxLevel() {
        return level >= data.max_level;
    }

    /// <summary>
    /// Adds addLevel with no cap at max_level and then recomputes the values. If the effect is
    /// active, update() also moves it to the new option.
    /// </summary>
    public void LevelUp(int addLevel = 1) {
        level += addLevel;
        update();
    }

    /// <summary>
    /// EndPassive runs first so that targets drop the effect at its old strength. Then the level
    /// drops to 0 and update() recomputes. Because InAction is now false, the level-0 values are
    /// not pushed to the targets.
    /// </summary>
    public void ClearLevel() {
        EndPassive();
        level = 0;
        update();
    }

    /// <summary>
    /// Recomputes the required condition count, time and option from the current level. If the
    /// effect is active it first removes the effect from each target, then recomputes, then
    /// re-applies it, so targets never keep a value from the old level.
    /// </summary>
    protected void update() {
        if (InAction) {
            for (int i = 0; i < m_targets.Count; i++) {
                if (m_targets[i].IsApplied(this)) {
                    m_targets[i].EndPassive(this);
                }
            }
        }

        // Level 1 yields the base values. At level 0 this factor is -1, so additive values drop
        // below the base, for example option 5 with option_add 2 gives 3.
        double currentLevel = level - 1;
        conditionChecker.SetRequireConditionCount(data.condition, data.condition_add, level);
        time = data.time + data.time_add * currentLevel;
        // The multiplicative form treats option_add as a percentage per level: option 5,
        // option_add 120, level 3 gives 5 * 1.2^2 = 7.2.
        if (data.option_type == (int)PassiveOptionType.kAddRateMultyValue) {
            double rate = data.option_add * 0.01;
            option = data.option * Math.Pow(rate, level - 1);
        } else {
            // The additive form: option 5, option_add 2, level 3 gives 5 + 2 * 2 = 9.
            option = data.option + data.option_add * (level - 1);
        }

        // InAction is not changed here, so an active effect stays active under the new numbers.
        // The running timer is neither restarted nor stopped.
        if (InAction) {
            for (int i = 0; i < m_targets.Count; i++) {
                m_targets[i].ToTarget(this);
            }
        }

        // Notifies pet-stat listeners even when nothing was active, because the recomputed option
        // can change displayed values.
        checkAndSendPassiveStatusChangedAboutPetStatsEvent();
    }

    /// <summary>
    /// Counts are dropped entirely, not queued, while the level is 0, the owner is disabled, or the
    /// cooldown has not run out.
    /// </summary>
    public virtual void AddConditionCount(double count) {
        if (level == 0 || !owner.EnableOwner()) {
            return;
        }

        if (DateTime.Now < cooltime) {
            return;
        }

        // Progress builds across calls until Check() passes. When a trigger succeeds, the progress
        // is reset to zero.
        conditionChecker.AddConditionCount(count);

        if (conditionChecker.Check()) {
            // The order matters. ApplyPassive sets InAction to true, playEndActionTimer then
            // starts the countdown or may clear InAction again for non-lasting types, and only
            // after that does the cooldown begin.
            ApplyPassive();
            conditionChecker.ResetCurrentCondition();
            playEndActionTimer();
            setNextCooltime();
        }
    }

    /// <summary>
    /// Applies again without adding counts, resetting progress or starting a cooldown. For
    /// UpdateCondition it requires the stored count to still satisfy Check(). All other checkers
    /// apply unconditionally, subject to ApplyPassive's own level and owner checks.
    /// </summary>
    public void ReapplyPassive() {
        if (conditionChecker is UpdateCondition) {
            if (conditionChecker.Check()) {
                ApplyPassive();
                playEndActionTimer();
            }
        } else {
            ApplyPassive();
            playEndActionTimer();
        }
    }

    /// <summary>
    /// Decides how long an applied effect lasts. Timed types end via the timer callback. Types that
    /// are infinite but not kGoldGain_Time keep InAction set. Everything else has InAction cleared
    /// right away, so later update() calls neither end nor re-apply the effect on targets.
    /// </summary>
    protected void playEndActionTimer() {
        if (timeType == PassiveTimeType.kSecond || timeType == PassiveTimeType.kAfterSecond) {
            // If the timer still has time left, that remainder is reused instead of the full
            // duration. Otherwise time, as computed by update(), is used.
            double remainTime = m_updateTimer.RemainTime > 0.0d ? m_updateTimer.RemainTime : time;
            // The callback ends the effect only on targets that still report it applied, then
            // clears InAction and notifies listeners. The third argument is true for game-speed
            // targets or owners of type kReward.
            m_updateTimer.Start(remainTime, () => {
                for (int i = 0; i < m_targets.Count; i++) {
                    if (m_targets[i].IsApplied(this)) {
                        m_targets[i].EndPassive(this);
                    }
                }
                InAction = false;
                checkAndSendPassiveStatusChangedAboutPetStatsEvent();
            },
            targetType == PassiveTargetType.kGameSpeed_Add || targetType == PassiveTargetType.kGameSpeed_Fix || owner.GetOwnerType() == PassiveOwnerType.kReward);
        } else {
            if (timeType == PassiveTimeType.kInfinity && targetType != PassiveTargetType.kGoldGain_Time) {
                // An infinite active-skill cast is not kept as an ongoing effect, so InAction is
                // cleared even though the time type is infinite.
                if (targetType == PassiveTargetType.kCastingCharacterActiveSkill) {
                    InAction = false;
                } else {
                    InAction = true;
                }
            } else {
                InAction = false;
            }
        }
    }

    /// <summary>
    /// Places the effect on every target. Nothing happens at level 0 or with a disabled owner. If
    /// the effect is already active, it is first fully undone, with the timer stopped and targets
    /// ended, so a re-trigger replaces the effect instead of stacking it.
    /// </summary>
    public virtual void ApplyPassive() {
        if (level == 0 || !owner.EnableOwner()) {
            return;
        }

        // The owner is told before any target changes. This happens on every successful apply,
        // including re-applies.
        owner.StartPassive(this);

        if (InAction) {
            if (time > 0.0d && m_updateTimer.RemainTime > 0.0d) {
                m_updateTimer.Stop();
            }

            for (int i = 0; i < m_targets.Count; i++) {
                if (m_targets[i].IsApplied(this)) {
                    m_targets[i].EndPassive(this);
                }
            }

            InAction = false;
        }

        // ToTarget is called on every target, with no IsApplied check. The earlier removal step is
        // what keeps this from doubling an active effect.
        for (int i = 0; i < m_targets.Count; i++) {
            m_targets[i].ToTarget(this);
        }

        // InAction is set to true here, after the targets are updated. playEndActionTimer may
        // clear it again for time types that do not last.
        InAction = true;
        checkAndSendPassiveStatusChangedAboutPetStatsEvent();
    }

    /// <summary>
    /// Stops a running timer and clears InAction. It then removes the effect from every target that
    /// reports it applied, even if InAction was already false, so it also cleans up effects left
    /// behind by short-lived types.
    /// </summary>
    public void EndPassive() {
        if (InAction) {
            if (time > 0.0d && m_updateTimer.RemainTime > 0.0d) {
                m_updateTimer.Stop();
            }

            InAction = false;
        }

        // IsApplied guards each target, so calling EndPassive twice is harmless at the target
        // level.
        for (int i = 0; i < m_targets.Count; i++) {
            if (m_targets[i].IsApplied(this)) {
                m_targets[i].EndPassive(this);
            }
        }

        checkAndSendPassiveStatusChangedAboutPetStatsEvent();
    }

    /// <summary>
    /// Rebuilds the target list from the live user state. Creature index 0 of the user's creature
    /// group is treated as the Character, and indices from 1 onward are pets. Call this again after
    /// the creature group or equipment changes, because the list is a snapshot.
    /// </summary>
    public void SetTargets() {
        m_targets.Clear();
        switch (targetType) {
            // Gold over time goes to the normal dungeon, whichever dungeon is current.
            case PassiveTargetType.kGoldGain_Time:
                {
                    m_targets.Add(TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon());
                    break;
                }
            // All currency gain and cost modifiers, revive times, fever duration and offline
            // reward speed target the user player object itself.
            case PassiveTargetType.kGoldenKeyGain_Reincarnation:
            case PassiveTargetType.kSoulStone_DungeonClear:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_AllType:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Hammer:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Sword:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Bow:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Wand:
            case PassiveTargetType.kGoldGain_GoldDungeonClear:
            case PassiveTargetType.kSoulStoneGain_SellPet:
            case PassiveTargetType.kSoulStoneGain_SellTreasure:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_AllType:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Hammer:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Sword:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Bow:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Wand:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_AllType:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Hammer:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Sword:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Bow:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Wand:
            case PassiveTargetType.kSoulStoneConsumption_PurchaseTreasure:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_AllType:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Hammer:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Sword:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Bow:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Wand:
            case PassiveTargetType.kGoldConsumption_AllEquipmentAndCharacterPassive:
            case PassiveTargetType.kGoldConsumption_AllEquipment:
            case PassiveTargetType.kGoldConsumption_Weapon:
            case PassiveTargetType.kGoldConsumption_Armor:
            case PassiveTargetType.kGoldConsumption_CharacterPassive:
            case PassiveTargetType.kDeathPetReviveTime_AllType:
            case PassiveTargetType.kDeathPetReviveTime_Hammer:
            case PassiveTargetType.kDeathPetReviveTime_Sword:
            case PassiveTargetType.kDeathPetReviveTime_Bow:
            case PassiveTargetType.kDeathPetReviveTime_Wand:
            case PassiveTargetType.kFeverDuration:
            case PassiveTargetType.kOfflineRewardSpeed:
                m_targets.Add(TMonoSingleton<UserManager>.Instance.userPlayer);
                break;
            // Character-stat types for one weapon family add the character only if its Hero symbol
            // matches. The _Hammer, _Sword, _Bow and _Wand cases check symbol 1, 2, 3 and 4
            // respectively. When the creature group is empty, no target is added.
            case PassiveTargetType.kCharacterAttack_Hammer:
            case PassiveTargetType.kCharacterHealth_Hammer:
            case PassiveTargetType.kCurrentCharacterHealth_Hammer:
            case PassiveTargetType.kCharacterAttackSpeed_Hammer:
            case PassiveTargetType.kCharacterCriticalChance_Hammer:
            case PassiveTargetType.kCharacterCriticalDamage_Hammer:
                if (TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures().Count > 0) {
                    Character character = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures()[0] as Character;
                    if (character.Hero.data.symbol == 1) {
                        m_targets.Add(character);
                    }
                }
                break;
            case PassiveTargetType.kCharacterAttack_Sword:
            case PassiveTargetType.kCharacterHealth_Sword:
            case PassiveTargetType.kCurrentCharacterHealth_Sword:
            case PassiveTargetType.kCharacterAttackSpeed_Sword:
            case PassiveTargetType.kCharacterCriticalChance_Sword:
            case PassiveTargetType.kCharacterCriticalDamage_Sword:
                if (TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures().Count > 0) {
                    var character = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures()[0] as Character;
                    if (character.Hero.data.symbol == 2) {
                        m_targets.Add(character);
                    }
                }
                break;
            case PassiveTargetType.kCharacterAttack_Bow:
            case PassiveTargetType.kCharacterHealth_Bow:
            case PassiveTargetType.kCurrentCharacterHealth_Bow:
            case PassiveTargetType.kCharacterAttackSpeed_Bow:
            case PassiveTargetType.kCharacterCriticalChance_Bow:
            case PassiveTargetType.kCharacterCriticalDamage_Bow:
                if (TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures().Count > 0) {
                    var character = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures()[0] as Character;
                    if (character.Hero.data.symbol == 3) {
                        m_targets.Add(character);
                    }
                }
                break;
            case PassiveTargetType.kCharacterAttack_Wand:
            case PassiveTargetType.kCharacterHealth_Wand:
            case PassiveTargetType.kCurrentCharacterHealth_Wand:
            case PassiveTargetType.kCharacterAttackSpeed_Wand:
            case PassiveTargetType.kCharacterCriticalChance_Wand:
            case PassiveTargetType.kCharacterCriticalDamage_Wand:
                if (TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures().Count > 0) {
                    var character = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures()[0] as Character;
                    if (character.Hero.data.symbol == 4) {
                        m_targets.Add(character);
                    }
                }
                break;
            // Pets of all types: every creature after index 0, with the character skipped.
            case PassiveTargetType.kPetAttack_AllType:
            case PassiveTargetType.kPetHealth_AllType:
            case PassiveTargetType.kCurrentPetHealth_AllType:
            case PassiveTargetType.kPetAttackSpeed_AllType: {
                    List<Creature> pets = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
                    for (int i = 1; i < pets.Count; i++) {
                        m_targets.Add(pets[i]);
                    }
                    break;
                }
            // Pets of one family: from index 1, each creature is cast to PetCreature and kept only
            // if its Pet symbol matches, with the same 1 to 4 mapping as the character cases.
            case PassiveTargetType.kPetAttack_Hammer:
            case PassiveTargetType.kPetHealth_Hammer:
            case PassiveTargetType.kCurrentPetHealth_Hammer:
            case PassiveTargetType.kPetAttackSpeed_Hammer: {
                    List<Creature> pets = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
                    for (int i = 1; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet.Pet.data.symbol == 1) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            case PassiveTargetType.kPetAttack_Sword:
            case PassiveTargetType.kPetHealth_Sword:
            case PassiveTargetType.kCurrentPetHealth_Sword:
            case PassiveTargetType.kPetAttackSpeed_Sword: {
                    List<Creature> pets = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
                    for (int i = 1; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet.Pet.data.symbol == 2) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            case PassiveTargetType.kPetAttack_Bow:
            case PassiveTargetType.kPetHealth_Bow:
            case PassiveTargetType.kCurrentPetHealth_Bow:
            case PassiveTargetType.kPetAttackSpeed_Bow: {
                    List<Creature> pets = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
                    for (int i = 1; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet.Pet.data.symbol == 3) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            case PassiveTargetType.kPetAttack_Wand:
            case PassiveTargetType.kPetHealth_Wand:
            case PassiveTargetType.kCurrentPetHealth_Wand:
            case PassiveTargetType.kPetAttackSpeed_Wand: {
                    List<Creature> pets = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
                    for (int i = 1; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet.Pet.data.symbol == 4) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            // Character types for all families, including active-skill casting, target creature 0
            // with no symbol check.
            case PassiveTargetType.kCharacterAttack_AllType:
            case PassiveTargetType.kCharacterHealth_AllType:
            case PassiveTargetType.kCurrentCharacterHealth:
            case PassiveTargetType.kCharacterAttackSpeed_AllType:
            case PassiveTargetType.kCharacterCriticalChance_AllType:
            case PassiveTargetType.kCharacterCriticalDamage_AllType:
            case PassiveTargetType.kCastingCharacterActiveSkill: {
                    if (TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures().Count > 0) {
                        m_targets.Add(TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures()[0]);
                    }
                    break;
                }
            // User-creature types include index 0, so the character and all pets are targets.
            case PassiveTargetType.kUserCreatureAttackPower:
            case PassiveTargetType.kUserCreatureHealth:
            case PassiveTargetType.kUserCreatureAttackSpeed:
            case PassiveTargetType.kUserCreatureMoveSpeed: {
                    List<Creature> creatures = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < creatures.Count; i++) {
                        m_targets.Add(creatures[i]);
                    }
                    break;
                }
            // Current-pet types target only pets whose Pet owner id and type equal this passive's
            // owner. This ties the effect to the pet that carries it. Creatures that are not
            // PetCreature are skipped by the null check.
            case PassiveTargetType.kCurrentPetAttack:
            case PassiveTargetType.kCurrentPetMaxHealth:
            case PassiveTargetType.kCurrentPetHealth:
            case PassiveTargetType.kCurrentPetAttackSpeed:
            case PassiveTargetType.kDeathCurrentPetReviveTime: {
                    List<Creature> pets = TMonoSingleton<UserManager>.Instance.userPlayer.GetCreatureGroup().GetCreatures();
                    for (int i = 1; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet != null && pet.Pet.GetOwnerId() == owner.GetOwnerId() 
                            && pet.Pet.GetOwnerType() == owner.GetOwnerType()) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            // Game speed is applied to the client time manager, not to any creature.
            case PassiveTargetType.kGameSpeed_Fix:
            case PassiveTargetType.kGameSpeed_Add: {
                    m_targets.Add(TMonoSingleton<ClientTimeManager>.Instance);
                    break;
                }
            // The currently equipped weapon or armor is the target. An empty slot, stored as null,
            // leaves the list empty.
            case PassiveTargetType.kCurrentWeaponStat: {
                    Equipment weapon = TMonoSingleton<UserManager>.Instance.userPlayer.userEquipment.equipments[EquipmentType.kWeapon];
                    if (weapon != null) {
                        m_targets.Add(weapon);
                    }
                    break;
                }
            case PassiveTargetType.kCurrentArmorStat: {
                    Equipment armor = TMonoSingleton<UserManager>.Instance.userPlayer.userEquipment.equipments[EquipmentType.kArmor];
                    if (armor != null) {
                        m_targets.Add(armor);
                    }
                    break;
                }
            // Kill gold and enemy-stat modifiers target whichever dungeon is current when this
            // method runs.
            case PassiveTargetType.kGoldGain_KillEnemy:
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                m_targets.Add(TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon());
                break;
            // Unlisted target types get no targets, so applying them only changes InAction and may
            // raise the event.
            default:
                break;
        }
    }

    /// <summary>
    /// Fires only for attack and health modifiers on pets or user creatures. Attack speed, move
    /// speed and current-health types do not raise it. The null check skips the call when no
    /// listener is subscribed.
    /// </summary>
    private void checkAndSendPassiveStatusChangedAboutPetStatsEvent() {
        if (targetType == PassiveTargetType.kUserCreatureAttackPower
            || targetType == PassiveTargetType.kPetAttack_AllType
            || targetType == PassiveTargetType.kPetAttack_Hammer
            || targetType == PassiveTargetType.kPetAttack_Sword
            || targetType == PassiveTargetType.kPetAttack_Bow
            || targetType == PassiveTargetType.kPetAttack_Wand
            || targetType == PassiveTargetType.kCurrentPetAttack
            || targetType == PassiveTargetType.kUserCreatureHealth
            || targetType == PassiveTargetType.kPetHealth_AllType
            || targetType == PassiveTargetType.kPetHealth_Hammer
            || targetType == PassiveTargetType.kPetHealth_Sword
            || targetType == PassiveTargetType.kPetHealth_Bow
            || targetType == PassiveTargetType.kPetHealth_Wand
            || targetType == PassiveTargetType.kCurrentPetMaxHealth) {
            if (PassiveStatusChangedAboutPetStats != null) {
                PassiveStatusChangedAboutPetStats();
            }
        }
    }

    /// <summary>
    /// Blocks AddConditionCount for data.cooltime seconds from now, for example 30 gives a 30 s
    /// wait. With 0, the next call passes, because the check uses strict less-than.
    /// </summary>
    private void setNextCooltime() {
        cooltime = DateTime.Now.AddSeconds(data.cooltime);
    }

    /// <summary>
    /// Lets the next AddConditionCount pass the cooldown check at once. It leaves the condition
    /// progress unchanged.
    /// </summary>
    public void ResetCooltime() {
        cooltime = DateTime.Now;
    }

    /// <summary>
    /// Two passives are treated as equal when they share id, owner type and owner id. Level and
    /// state are ignored. Both arguments must be non-null.
    /// </summary>
    public static bool IsEqual(Passive passive1, Passive passive2) {
        return passive1.id == passive2.id
            && passive1.owner.GetOwnerType() == passive2.owner.GetOwnerType()
            && passive1.owner.GetOwnerId() == passive2.owner.GetOwnerId();
    }

    /// <summary>
    /// Pet-war variant of SetTargets. It reads creatures from the given player and, unlike
    /// SetTargets, starts at index 0, so every creature in that group is treated as a pet.
    /// Currency, character, equipment, dungeon and revive types get no targets here.
    /// </summary>
    public void SetPetWarModeTargets(Player player) {
        m_targets.Clear();
        switch (targetType) {
            // These types are left without targets in this mode, so applying them changes no
            // target.
            case PassiveTargetType.kGoldGain_Time:
            case PassiveTargetType.kGoldenKeyGain_Reincarnation:
            case PassiveTargetType.kSoulStone_DungeonClear:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_AllType:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Hammer:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Sword:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Bow:
            case PassiveTargetType.kGradeUpStoneGain_DungeonClear_Wand:
            case PassiveTargetType.kGoldGain_GoldDungeonClear:
            case PassiveTargetType.kSoulStoneGain_SellPet:
            case PassiveTargetType.kSoulStoneGain_SellTreasure:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_AllType:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Hammer:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Sword:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Bow:
            case PassiveTargetType.kGoldenKeyConsumption_PetLevelUp_Wand:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_AllType:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Hammer:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Sword:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Bow:
            case PassiveTargetType.kSoulStoneConsumption_PurchasePet_Wand:
            case PassiveTargetType.kSoulStoneConsumption_PurchaseTreasure:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_AllType:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Hammer:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Sword:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Bow:
            case PassiveTargetType.kGradeUpCurrencyConsumption_GradeUpPet_Wand:
            case PassiveTargetType.kGoldConsumption_AllEquipmentAndCharacterPassive:
            case PassiveTargetType.kGoldConsumption_AllEquipment:
            case PassiveTargetType.kGoldConsumption_Weapon:
            case PassiveTargetType.kGoldConsumption_Armor:
            case PassiveTargetType.kGoldConsumption_CharacterPassive:
            case PassiveTargetType.kCharacterAttack_AllType:
            case PassiveTargetType.kCharacterHealth_AllType:
            case PassiveTargetType.kCurrentCharacterHealth:
            case PassiveTargetType.kCharacterAttackSpeed_AllType:
            case PassiveTargetType.kCharacterCriticalChance_AllType:
            case PassiveTargetType.kCharacterCriticalDamage_AllType:
            case PassiveTargetType.kCharacterAttack_Hammer:
            case PassiveTargetType.kCharacterHealth_Hammer:
            case PassiveTargetType.kCurrentCharacterHealth_Hammer:
            case PassiveTargetType.kCharacterAttackSpeed_Hammer:
            case PassiveTargetType.kCharacterCriticalChance_Hammer:
            case PassiveTargetType.kCharacterCriticalDamage_Hammer:
            case PassiveTargetType.kCharacterAttack_Sword:
            case PassiveTargetType.kCharacterHealth_Sword:
            case PassiveTargetType.kCurrentCharacterHealth_Sword:
            case PassiveTargetType.kCharacterAttackSpeed_Sword:
            case PassiveTargetType.kCharacterCriticalChance_Sword:
            case PassiveTargetType.kCharacterCriticalDamage_Sword:
            case PassiveTargetType.kCharacterAttack_Bow:
            case PassiveTargetType.kCharacterHealth_Bow:
            case PassiveTargetType.kCurrentCharacterHealth_Bow:
            case PassiveTargetType.kCharacterAttackSpeed_Bow:
            case PassiveTargetType.kCharacterCriticalChance_Bow:
            case PassiveTargetType.kCharacterCriticalDamage_Bow:
            case PassiveTargetType.kCharacterAttack_Wand:
            case PassiveTargetType.kCharacterHealth_Wand:
            case PassiveTargetType.kCurrentCharacterHealth_Wand:
            case PassiveTargetType.kCharacterAttackSpeed_Wand:
            case PassiveTargetType.kCharacterCriticalChance_Wand:
            case PassiveTargetType.kCharacterCriticalDamage_Wand:
                break;
            // The loops here start at 0 because this group is treated as having no character slot.
            case PassiveTargetType.kPetAttack_AllType:
            case PassiveTargetType.kPetHealth_AllType:
            case PassiveTargetType.kCurrentPetHealth_AllType:
            case PassiveTargetType.kPetAttackSpeed_AllType: {
                    List<Creature> pets = player.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < pets.Count; i++) {
                        m_targets.Add(pets[i]);
                    }
                    break;
                }
            case PassiveTargetType.kPetAttack_Hammer:
            case PassiveTargetType.kPetHealth_Hammer:
            case PassiveTargetType.kCurrentPetHealth_Hammer:
            case PassiveTargetType.kPetAttackSpeed_Hammer: {
                    List<Creature> pets = player.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < pets.Count; i++) {
                        // Each creature is cast to PetCreature and dereferenced with no null
                        // check, so this group is expected to hold only pets.
                        var pet = pets[i] as PetCreature;
                        if (pet.Pet.data.symbol == 1) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            case PassiveTargetType.kPetAttack_Sword:
            case PassiveTargetType.kPetHealth_Sword:
            case PassiveTargetType.kCurrentPetHealth_Sword:
            case PassiveTargetType.kPetAttackSpeed_Sword: {
                    List<Creature> pets = player.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet.Pet.data.symbol == 2) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            case PassiveTargetType.kPetAttack_Bow:
            case PassiveTargetType.kPetHealth_Bow:
            case PassiveTargetType.kCurrentPetHealth_Bow:
            case PassiveTargetType.kPetAttackSpeed_Bow: {
                    List<Creature> pets = player.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet.Pet.data.symbol == 3) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            case PassiveTargetType.kPetAttack_Wand:
            case PassiveTargetType.kPetHealth_Wand:
            case PassiveTargetType.kCurrentPetHealth_Wand:
            case PassiveTargetType.kPetAttackSpeed_Wand: {
                    List<Creature> pets = player.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet.Pet.data.symbol == 4) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            case PassiveTargetType.kDeathPetReviveTime_AllType:
            case PassiveTargetType.kDeathPetReviveTime_Hammer:
            case PassiveTargetType.kDeathPetReviveTime_Sword:
            case PassiveTargetType.kDeathPetReviveTime_Bow:
            case PassiveTargetType.kDeathPetReviveTime_Wand:
            case PassiveTargetType.kFeverDuration:
            case PassiveTargetType.kOfflineRewardSpeed:
                break;
            // Keeps only pets owned by this passive's owner, matching the SetTargets rule but
            // scanning from index 0.
            case PassiveTargetType.kCurrentPetAttack:
            case PassiveTargetType.kCurrentPetMaxHealth:
            case PassiveTargetType.kCurrentPetHealth:
            case PassiveTargetType.kCurrentPetAttackSpeed:
            case PassiveTargetType.kDeathCurrentPetReviveTime: {
                    List<Creature> pets = player.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < pets.Count; i++) {
                        var pet = pets[i] as PetCreature;
                        if (pet != null && pet.Pet.GetOwnerId() == owner.GetOwnerId() 
                            && pet.Pet.GetOwnerType() == owner.GetOwnerType()) {
                            m_targets.Add(pets[i]);
                        }
                    }
                    break;
                }
            // Game speed still goes to the global client time manager, not to the given player.
            case PassiveTargetType.kGameSpeed_Fix:
            case PassiveTargetType.kGameSpeed_Add: {
                    m_targets.Add(TMonoSingleton<ClientTimeManager>.Instance);
                    break;
                }
            // Equipment, kill gold, skill casting and, below, enemy-stat types get no targets in
            // this mode.
            case PassiveTargetType.kCurrentWeaponStat:
            case PassiveTargetType.kCurrentArmorStat:
            case PassiveTargetType.kGoldGain_KillEnemy:
            case PassiveTargetType.kCastingCharacterActiveSkill:
                break;
            // Every creature of the given player becomes a target, the same as the user-creature
            // case in SetTargets.
            case PassiveTargetType.kUserCreatureAttackPower:
            case PassiveTargetType.kUserCreatureHealth:
            case PassiveTargetType.kUserCreatureAttackSpeed:
            case PassiveTargetType.kUserCreatureMoveSpeed:{
                    List<Creature> creatures = player.GetCreatureGroup().GetCreatures();
                    for (int i = 0; i < creatures.Count; i++) {
                        m_targets.Add(creatures[i]);
                    }
                    break;
                }
            case PassiveTargetType.kCurrentDungeonEnemyAttack_All:
            case PassiveTargetType.kCurrentDungeonEnemyHealth_All:
                break;
            default:
            break;
        }
    }
}
