/*
 * Fills a read-only stats screen for the player's current character: portrait, base stats, summed
 * passive bonuses for the character and each pet type, gain bonuses, and an offline progress
 * estimate. DrawPopup sets the nickname and then calls the four setters in turn. Each setter reads
 * the singletons directly and writes only its own Text fields, so their order does not matter.
 * Bonus totals come from getPassiveValue, which sums the active passive options for one target
 * type. truncateValue then cuts each total to two decimals before a percent sign is added. OK and
 * Cancel raise button events, and the change button opens the character-change popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using PelbeLor.Library;




public class UIUserInformationPopup : UIPopupBase
{
    #region Variables
    [SerializeField]
    private Image m_imageCharacterPortrait;

    /// <summary>
    /// Indexed by hero id minus GameConstant.CharacterStartId, so it needs one sprite per
    /// character, in id order. m_spriteListMiniCharacter follows the same rule.
    /// </summary>
    [SerializeField]
    private List<Sprite> m_spriteListCharacter;

    /// <summary>
    /// All of these images get the same mini sprite for the current character.
    /// </summary>
    [SerializeField]
    private List<Image> m_imageListMiniCharacterPortrait;

    [SerializeField]
    private List<Sprite> m_spriteListMiniCharacter;

    [SerializeField]
    private Text m_textNickname;

    [SerializeField]
    private Text m_textCharacterName;

    [SerializeField]
    private Text m_textCharacterAttack;

    [SerializeField]
    private Text m_textCharacterHealth;

    [SerializeField]
    private Text m_textCharacterAttackSpeed;

    [SerializeField]
    private Text m_textCharacterCriticalChance;

    [SerializeField]
    private Text m_textCharacterCriticalDamage;

    [SerializeField]
    private Text m_textBonusCharacterAttack;

    [SerializeField]
    private Text m_textBonusCharacterHealth;

    [SerializeField]
    private Text m_textBonusCharacterAttackSpeed;

    [SerializeField]
    private Text m_textBonusCharacterCriticalChance;

    [SerializeField]
    private Text m_textBonusCharacterCriticalDamage;

    [SerializeField]
    private Text m_textBonusCharacterMoveSpeed;

    [SerializeField]
    private Text m_textBonusPetHammerAttack;

    [SerializeField]
    private Text m_textBonusPetHammerHealth;

    [SerializeField]
    private Text m_textBonusPetHammerAttackSpeed;

    [SerializeField]
    private Text m_textBonusPetSwordAttack;

    [SerializeField]
    private Text m_textBonusPetSwordHealth;

    [SerializeField]
    private Text m_textBonusPetSwordAttackSpeed;

    [SerializeField]
    private Text m_textBonusPetBowAttack;

    [SerializeField]
    private Text m_textBonusPetBowHealth;

    [SerializeField]
    private Text m_textBonusPetBowAttackSpeed;

    [SerializeField]
    private Text m_textBonusPetWandAttack;

    [SerializeField]
    private Text m_textBonusPetWandHealth;

    [SerializeField]
    private Text m_textBonusPetWandAttackSpeed;

    [SerializeField]
    private Text m_textBonusGold;

    [SerializeField]
    private Text m_textBonusGoldenKey;

    [SerializeField]
    private Text m_textBonusSoulStone;

    [SerializeField]
    private Text m_textBonusHammer;

    [SerializeField]
    private Text m_textBonusSword;

    [SerializeField]
    private Text m_textBonusBow;

    [SerializeField]
    private Text m_textBonusWand;

    [SerializeField]
    private Text m_textOfflineLastStage;

    [SerializeField]
    private Text m_textOfflineLimitStage;

    [SerializeField]
    private Text m_textOfflineRequireArrivedTime;
    #endregion





    #region Init
    /// <summary>
    /// Popup type of this view.
    /// </summary>
    /// <returns>UIPopupType</returns>
    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kUserInformation;
    }

    /// <summary>
    /// Draw popup with data.
    /// </summary>
    public void DrawPopup()
    {
        //nickname
        m_textNickname.text = PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.Nickname;

        //캐릭터
        setCharacterInformation();

        //전투 전역 성장 보너스
        setBonusBattle();

        //획득 보너스
        setBonusGain();

        //오프라인 정보
        setOffline();
    }

    private string getPercentString(string value)
    {
        return string.Format("{0}%", value);
    }

    private void setCharacterInformation()
    {
        var character = TMonoSingleton<UserManager>.Instance.userPlayer.GetCharacter();
        var characterStat = character.Stat;

        // Zero-based position of the hero. For example, a hero id one above CharacterStartId gives
        // index 1.
        int index = character.Hero.id - GameConstant.CharacterStartId;

        m_imageCharacterPortrait.sprite = m_spriteListCharacter[index];
        m_textCharacterName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(character.Hero.data.name);

        // Attack and max HP go through ConvertScalingNumber. Attack speed and critical damage are
        // printed as raw values with a percent sign.
        m_textCharacterAttack.text = CommonLogic.ConvertScalingNumber(characterStat.GetCurrentStat(CreatureStatType.Attack));

        m_textCharacterHealth.text = CommonLogic.ConvertScalingNumber(characterStat.MaxHp);
        m_textCharacterAttackSpeed.text = getPercentString(characterStat.GetCurrentStat(CreatureStatType.AttackSpeed).ToString());

        // Critical chance is read back from its string form and scaled by 0.01. For example, a
        // stored 2500 becomes 25 and shows as "25%".
        double characterCriticalChance = double.Parse(characterStat.GetCurrentStat(CreatureStatType.CriticalChance).ToString());
        m_textCharacterCriticalChance.text = getPercentString((characterCriticalChance*0.01).ToString());

        m_textCharacterCriticalDamage.text = getPercentString(characterStat.GetCurrentStat(CreatureStatType.CriticalDamage).ToString());

        for (int i = 0; i < m_imageListMiniCharacterPortrait.Count; i++)
        {
            m_imageListMiniCharacterPortrait[i].sprite = m_spriteListMiniCharacter[index];
        }
    }

    private void setBonusBattle()
    {
        UserPassive userPassive = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive;

        var character = TMonoSingleton<UserManager>.Instance.userPlayer.GetCharacter();

        // Same zero-based hero index as in setCharacterInformation, used here to pick
        // per-character passive targets.
        int index = character.Hero.id - GameConstant.CharacterStartId;

        double passiveValue = 0.0;

        //캐릭터 - 공격력
        passiveValue = 0.0;
        // Attack adds the all-character target, the global creature target and the target index +
        // 1 past kCharacterAttack_AllType. Index 0 uses AllType + 1 and index 2 uses AllType + 3.
        // The same offset is used for health, attack speed and the critical stats, so
        // per-character enum members must follow each _AllType member in hero order.
        passiveValue += getPassiveValue(PassiveTargetType.kCharacterAttack_AllType);
        passiveValue += getPassiveValue(PassiveTargetType.kUserCreatureAttackPower);         //전역
        passiveValue += getPassiveValue((PassiveTargetType)((int)PassiveTargetType.kCharacterAttack_AllType + (index+1)));

        m_textBonusCharacterAttack.text = string.Format("{0}%", truncateValue(passiveValue));


        //캐릭터 - 생명력
        passiveValue = 0.0;
        passiveValue += getPassiveValue(PassiveTargetType.kCharacterHealth_AllType);
        passiveValue += getPassiveValue(PassiveTargetType.kUserCreatureHealth);   //전역

        passiveValue += getPassiveValue((PassiveTargetType)((int)PassiveTargetType.kCharacterHealth_AllType + (index + 1)));

        m_textBonusCharacterHealth.text = string.Format("{0}%", truncateValue(passiveValue));


        //캐릭터 - 공격 속도
        passiveValue = 0.0;
        // Attack speed and both critical stats pass false, so every active option counts whatever
        // its optionType. Attack and health count only kAddRateValue options.
        passiveValue += getPassiveValue(PassiveTargetType.kCharacterAttackSpeed_AllType, false);
        passiveValue += getPassiveValue(PassiveTargetType.kUserCreatureAttackSpeed, false);   //전역

        passiveValue += getPassiveValue((PassiveTargetType)((int)PassiveTargetType.kCharacterAttackSpeed_AllType + (index + 1)), false);

        m_textBonusCharacterAttackSpeed.text = string.Format("{0}%", truncateValue(passiveValue));


        //캐릭터 - 크리티컬 확률
        passiveValue = 0.0;
        // Critical chance and critical damage have no global term, only the all-character and
        // per-character targets.
        passiveValue += getPassiveValue(PassiveTargetType.kCharacterCriticalChance_AllType, false);

        passiveValue += getPassiveValue((PassiveTargetType)((int)PassiveTargetType.kCharacterCriticalChance_AllType + (index + 1)), false);

        m_textBonusCharacterCriticalChance.text = string.Format("{0}%", truncateValue(passiveValue));



        //캐릭터 - 크리티컬 대미지
        passiveValue = 0.0;
        passiveValue += getPassiveValue(PassiveTargetType.kCharacterCriticalDamage_AllType, false);

        passiveValue += getPassiveValue((PassiveTargetType)((int)PassiveTargetType.kCharacterCriticalDamage_AllType + (index + 1)), false);

        m_textBonusCharacterCriticalDamage.text = string.Format("{0}%", truncateValue(passiveValue));



        //캐릭터 - 달리기 속도
        passiveValue = 0.0;
        // Move speed comes only from the global creature target.
        passiveValue += getPassiveValue(PassiveTargetType.kUserCreatureMoveSpeed);   //전역

        m_textBonusCharacterMoveSpeed.text = string.Format("{0}%", truncateValue(passiveValue));



        //펫 - 해머
        passiveValue = 0.0;
        // The shared pet bases are summed once and reused by all four pet types, each adding its
        // own pet-specific target. Attack and health count rate options only; attack speed counts
        // all options.
        double petBaseAttack = getPassiveValue(PassiveTargetType.kPetAttack_AllType);
        petBaseAttack += getPassiveValue(PassiveTargetType.kUserCreatureAttackPower);      //전역

        double petBaseHealth = getPassiveValue(PassiveTargetType.kPetHealth_AllType);
        petBaseHealth += getPassiveValue(PassiveTargetType.kUserCreatureHealth);      //전역

        double petBaseAttackSpeed = getPassiveValue(PassiveTargetType.kPetAttackSpeed_AllType, false);
        petBaseAttackSpeed += getPassiveValue(PassiveTargetType.kUserCreatureAttackSpeed, false);      //전역

        passiveValue += petBaseAttack;
        // Hammer total is the shared attack base plus the hammer-only attack target. Sword, bow
        // and wand below follow the same pattern.
        passiveValue += getPassiveValue(PassiveTargetType.kPetAttack_Hammer);

        m_textBonusPetHammerAttack.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
        passiveValue += petBaseHealth;
        passiveValue += getPassiveValue(PassiveTargetType.kPetHealth_Hammer);

        m_textBonusPetHammerHealth.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
        passiveValue += petBaseAttackSpeed;
        passiveValue += getPassiveValue(PassiveTargetType.kPetAttackSpeed_Hammer, false);

        m_textBonusPetHammerAttackSpeed.text = string.Format("{0}%", truncateValue(passiveValue));


        //펫 - 소드
        passiveValue = 0.0;
        passiveValue += petBaseAttack;
        passiveValue += getPassiveValue(PassiveTargetType.kPetAttack_Sword);

        m_textBonusPetSwordAttack.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
        passiveValue += petBaseHealth;
        passiveValue += getPassiveValue(PassiveTargetType.kPetHealth_Sword);

        m_textBonusPetSwordHealth.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
        passiveValue += petBaseAttackSpeed;
        passiveValue += getPassiveValue(PassiveTargetType.kPetAttackSpeed_Sword, false);

        m_textBonusPetSwordAttackSpeed.text = string.Format("{0}%", truncateValue(passiveValue));


        //펫 - 활
        passiveValue = 0.0;
        passiveValue += petBaseAttack;
        passiveValue += getPassiveValue(PassiveTargetType.kPetAttack_Bow);

        m_textBonusPetBowAttack.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
        passiveValue += petBaseHealth;
        passiveValue += getPassiveValue(PassiveTargetType.kPetHealth_Bow);

        m_textBonusPetBowHealth.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
        passiveValue += petBaseAttackSpeed;
        passiveValue += getPassiveValue(PassiveTargetType.kPetAttackSpeed_Bow, false);

        m_textBonusPetBowAttackSpeed.text = string.Format("{0}%", truncateValue(passiveValue));


        //펫 - 지팡이
        passiveValue = 0.0;
        passiveValue += petBaseAttack;
        passiveValue += getPassiveValue(PassiveTargetType.kPetAttack_Wand);

        m_textBonusPetWandAttack.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
        passiveValue += petBaseHealth;
        passiveValue += getPassiveValue(PassiveTargetType.kPetHealth_Wand);

        m_textBonusPetWandHealth.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
        passiveValue += petBaseAttackSpeed;
        passiveValue += getPassiveValue(PassiveTargetType.kPetAttackSpeed_Wand, false);

        m_textBonusPetWandAttackSpeed.text = string.Format("{0}%", truncateValue(passiveValue));


        passiveValue = 0.0;
    }

    private void setBonusGain()
    {
        double passiveValue = 0.0;

        //전투 획득 - 골드
        passiveValue = 0.0;
        // Gold, golden key and soul stone each read a single target with no shared base.
        passiveValue += getPassiveValue(PassiveTargetType.kGoldGain_KillEnemy);

        m_textBonusGold.text = string.Format("{0}%", truncateValue(passiveValue));


        //전투 획득 - 골든키
        passiveValue = 0.0;
        passiveValue += getPassiveValue(PassiveTargetType.kGoldenKeyGain_Reincarnation);

        m_textBonusGoldenKey.text = string.Format("{0}%", truncateValue(passiveValue));


        //클리어 획득 - 소울스톤
        passiveValue = 0.0;
        passiveValue += getPassiveValue(PassiveTargetType.kSoulStone_DungeonClear);

        m_textBonusSoulStone.text = string.Format("{0}%", truncateValue(passiveValue));


        //클리어 획득 - 해머
        passiveValue = 0.0;
        // Shared base for the four grade-up stone lines below. Each line adds its own
        // weapon-specific target.
        double baseGGSRate = getPassiveValue(PassiveTargetType.kGradeUpStoneGain_DungeonClear_AllType);

        passiveValue += baseGGSRate;
        passiveValue += getPassiveValue(PassiveTargetType.kGradeUpStoneGain_DungeonClear_Hammer);

        m_textBonusHammer.text = string.Format("{0}%", truncateValue(passiveValue));


        //클리어 획득 - 소드
        passiveValue = 0.0;
        passiveValue += baseGGSRate;
        passiveValue += getPassiveValue(PassiveTargetType.kGradeUpStoneGain_DungeonClear_Sword);

        m_textBonusSword.text = string.Format("{0}%", truncateValue(passiveValue));


        //클리어 획득 - 활
        passiveValue = 0.0;
        passiveValue += baseGGSRate;
        passiveValue += getPassiveValue(PassiveTargetType.kGradeUpStoneGain_DungeonClear_Bow);

        m_textBonusBow.text = string.Format("{0}%", truncateValue(passiveValue));


        //클리어 획득 - 지팡이
        passiveValue = 0.0;
        passiveValue += baseGGSRate;
        passiveValue += getPassiveValue(PassiveTargetType.kGradeUpStoneGain_DungeonClear_Wand);

        m_textBonusWand.text = string.Format("{0}%", truncateValue(passiveValue));

        passiveValue = 0.0;
    }

    private void setOffline()
    {
        GlobalValueData globalValueData = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData;

        // The last stage comes from client save data, and the current stage from the live normal
        // dungeon.
        int lastNormalStage = ClientSaveData.LoadLastNormalDungeonLevel();
        int currentStage = TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Level;

        // The limit stage is the last stage minus a fraction of itself, and the int cast drops the
        // remainder. For example, last 200 with a value of 0.1 gives 200 - 20 = 180.
        int limitLastStage = lastNormalStage - (int)((double)lastNormalStage * globalValueData.offline_limitstage_value);


        // Remaining stages times the per-stage time, where the per-stage time is reduced by a
        // percent rate and then by a flat amount. For example, limit 180, current 170, stage time
        // 3, rate 10 and flat 0.5 give 10 * (3 - 0.3 - 0.5) = 22.
        double requireArrivedTime = (limitLastStage - currentStage) * (globalValueData.offline_stagetime_value - (globalValueData.offline_stagetime_value * TMonoSingleton<UserManager>.Instance.userPlayer.adjustOfflineRewardSpeedRateValue * 0.01) - TMonoSingleton<UserManager>.Instance.userPlayer.adjustOfflineRewardSpeedValue);

        m_textOfflineLastStage.text = lastNormalStage.ToString();
        m_textOfflineLimitStage.text = limitLastStage.ToString();

        // Anything under 1, including a negative result when the current stage is already past the
        // limit, shows as zero minutes.
        if (requireArrivedTime < 1)
        {
            m_textOfflineRequireArrivedTime.text = string.Format("0{0}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_minutes"));
        }
        else
        {
            // From 60 up the value is split into hours and minutes. For example, 130 shows 2 hours
            // and 10 minutes, and 120 has a remainder of 0, so it shows only 2 hours.
            if(requireArrivedTime >= 60)
            {
                if (requireArrivedTime % 60 >= 1)
                    m_textOfflineRequireArrivedTime.text = string.Format("{0:0}{1} {2:0}{3}", (int)(requireArrivedTime / 60), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_hours"), requireArrivedTime % 60, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_minutes"));
                else
                    m_textOfflineRequireArrivedTime.text = string.Format("{0:0}{1}", (int)(requireArrivedTime / 60), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_hours"));
            }
            else
            {
                // Under 60, the "0" format rounds to a whole number: 22.4 shows as 22.
                m_textOfflineRequireArrivedTime.text = string.Format("{0:0}{1}", requireArrivedTime, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_minutes"));
            }
        }
    }

    /// <summary>
    /// Only passives whose InAction is true count. With the default true, only kAddRateValue
    /// options are added; with false, every active option is added. A target with no passives gives
    /// 0.
    /// </summary>
    private double getPassiveValue(PassiveTargetType targetType, bool useRateValueOnly = true)
    {
        double value = 0.0;
        List<Passive> passiveList = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(targetType);

        for (int i = 0; i < passiveList.Count; i++)
        {
            if (passiveList[i].InAction)
            {
                if (useRateValueOnly)
                {
                    if (passiveList[i].optionType == PassiveOptionType.kAddRateValue)
                    {
                        value += passiveList[i].option;
                    }
                }
                else
                {
                    value += passiveList[i].option;
                }
            }
        }
        return value;
    }
    #endregion



    #region Event
    /// <summary>
    /// 취소 버튼을 누르면 호출됩니다.
    /// </summary>
    public void CancelButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        // Cancel plays the navigation sound. OK below raises its event with no sound.
        buttonClickEvent((int)ButtonType.kCancel, true);
    }

    /// <summary>
    /// OKAY 버튼을 누르면 호출됩니다.
    /// </summary>
    public void OkayButtonClicked()
    {
        buttonClickEvent((int)ButtonType.kOk, true);
    }

    public void OnClickChangeButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Opens the change-character popup. Nothing here redraws this popup afterward.
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayChangeCharacterPopup();
    }

    private double truncateValue(double value)
    {
        //소숫점 두번째만 보여줌
        return System.Math.Truncate(value * 100.0) / 100.0;
    }
    #endregion
}
