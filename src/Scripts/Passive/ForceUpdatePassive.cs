/*
 * Rebuilds and re-targets the player's passives after a game-state change. Each public method
 * clears one shared static list and fills it with the passives that UserManager's userPassive
 * returns for the target types tied to that change. It then hands the list to
 * updateCurrentPassivesTarget, which re-runs SetTargets on every collected passive and calls
 * ReapplyPassive only on those whose InAction is true. The list is rebuilt from scratch on each
 * call, so it holds only the passives of the most recent change. Nothing here runs by itself;
 * callers must invoke the method that matches what changed.
 */
using System.Collections.Generic;
using PelbeLor.Library;

/// <summary>
/// All members are static, so no instance is created and every caller shares the one list below.
/// </summary>
public class ForceUpdatePassive
{

    /// <summary>
    /// Reused by every public method instead of a new list per call; its contents only matter
    /// between the Clear at the start of a public method and the end of the
    /// updateCurrentPassivesTarget call that follows.
    /// </summary>
    private static List<Passive> passives = new List<Passive>();

    /// <summary>
    /// Works on whatever the last public method put in passives. For example, with three passives
    /// of which two are InAction, SetTargets runs three times and ReapplyPassive twice. The loop
    /// reads passives.Count on every pass, so the calls inside must not add to or clear this list.
    /// </summary>
    private static void updateCurrentPassivesTarget()
    {
        for (int i = 0; i < passives.Count; i++)
        {
            passives[i].SetTargets();
            // ReapplyPassive is only called after SetTargets has already run for the same passive;
            // inactive passives still get new targets but are not reapplied.
            if (passives[i].InAction)
            {
                passives[i].ReapplyPassive();
            }
        }
    }

    public static void WeaponEquipmentChanged()
    {
        // Clearing first drops the passives of an earlier refresh so they are not processed again
        // here.
        passives.Clear();
        // Only kCurrentWeaponStat passives are touched; passives of every other target type keep
        // their earlier targets.
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentWeaponStat));
        updateCurrentPassivesTarget();
    }

    public static void ArmorEquipmentChanged()
    {
        // Same flow as the weapon path, limited to kCurrentArmorStat passives.
        passives.Clear();
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentArmorStat));
        updateCurrentPassivesTarget();
    }

    public static void PetPartyChanged()
    {
        passives.Clear();
        // A pet party change gathers current pet health, the four kUserCreature stats, and pet
        // attack, health and attack speed, each as an AllType entry plus Hammer, Sword, Bow and
        // Wand. AddRange keeps duplicates, so a passive returned under more than one type would
        // get SetTargets and ReapplyPassive more than once.
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentPetMaxHealth));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentPetHealth_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentPetHealth_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentPetHealth_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentPetHealth_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentPetHealth_Wand));
        // These four kUserCreature types are also gathered by CharacterChanged, so a change to
        // either pets or the character retargets them.
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureAttackPower));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureHealth));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureAttackSpeed));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureMoveSpeed));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttack_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttack_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttack_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttack_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttack_Wand));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetHealth_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetHealth_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetHealth_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetHealth_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetHealth_Wand));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttackSpeed_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttackSpeed_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttackSpeed_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttackSpeed_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttackSpeed_Wand));
        // 펫 사망한 경우 패시비를 내부에서 체크 해야만 한다. 따라서 변하는 부분에서 갱신 시켜줌.
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kDeathCurrentPetReviveTime));
        // Passives are retargeted in the order the AddRange calls above added them.
        updateCurrentPassivesTarget();
    }

    public static void CharacterChanged()
    {
        passives.Clear();
        // Starts with the same four kUserCreature types as the pet path, but with MoveSpeed before
        // AttackSpeed, then covers character attack, health, attack speed, critical chance and
        // critical damage, each with AllType and four weapon variants.
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureAttackPower));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureHealth));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureMoveSpeed));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureAttackSpeed));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttack_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttack_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttack_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttack_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttack_Wand));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterHealth_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterHealth_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterHealth_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterHealth_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterHealth_Wand));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttackSpeed_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttackSpeed_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttackSpeed_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttackSpeed_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterAttackSpeed_Wand));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalChance_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalChance_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalChance_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalChance_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalChance_Wand));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalDamage_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalDamage_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalDamage_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalDamage_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCharacterCriticalDamage_Wand));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentCharacterHealth));  // 캐릭터 포지션 바뀐경우 or 라운드 시작 후 캐릭터를 늦게 가져온 경우.
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentCharacterHealth_Hammer));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentCharacterHealth_Sword));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentCharacterHealth_Bow));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentCharacterHealth_Wand));
        updateCurrentPassivesTarget();
    }

    /// <summary>
    /// Only the two all-enemy dungeon target types are refreshed here.
    /// </summary>
    public static void CurrentDungeonChanged()
    {
        passives.Clear();
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentDungeonEnemyAttack_All));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentDungeonEnemyHealth_All));

        updateCurrentPassivesTarget();
    }

    /// <summary>
    /// Queries the same two types as CurrentDungeonChanged, so both calls retarget the same
    /// passives; a type added to one list is not picked up by the other unless added there too.
    /// </summary>
    public static void NormalDungeonStageChanged()
    {
        passives.Clear();
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentDungeonEnemyAttack_All));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kCurrentDungeonEnemyHealth_All));

        updateCurrentPassivesTarget();
    }
}
