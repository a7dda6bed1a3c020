/*
 * Holds game-wide tuning values as static members of one class: the const values are compiled into
 * every caller, while the static fields below can be reassigned at run time and every reader then
 * sees the new value.
 */
using PelbeLor.Library;
using UnityEngine;

public class GameConstant
{
    public const float GameTooltipDelay = 2.0f;
    /// <summary>
    /// 대미지 예약 기능을 범위
    /// 1초당 등장하는 캐릭터 90마리 정도를 처리
    /// </summary>
    public const int MonsterAttackRange = 100;
    public const float MonsterAttackCameraSize = 9;
    public const float EnemyStartingPositionX = 17;
    public const double MonsterAttackMonsterMoveSpeedStatValue = 400;
    public const int MonsterAttackBackgroundNumber = 1;
    public const double FirstPetBuffTime = 60;
    public const double PetBuffTimeCycle = 10;
    public const double PetAttackBuffValue = 2;

    /// <summary>
    /// Unlike the const members above, these are plain static fields with no readonly, so any code
    /// may overwrite them, including the elements of the array at the end.
    /// </summary>
    public static double DefaultMoveSpeed = 1f;
    public static float DieAnimationSpeed = 1f;
    public static int NumberOfDecreaseLevel_NormalDungeonFailed = 10;
    public static int EquipmentStartId_Weapon = 400001;
    public static int MaxUserPartyMemberCount = 5;
    public static int EquipmentStartId_Armor = 410001;
    public static int CharacterStartId = 300001;
    public static float FeverDefaultSpeed = 5;
    public static float NormalFeverDefaultSpeed = 5;
    public static float FeverDefaultDuration = 0;
    public static float[] MonsterAttackUserCreatureMaximumPositionArray = new float[4] { -1, -1.5f, -5.8f, -3.3f };
}
