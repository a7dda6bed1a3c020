/*
 * Drives one cell of a pet list. SetPet stores the pet and the mode flags, then fills either an
 * egg layout or a pet layout: name, attack and health adjusted by passives, grade art, symbol and
 * cost buttons. Each button handler forwards the stored pet to a callback registered through the
 * Set...Event methods; the check handler also flips its flag and redraws through SetPet. Update
 * runs every frame for pets and switches between the alive and revive-countdown looks. The flag
 * from EnableLevelUpButton must be set before SetPet to show the multi-level buttons, and a
 * coroutine clears it two seconds after each redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using PelbeLor.Library;

public class UIPetLevelCell : MonoBehaviour {
#region // Property
	[SerializeField]
	private Image m_imageBackground = null;

	/// <summary>
	/// Assigned by setIcon from a sprite loaded out of Resources on every SetPet.
	/// </summary>
	public Image m_ImageIcon = null;

    [SerializeField]
    private CostButton m_buttonLevelUp = null;
    
    [SerializeField]
    private CostButton m_buttonLevelUp_10 = null;

    [SerializeField]
    private CostButton m_buttonLevelUp_Max = null;

    [SerializeField]
	private CostButton m_buttonRevive = null;

	[SerializeField]
	private Button m_buttonIncubation = null;

	[SerializeField]
	private Text m_textName = null;

	[SerializeField]
	private Text m_textAttack = null;

	[SerializeField]
	private Text m_textHealth = null;

	[SerializeField]
	private Text m_textDescription = null;

	/// <summary>
	/// Indexed by grade minus one; grade 0 uses no entry and hides the grade image.
	/// </summary>
	[SerializeField]
	private List<Sprite> m_spriteListGrade = null;

	[SerializeField]
	private Image m_imageBorder = null;

	[SerializeField]
	private List<Sprite> m_spriteListGradeBorder = null;

	[SerializeField]
	private Image m_imageGrade = null;

	[SerializeField]
	private Text m_textMAX = null;

	[SerializeField]
	private Text m_textRemainingReviveTime = null;

	[SerializeField]
	private Image m_imageSymbolBackground = null;

	[SerializeField]
	private Image m_imageSymbol = null;

	/// <summary>
	/// Indexed by symbol minus one, so symbol 1 takes the first sprite; symbol 0 hides the symbol
	/// images instead.
	/// </summary>
	[SerializeField]
	private List<Sprite> m_spriteListSymbol = null;

	[SerializeField]
	private Sprite m_spriteDiedCellBackground = null;

	[SerializeField]
	private Image m_imageDiedPortraitMask = null;

	[SerializeField]
	private Image m_imageDiedPortraitMark = null;

	[SerializeField]
	private Text m_textTip = null;

    [SerializeField]
    private GameObject m_objectEquipMark = null;
    
    [SerializeField]
    private Text m_textCount = null;

    [SerializeField]
    private Image m_imageCheck = null;

    [SerializeField]
    private GameObject m_objectCheck = null;

    /// <summary>
    /// Remembers the last non-null background passed to SetPet, so that Update can restore it once
    /// a pet is alive again and OnCheckButton can hand it back to SetPet. It stays null until
    /// SetPet first receives one.
    /// </summary>
    private UnityEngine.Sprite m_spriteDefaultCellBackground;

    private Pet m_pet = null;

    /// <summary>
    /// Gates the +10 and max buttons. It is read only inside SetPet, so changing it affects the
    /// next redraw. The coroutine resets it to false.
    /// </summary>
    private bool m_enable10LevelUpButton;

    /// <summary>
    /// These three copies of the SetPet arguments let OnCheckButton redraw the cell with the same
    /// mode and equip state.
    /// </summary>
    private bool m_sellMode = false;
    private bool m_isChecked = false;
    private bool m_isEquipped = false;

    /// <summary>
    /// Level-up callbacks also receive this cell, so the receiver can act on the cell that raised
    /// the event.
    /// </summary>
    private Action<Pet, UIPetLevelCell> m_levelUpSelected = null;
    private Action<Pet, UIPetLevelCell> m_levelUpSelected_10 = null;
    private Action<Pet, UIPetLevelCell> m_levelUpSelected_Max = null;

    private Action<Pet> m_reviveSelected = null;
    private Action<Pet> m_incubationSelected = null;
    private Action<Pet> m_selected = null;
    private Action<Pet> m_onChecked = null;
    #endregion // Property

    #region // Redefine Function
    /// <summary>
    /// Any of the three may be null; the matching handler then does nothing when clicked.
    /// </summary>
    public void SetLevelUpSelectedEvent(Action<Pet, UIPetLevelCell> selected, Action<Pet, UIPetLevelCell> selected_10, Action<Pet, UIPetLevelCell> selected_Max) {
        m_levelUpSelected = selected;
        m_levelUpSelected_10 = selected_10;
        m_levelUpSelected_Max = selected_Max;
    }

    public void SetReviveSelectedEvent(Action<Pet> selected) {
         m_reviveSelected = selected;
    }
    
    public void SetIncubationSelectedEvent(Action<Pet> selected) {
         m_incubationSelected = selected;
    }

    public void SetSelectedEvent(Action<Pet> selected) {
        m_selected = selected;
    }

    public void SetCheckedEvent(Action<Pet> onChecked) {
        m_onChecked = onChecked;
    }

    /// <summary>
    /// Only stores the flag. Call it before SetPet, because that draw reads the flag.
    /// </summary>
    public void EnableLevelUpButton( bool enable )
    {
        m_enable10LevelUpButton = enable;
    }

    /// <summary>
    /// A null background keeps the previous sprite and the stored default unchanged.
    /// </summary>
    public void SetPet(Pet pet, Sprite defaultCellBackground, bool sellMode, bool isChecked, bool isEquipped) {
        if (null != defaultCellBackground) {
            m_spriteDefaultCellBackground = defaultCellBackground;
            m_imageBackground.sprite = defaultCellBackground;
        }
         
        m_sellMode = sellMode;
        m_isChecked = isChecked;
        m_isEquipped = isEquipped;

        // m_pet is assigned before the layout helpers run, because setEgg and setPet read m_pet as
        // well as their parameter.
        m_pet = pet;
				
			if (pet.petType == PetType.kEgg) {
				setEgg(pet, m_enable10LevelUpButton);
			}
			else {
				setPet(pet, m_enable10LevelUpButton);
			}

			// Symbol 0 means no symbol. Any other value picks sprite symbol-1; for example, symbol
			// 3 shows the third sprite.
			if (pet.data.symbol == 0) {
				m_imageSymbol.enabled = false;
				m_imageSymbolBackground.enabled = false;
			}
				else {
					m_imageSymbol.sprite = m_spriteListSymbol[pet.data.symbol - 1];
				m_imageSymbolBackground.enabled = true;
					m_imageSymbol.enabled = true;
				}

        m_objectCheck.SetActive(sellMode);
        // The checkmark shows only when sell mode is on and the pet is checked; outside sell mode
        // its whole object is inactive anyway.
        m_imageCheck.enabled = sellMode == false ? false : isChecked;
        m_objectEquipMark.SetActive(isEquipped);
    }
	#endregion // Redefine Function

	#region // Custom Function
	/// <summary>
	/// Eggs show their description instead of stats and hide the revive button and all three
	/// level-up buttons. The incubation button is the only action left visible.
	/// </summary>
	private void setEgg(Pet pet, bool enable10LevelUpButton) {
         setIcon(m_pet.data.portrait);
         setName(string.Format("<color=#BBBAB9FF>{0}</color>", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_pet.data.name)));
         m_imageDiedPortraitMark.enabled = false;
         m_textAttack.gameObject.SetActive(false);
         m_textHealth.gameObject.SetActive(false);
         m_textDescription.gameObject.SetActive(true);
         m_textDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_pet.data.desc);
         setGrade(m_pet.grade);
         m_textTip.text = string.Empty;
         // The count label appears only for stacks of two or more; a count of 3 shows "(x3)".
         if (pet.count > 1) {
             m_textCount.text = string.Format("(x{0})", pet.count);
             m_textCount.gameObject.SetActive(true);
         }
         else m_textCount.gameObject.SetActive(false);
         m_buttonIncubation.gameObject.SetActive(true);
         m_textMAX.gameObject.SetActive(false);

         m_buttonRevive.gameObject.SetActive(false);

         m_buttonLevelUp.gameObject.SetActive(false);

         m_buttonLevelUp_10.Display(false, false);

         m_buttonLevelUp_Max.Display(false, false);
     }

    // 특성의 패시브 옵션에 있는 스탯에 대한 추가 옵션적용
    // 공격력에 관한 스탯만 적용값 추가함
    double getPassiveAppliedAttackStat(Pet pet)
    {
        // Rate options are percentages that add up, so the result is base + base * rateSum * 0.01
        // + valueSum. For example, base 200 with rate options 10 and 5 plus a flat 30 gives 200 +
        // 30 + 30 = 260.
        const double _RATE = 0.01;
        double applied = pet.TotalAttack;
        double addRate = 0;
        double addValue = 0;
        List<Passive> totalAttackPassive = new List<Passive>();

        // '유저' 의 모든 펫의 공격력에 적용되는 패시브를 포함
        totalAttackPassive.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureAttackPower));
        // '심볼 타입'에 상관없이 전체 펫의 공격력에 적용되는 패시브를 포함
        totalAttackPassive.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttack_AllType));
        // '현재 펫'의 '적용된 심볼 타입'에 대한 패시브 효과를 포함
        // Symbol: { 혼돈, 파열, 신성 } 존재 / PassiveTargetType: { 502, 503, 504 } 존재 
        // enum PassiveTargetType 502 = PassiveTargetType.kPetAttack_Chaos 
        totalAttackPassive.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives((PassiveTargetType)(PassiveTargetType.kPetAttack_Hammer + pet.data.symbol - 1)));
        // User-wide passives count only while InAction is true. Option types other than rate and
        // flat value are ignored.
        for (int i = 0 ; i < totalAttackPassive.Count; i++) // 포함된 패시브들 계산
        {
            if ( totalAttackPassive[i].InAction ) // 액션 조건을 충족하였는가
            {
                if (totalAttackPassive[i].optionType == PassiveOptionType.kAddRateValue) // 옵션은 비율증가인가
                {
                    addRate += totalAttackPassive[i].option;
                }
                else if (totalAttackPassive[i].optionType == PassiveOptionType.kAddValue) // 옵션은 증가인가
                {
                    addValue += totalAttackPassive[i].option;
                }
            }
        }


        // 공격특성은 항상 가상스킬과, 펫의 고유스킬의 특성(현재체력 현재최대체력)을 기본으로 가지므로 해당 코드를 계산한다.
        // 이 해당코드는 가상스킬의 디바이스 '펫의 공격력/체력증가'의 원형과 비슷하게 처리됨.
        // PassiveTargetType.kCurrentPetAttack는 고유펫, 가상스킬 양쪽에 있어서 중복계산이 되므로,
        // 펫 형식에 따라서 액션 조건을 걸어준다.
        totalAttackPassive = pet.passives.FindAll(x => x.targetType == PassiveTargetType.kCurrentPetAttack);
        // Second pass over the pet's own kCurrentPetAttack passives. Their totals go into the same
        // addRate and addValue as the user-wide ones, so all bonuses apply to the unmodified base.
        for( int i =0 ; i < totalAttackPassive.Count; i++)
        {
            bool applyPassive = false;
            // Condition type 0 always applies. Any other condition type applies only while the
            // passive is InAction.
            if ( (int)totalAttackPassive[i].conditionType == 0 ) 
            {
                applyPassive = true;
            }
            else // 이 경우는 액션펫이 추가되지 않았을 경우 
            {
                applyPassive = totalAttackPassive[i].InAction;
            }


            if ( applyPassive ) // 해당 펫으로 적용되는지에 대해서 확인
            {
                if (totalAttackPassive[i].optionType == PassiveOptionType.kAddRateValue) // 옵션은 비율증가인가
                {
                    addRate += totalAttackPassive[i].option;
                }
                else if (totalAttackPassive[i].optionType == PassiveOptionType.kAddValue) 
                {
                    addValue += totalAttackPassive[i].option;
                }
            }
        }

        // Rates multiply only the base TotalAttack, never the flat additions, so the order in
        // which passives are summed does not change the result.
        return applied = applied + (applied * addRate * _RATE) + addValue;
    }

    /// <summary>
    /// Uses the same formula as the attack version, starting from TotalHP and the health target
    /// types. The list keeps the name totalAttackPassive but holds health passives.
    /// </summary>
    double getPassiveAppliedHealthStat(Pet pet)
    {
        const double _RATE = 0.01;
        double applied = pet.TotalHP;
        double addRate = 0;
        double addValue = 0;
        List<Passive> totalAttackPassive = new List<Passive>();

            // '유저' 의 모든 펫의 체력에 적용되는 패시브를 포함
            totalAttackPassive.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureHealth));
            // '심볼 타입'에 상관없이 전체 펫의 체력에 적용되는 패시브를 포함
            totalAttackPassive.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetHealth_AllType));
            // '현재 펫'의 '적용된 심볼 타입'에 대한 패시브 효과를 포함
            // Symbol: { 혼돈, 파열, 신성 } 존재 / PassiveTargetType: { 512, 513, 514 } 존재 
            // enum PassiveTargetType 512 = PassiveTargetType.kPetHealth_Chaos 
            totalAttackPassive.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives((PassiveTargetType)(PassiveTargetType.kPetHealth_Hammer + pet.data.symbol - 1)));
        for (int i = 0; i < totalAttackPassive.Count; i++) // 포함된 패시브들 계산
        {
            if (totalAttackPassive[i].InAction) // 액션 조건을 충족하였는가
            {
                if (totalAttackPassive[i].optionType == PassiveOptionType.kAddRateValue) // 옵션은 비율증가인가
                {
                    addRate += totalAttackPassive[i].option;
                }
                else if (totalAttackPassive[i].optionType == PassiveOptionType.kAddValue) // 옵션은 증가인가
                {
                    addValue += totalAttackPassive[i].option;
                }
            }
        }


        // 체력특성은 항상 가상스킬과, 펫의 고유스킬의 특성(현재체력 현재최대체력)을 기본으로 가지므로 해당 코드를 계산한다.
        // 이 해당코드는 가상스킬의 디바이스 '펫의 공격력/체력증가'의 원형과 비슷하게 처리됨.
        // PassiveTargetType.kCurrentPetMaxHealth는 고유펫, 가상스킬 양쪽에 있어서 중복계산이 되지만,
        // 체력을 증가하는 것은 공격특성과 다르게 액션조건이 필요없이 펫의 형식에 상관없이 동일함.
        totalAttackPassive = pet.passives.FindAll(x => x.targetType == PassiveTargetType.kCurrentPetMaxHealth);
        // The pet's own kCurrentPetMaxHealth passives are added with no InAction or condition
        // check, unlike the attack version.
        for (int i = 0; i < totalAttackPassive.Count; i++)
        {
            if (totalAttackPassive[i].optionType == PassiveOptionType.kAddRateValue) // 옵션은 비율증가인가
            {
                addRate += totalAttackPassive[i].option;
            }
            else if (totalAttackPassive[i].optionType == PassiveOptionType.kAddValue) // 옵션은 증가인가
            {
                addValue += totalAttackPassive[i].option;
            }

        }
        return applied = applied + (applied * addRate * _RATE) + addValue; // 체력에 일괄연산 후 반환
    }

    private void setPet(Pet pet, bool enable10LevelUpButton) {
        // Grade data is indexed directly by pet.grade. Here it supplies the revive cost type used
        // when no revive ticket is available.
        PetGradeData tmp_dataPetGrade = pet.data.gradeData[ pet.grade ];

        setIcon(m_pet.data.portrait);
        setName(string.Format("<color=#BBBAB9FF>Lv.{0} {1}</color>", m_pet.level, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_pet.data.name) ));
        m_textAttack.gameObject.SetActive(true);
        m_textHealth.gameObject.SetActive(true);
        m_textDescription.gameObject.SetActive(false);
        // Both stat lines show the passive-adjusted values, formatted through
        // ConvertScalingNumber, rather than the raw TotalAttack or TotalHP.
        m_textAttack.text = string.Format("{0} {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_attackpower"), CommonLogic.ConvertScalingNumber(getPassiveAppliedAttackStat(m_pet)));
        m_textHealth.text = string.Format("{0} {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_health"), CommonLogic.ConvertScalingNumber(getPassiveAppliedHealthStat(m_pet)));
        setGrade(m_pet.grade);
		// Tip text reads as current stat level over maximum, with the maximum in a smaller font.
		m_textTip.text = string.Format("{0}/<size=13>{1}</size>", pet.statLevel, pet.GetStatMaxLevel());

		m_buttonRevive.SetButton(ReviveSelect);
        // One revive ticket is offered when the user owns it; otherwise the grade's cost type and
        // the pet's revive cost apply. Update repeats this choice every frame while the pet is
        // dead, so the price follows the ticket count.
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kReviveTicket, 1))
        {
            m_buttonRevive.SetCost(CostType.kReviveTicket, 1);
        }
        else
        {
            // The revive cost reaches double by formatting GetReviveCost to a string and parsing
            // it back.
            m_buttonRevive.SetCost((CostType)tmp_dataPetGrade.revive_cost_type, double.Parse(m_pet.GetReviveCost().ToString()));
        }

         m_textCount.gameObject.SetActive(false);

         m_buttonIncubation.gameObject.SetActive(false);

         // Level-up buttons exist only below the stat cap and outside sell mode. Otherwise the MAX
         // label shows, except in sell mode where both are hidden.
         if (pet.statLevel < pet.GetStatMaxLevel() && m_sellMode == false)        {
           m_textMAX.gameObject.SetActive(false);

             m_buttonLevelUp.SetButton(LevelUpSelect);
             m_buttonLevelUp_10.SetButton(LevelUpSelect_10);
             m_buttonLevelUp_Max.SetButton(LevelUpSelect_Max);

             SymbolType tmp_curRunningSymbol = (SymbolType)pet.data.symbol;
            PetStatusData tmp_curRunningPetStatus = pet.statusData;
            CostType tmp_curRunningCostType = (CostType)tmp_curRunningPetStatus.levelup_cost_type;
            double tmp_curRunningCost = 0;
            double tmp_LevelUp10Cost = 0;
            double tmp_LevelUpMaxCost = 0;

            // Cost of exactly one level, from statLevel to statLevel + 1, paid in the status
            // data's level-up cost type.
            tmp_curRunningCost = CommonLogic.CalculateRequireCost(pet.statLevel, pet.statLevel + 1, tmp_curRunningPetStatus.levelup_cost, tmp_curRunningPetStatus.levelup_cost_add, tmp_curRunningPetStatus.levelup_cost_add_decrease, (int)tmp_curRunningPetStatus.levelup_cost_add_decrease_range);

            m_buttonLevelUp.SetCost(tmp_curRunningCostType, tmp_curRunningCost);
            m_buttonLevelUp.SetName(string.Format("+{0}1", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_pet_status_up")));
            // The +1 button is shown whether or not the user can afford it, unlike the +10 and max
            // buttons.
            m_buttonLevelUp.gameObject.SetActive( true );

            if (enable10LevelUpButton)
            {
                // Both steps are capped by the levels remaining. At stat level 95 with a cap of
                // 120, 25 levels remain, so the steps are 10 and 25.
                int numLevelToUp10 = Mathf.Min(pet.GetStatMaxLevel() - pet.statLevel, 10);
                int numLevelToUpMax = Mathf.Min(pet.GetStatMaxLevel() - pet.statLevel, 100);

                // Each multi-level cost covers the full span from the current level to the target
                // level in one CalculateRequireCost call, using the same cost parameters as the
                // single step.
                tmp_LevelUp10Cost = CommonLogic.CalculateRequireCost(pet.statLevel, pet.statLevel + numLevelToUp10, tmp_curRunningPetStatus.levelup_cost, tmp_curRunningPetStatus.levelup_cost_add, tmp_curRunningPetStatus.levelup_cost_add_decrease, (int)tmp_curRunningPetStatus.levelup_cost_add_decrease_range);
                tmp_LevelUpMaxCost = CommonLogic.CalculateRequireCost(pet.statLevel, pet.statLevel + numLevelToUpMax, tmp_curRunningPetStatus.levelup_cost, tmp_curRunningPetStatus.levelup_cost_add, tmp_curRunningPetStatus.levelup_cost_add_decrease, (int)tmp_curRunningPetStatus.levelup_cost_add_decrease_range);

                // LevelUp 10
                if ( numLevelToUp10 > 1 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(tmp_curRunningCostType, tmp_LevelUp10Cost) )
                {
                    // The +10 button needs more than one remaining level and enough currency. It
                    // is labelled with the real step, so 8 remaining levels shows +8 and hides the
                    // max button, which needs more than 10.
                    m_buttonLevelUp_10.SetName(string.Format("+{0}{1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_pet_status_up"), numLevelToUp10));
                    m_buttonLevelUp_10.SetCost(tmp_curRunningCostType, tmp_LevelUp10Cost);
                    m_buttonLevelUp_10.Display( true, true );
                }
                else
                {
                    m_buttonLevelUp_10.Display( false, false );
                }

                // LevelUp MAX
                if ( numLevelToUpMax > 10 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(tmp_curRunningCostType, tmp_LevelUpMaxCost) )
                {
                    m_buttonLevelUp_Max.SetName(string.Format("+{0}{1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_pet_status_up"), numLevelToUpMax));
                    m_buttonLevelUp_Max.SetCost(tmp_curRunningCostType, tmp_LevelUpMaxCost);
                    m_buttonLevelUp_Max.Display( true, true );
                }
                else
                {
                    m_buttonLevelUp_Max.Display( false, false );
                }
            }
            else
            {
                m_buttonLevelUp_10.Display( false, false );

                m_buttonLevelUp_Max.Display( false, false );
            }
        }
		else {
            // With the cap reached outside sell mode, MAX replaces all three level-up buttons.
            m_textMAX.gameObject.SetActive(!m_sellMode);

            m_buttonLevelUp.Display( false, false );

            m_buttonLevelUp_10.Display( false, false );

            m_buttonLevelUp_Max.Display( false, false );
		}

        if (m_enable10LevelUpButton)
        {
            // Stopping by name before starting restarts the two-second timer on every redraw, so
            // an older run cannot hide buttons that a newer draw just showed.
            StopCoroutine("autoDisableLevelUpButton");
            StartCoroutine("autoDisableLevelUpButton");
        }
    }
	
	/// <summary>
	/// A positive timeScale waits 2 * timeScale scaled seconds, which is two real seconds at a
	/// constant scale; at 0.5, one scaled second passes in two real ones. At scale 0 it waits two
	/// real seconds directly.
	/// </summary>
	private IEnumerator autoDisableLevelUpButton()
    {
        // 탄생석 등의 스킬에 의해 타임스케일이 0일 수 있다. 이 경우 WaitForSeconds가 먹히지 않으므로
        // 조건문에 의해 알맞게 대기할 수 있도록 개선한다.
        if (Time.timeScale > 0.0f)
            yield return new WaitForSeconds(2f * Time.timeScale);
        else
            yield return new WaitForSecondsRealtime(2f);

        // Once the flag is cleared, later SetPet calls keep the +10 and max buttons hidden until
        // EnableLevelUpButton(true) is called again. The +1 button is not affected.
        m_enable10LevelUpButton = false;

        m_buttonLevelUp_10.Display( false, false );

        m_buttonLevelUp_Max.Display( false, false );
    }

    /// <summary>
    /// Polled every frame so that the dead look and the countdown follow the clock without a
    /// redraw; eggs and a missing pet are skipped.
    /// </summary>
    private void Update() {
        if (m_pet != null && m_pet.petType == PetType.kPet) {
		    bool canRevive = m_pet.CanRevive();

		    // A pet that can be revived is treated as alive and gets the stored default
		    // background; otherwise it gets the died background and mask.
		    m_imageBackground.sprite = (canRevive == true) ? m_spriteDefaultCellBackground : m_spriteDiedCellBackground;
		    m_imageDiedPortraitMask.enabled = (canRevive == false);

		    if (canRevive == false && m_sellMode == false) {
                if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kReviveTicket, 1))
                {
                    m_buttonRevive.SetCost(CostType.kReviveTicket, 1);
                }
                else
                {
                    m_buttonRevive.SetCost((CostType)m_pet.data.gradeData[m_pet.grade].revive_cost_type, double.Parse(m_pet.GetReviveCost().ToString()));
                }
                // Only the Minutes and Seconds parts of the remaining TimeSpan are printed, each
                // padded to two digits; 2 minutes 7 seconds shows 02:07.
                TimeSpan time = m_pet.reviveTime - TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
			    m_textRemainingReviveTime.text = string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
                m_buttonRevive.gameObject.SetActive(true);
            }
            else
            {
                m_buttonRevive.gameObject.SetActive(false);
            }
        }
    }

    private void setIcon(string iconName) {
        // Loads from the Resources path Icon/<name>. If nothing matches, Resources.Load returns
        // null and the icon is left without a sprite.
        m_ImageIcon.sprite = Resources.Load<Sprite>(string.Format("Icon/{0}", iconName));
    }

    /// <summary>
    /// Grade 0 hides both the grade image and the border. Grade n uses entry n-1 of each sprite
    /// list, and the border is sized 100 for grades below 6 and 108 from grade 6 up.
    /// </summary>
    private void setGrade(int grade) {
        if (grade == 0) {
            m_imageGrade.enabled = false;
            m_imageBorder.enabled = false;
        }
        else {
            CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[grade - 1], true, 0.7f, 1f);
            m_imageGrade.enabled = true;

            float sizeX = (grade < 6) ? 100.0f : 108.0f;

            CommonLogic.EnableSprite(m_imageBorder, m_spriteListGradeBorder[grade - 1], sizeX, sizeX);
            m_imageBorder.enabled = true;
        }
    }

    private void setName(string name) {
        m_textName.text = name;
    }
    #endregion // Custom Function

    #region // Event Function
    /// <summary>
    /// Click handlers send the pet stored by the last SetPet, so a cell reused for another pet
    /// reports the new one.
    /// </summary>
    public void LevelUpSelect() {
        if (null != m_levelUpSelected)
            m_levelUpSelected(m_pet, this);
    }

    public void LevelUpSelect_10() {
        if (null != m_levelUpSelected_10)
            m_levelUpSelected_10(m_pet, this);
    }

    public void LevelUpSelect_Max() {
        if (null != m_levelUpSelected_Max)
            m_levelUpSelected_Max(m_pet, this);
    }

    public void IncubationSelect() {
         if (null != m_incubationSelected)
             m_incubationSelected(m_pet);
     }

	public void ReviveSelect() {
		if (null != m_reviveSelected)
			m_reviveSelected(m_pet);
	}

	public void SelectInformationButton() {
        if (null != m_selected)
            m_selected(m_pet);
    }

    /// <summary>
    /// The callback runs before the flag flips. The whole cell is then redrawn through SetPet,
    /// which recomputes the stats and restarts the hide timer if the multi-level flag is still set.
    /// </summary>
    public void OnCheckButton() {
        if (null != m_onChecked)
            m_onChecked(m_pet);

        m_isChecked = !m_isChecked;

        SetPet(m_pet, m_spriteDefaultCellBackground, m_sellMode, m_isChecked, m_isEquipped);
    }
    #endregion // Event Function
}
