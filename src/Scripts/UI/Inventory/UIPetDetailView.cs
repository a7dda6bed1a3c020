/*
 * Shows one pet or egg in a detail panel: portrait, grade, symbol and border art, attack and
 * health with passive bonuses added, the pet's passive cells, and its level-up and grade-up
 * buttons. SetPet is the entry point; it stores the pet and sends pets to setPet and eggs to
 * setEgg. The level-up handlers spend currency, level and save the pet, then call SetPet with
 * false so the same panel redraws with new numbers. The shared field m_currentLevelUpId holds
 * either the pet id after a level-up, which reveals the +10 and +100 buttons, or a passive id
 * chosen in a passive cell. While enabled, the view also redraws whenever the passive status event
 * fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using PelbeLor.Library;
using System.Collections.Generic;

//펫 상세보기 뷰
public class UIPetDetailView : MonoBehaviour
{
    /// <summary>
    /// Opened by OnClickGradeUpButton with the current pet and an empty material list.
    /// </summary>
    [SerializeField] private UIPetUpgradeView m_petUpgradeView = null;
    /// <summary>
    /// Only used when the panel is hidden, to refresh its scroll view with false.
    /// </summary>
    [SerializeField] private UIPetLevel m_levelView = null;

    //패시브 변수
    [SerializeField] private List<UIPassiveCell> m_passiveCells = null;

    //펫 정보 변수
    [SerializeField] private Image m_imagePortrait = null;
    /// <summary>
    /// The grade sprite list is indexed by grade minus one, so it needs one sprite for each grade a
    /// pet can reach.
    /// </summary>
    [SerializeField] private Image m_imageGrade = null;
    [SerializeField] private List<Sprite> m_spriteListGrade = null;
    [SerializeField] private Text m_textName = null;
    [SerializeField] private Text m_textLevel = null;
    [SerializeField] private Text m_textAttack = null;
    [SerializeField] private Text m_textHealth = null;
    /// <summary>
    /// Symbol background and symbol are shown only for pets; the symbol sprite is indexed by the
    /// data symbol minus one.
    /// </summary>
    [SerializeField] private Image m_imageSymbolBackground = null;
    [SerializeField] private Image m_imageSymbol = null;
    [SerializeField] private List<Sprite> m_spriteListSymbol = null;
    [SerializeField] private Text m_textDescription = null;
    [SerializeField] private GameObject m_objectPassiveCellParent = null;
    /// <summary>
    /// Border sprites are indexed by grade minus one, like the grade sprites.
    /// </summary>
    [SerializeField] private Image m_imageBorder = null;
    [SerializeField] private List<Sprite> m_spriteListBorder = null;
    /// <summary>
    /// Shown only when the pet is at both max level and max grade.
    /// </summary>
    [SerializeField] private Image m_imageMAX = null;

    //요청버튼 변수
    [SerializeField] private Button m_buttonGradeUp = null;
    /// <summary>
    /// The +1 button is shown whenever the pet is below max level, even if the user cannot pay; the
    /// cost is checked again on click.
    /// </summary>
    [SerializeField] private CostButton m_costButton_levelUp_1 = null;
    /// <summary>
    /// The +10 and +100 buttons are shown only after a level-up of this pet and only when the user
    /// can afford them.
    /// </summary>
    [SerializeField] private CostButton m_costButton_levelUp_10 = null;
    [SerializeField] private CostButton m_costButton_levelUp_100 = null;

    /// <summary>
    /// Null until SetPet is first called; the passive handler checks it before redrawing.
    /// </summary>
    private Pet m_pet = null;
    /// <summary>
    /// -1 means no selection. It holds a pet id after a successful level-up or a passive id after a
    /// passive level-up, so only one selection is shown at a time.
    /// </summary>
    private int m_currentLevelUpId = -1;

    void OnEnable()
    {
        // Subscribed only while the object is active, so hidden panels do not redraw on passive
        // changes.
        Passive.PassiveStatusChangedAboutPetStats += passiveStatusChangedAboutPetStats;
    }

    void OnDisable()
    {
        Passive.PassiveStatusChangedAboutPetStats -= passiveStatusChangedAboutPetStats;
    }

    /// <summary>
    /// Redraws without clearing the selection, so the +10/+100 buttons stay visible when a passive
    /// change alters the stats.
    /// </summary>
    private void passiveStatusChangedAboutPetStats()
    {
        if (m_pet != null)
            SetPet(m_pet, false);
    }

    //켬 끔
    public void Display( bool display )
    {
        // Hiding is done by deactivating the GameObject, which also runs OnDisable and removes the
        // passive subscription.
        gameObject.SetActive( display );

        if (display == false)
        {
            m_levelView.RefreshScrollView(false);
        }
    }

    //데이터 세팅
    public void SetPet( Pet pet, bool resetCurrentLevelUpId = true)
    {
        // Stored before branching because setLevelUpButtons and updatePetPassiveCells read m_pet,
        // not the argument.
        m_pet = pet;
        //detailmain 에서 호출될 때는 펫 상세화면 진입 후 펫을 선택했을 때.. 화면에 하나의 정보만 띄워줘야 하므로 레벨업 선택 정보 초기화.
        if (resetCurrentLevelUpId)
            m_currentLevelUpId = -1;

        // Any other pet type only updates m_pet and the selection; the panel keeps what it showed
        // before.
        if (pet.petType == PetType.kPet)
            setPet(pet);
        else if (pet.petType == PetType.kEgg)
            setEgg(pet);
    }

    /// <summary>
    /// Fills the panel for a hatched pet: buttons first, then passive cells, art, stat texts and
    /// level text.
    /// </summary>
    private void setPet(Pet pet)
    {
        setLevelUpButtons(pet);

        m_objectPassiveCellParent.SetActive( true );
        updatePetPassiveCells();

        // The portrait is loaded by name from the Resources folder under Icon/.
        CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", pet.data.portrait)));
        // Grade, symbol and border art are drawn only when the data row is itself of pet type;
        // otherwise they are hidden.
        if (pet.data.pet_type == (int)PetType.kPet)
        {
            // pet.grade starts at 1 here; grade 0 would index -1 and throw.
            CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[pet.grade - 1], true);
            m_imageSymbolBackground.gameObject.SetActive( true );
            CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[pet.data.symbol - 1]);

            // Grades below 6 use a 133 by 133 border and grades from 6 up use 144 by 144, e.g.
            // grade 5 gives 133 and grade 6 gives 144.
            float size = pet.grade < 6 ? 133 : 144;
            CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[pet.grade - 1], size, size);
        }
        else
        {
            CommonLogic.DisableSprite(m_imageGrade);
            CommonLogic.DisableSprite(m_imageBorder);
            m_imageSymbolBackground.gameObject.SetActive( false );
            CommonLogic.DisableSprite(m_imageSymbol);
        }

        // Attack and health are shown with every active passive bonus added, using the
        // current-level path (isMaxLevel false).
        m_textAttack.text = string.Format("{0} {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_attackpower"), CommonLogic.ConvertScalingNumber(getPassiveAppliedAttackStat(pet, pet.TotalAttack, false)));
        m_textHealth.text = string.Format("{0} {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_health"), CommonLogic.ConvertScalingNumber(getPassiveAppliedHealthStat(pet, pet.TotalHP, false)));
        // Shows the current level and, in a smaller font, the max level of the pet's current
        // grade, e.g. "Lv.12/<size=20>30</size>".
        m_textLevel.text = string.Format("Lv.{0}/<size=20>{1}</size>", pet.level, pet.data.gradeData[pet.grade].max_level);
        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(pet.data.name);

        // The description text is only used for eggs.
        m_textDescription.gameObject.SetActive(false);
    }

    /// <summary>
    /// Chooses which of the level-up, grade-up and MAX controls are visible and prices the level-up
    /// buttons.
    /// </summary>
    private void setLevelUpButtons(Pet pet)
    {
        //max일때 처리
        if (pet.IsMaxLevel())
        {
            // At max level every level-up button is hidden; the grade-up button replaces them
            // unless the grade is also maxed, in which case the MAX image shows.
            m_costButton_levelUp_1.gameObject.SetActive(false);
            m_costButton_levelUp_10.gameObject.SetActive(false);
            m_costButton_levelUp_100.gameObject.SetActive(false);

            if (pet.IsMaxGrade())
            {
                m_buttonGradeUp.gameObject.SetActive(false);
                m_imageMAX.gameObject.SetActive( true );
            }
            else
            {
                m_buttonGradeUp.gameObject.SetActive(true);
                m_imageMAX.gameObject.SetActive(false);
            }
        }
        else
        {
            // The symbol is passed to CalculateLevelUpPetCost, which may change the cost per
            // symbol.
            SymbolType symbol = (SymbolType)pet.data.symbol;
            PetGradeData gradeData = pet.data.gradeData[pet.grade];

            //1레벨 선택
            CostType costType = (CostType)gradeData.levelup_cost_type;
            // Cost for one level is levelup_cost times (levelup_cost_add / 100) raised to level
            // minus 1; e.g. cost 100, add 110 and level 3 give 100 × 1.1² = 121 before the symbol
            // adjustment.
            double cost = gradeData.levelup_cost * System.Math.Pow((gradeData.levelup_cost_add * 0.01), pet.level - 1);
            cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateLevelUpPetCost(symbol, cost);

            m_costButton_levelUp_1.SetName("+Lv.1");
            m_costButton_levelUp_1.SetButton(levelUpSelected);
            m_costButton_levelUp_1.SetCost(costType, cost);
            m_costButton_levelUp_1.gameObject.SetActive(true);

            //최대치 선택시 +1,+10,+100 버튼 표시
            if (m_currentLevelUpId == m_pet.id)
            {
                //10
                int maxLevelUpValue = Mathf.Min(gradeData.max_level - pet.level, 10);
                // The step is capped by the levels left in this grade; e.g. max 50 at level 45
                // gives 5, so the button reads "+Lv.5".
                int maxLevel = pet.level + maxLevelUpValue;

                cost = 0;
                // Sums the single-level formula for each level from the current one up to one
                // below the target; at level 45 with 5 steps that is levels 45 to 49.
                for (int i = pet.level; i < maxLevel; ++i)
                    cost += gradeData.levelup_cost * System.Math.Pow((gradeData.levelup_cost_add * 0.01), i - 1);

                // The symbol adjustment is applied once to the whole sum rather than to each
                // level.
                cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateLevelUpPetCost(symbol, cost);

                //10단위는 1보다 높은 레벨이어야 하고 골드가 충분해야함.
                if (maxLevelUpValue > 1 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
                {
                    // Needs more than one level left, so with one level left only the +1 button
                    // shows.
                    m_costButton_levelUp_10.SetButton(levelUpSelected_10);
                    m_costButton_levelUp_10.SetName(string.Format("+Lv.{0}", maxLevelUpValue));
                    m_costButton_levelUp_10.SetCost(costType, cost);
                    m_costButton_levelUp_10.gameObject.SetActive(true);
                }
                else
                {
                    m_costButton_levelUp_10.gameObject.SetActive(false);
                }

                //100
                maxLevelUpValue = Mathf.Min(gradeData.max_level - pet.level, 100);
                // Same sum with a cap of 100; the button shows only when more than 10 levels
                // remain, so with 5 left the +10 button reads "+Lv.5" and +100 is hidden.
                maxLevel = pet.level + maxLevelUpValue;

                cost = 0;
                for (int i = pet.level; i < maxLevel; ++i)
                    cost += gradeData.levelup_cost * System.Math.Pow((gradeData.levelup_cost_add * 0.01), i - 1);

                cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateLevelUpPetCost(symbol, cost);

                //100단위는 10보다 높은 레벨이어야 하고 골드가 충분해야함.
                if (maxLevelUpValue > 10 && TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
                {
                    m_costButton_levelUp_100.SetButton(levelUpSelected_100);
                    m_costButton_levelUp_100.SetName(string.Format("+Lv.{0}", maxLevelUpValue));
                    m_costButton_levelUp_100.SetCost(costType, cost);

                    m_costButton_levelUp_100.gameObject.SetActive(true);
                }
                else
                {
                    m_costButton_levelUp_100.gameObject.SetActive(false);
                }
            }
            else
            {
                // Without a level-up of this pet, including when a passive is selected, only the
                // +1 button is offered.
                m_costButton_levelUp_10.gameObject.SetActive(false);
                m_costButton_levelUp_100.gameObject.SetActive(false);
            }

            // Grade-up is only offered at max level.
            m_buttonGradeUp.gameObject.SetActive(false);
            m_imageMAX.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Returns attack after all passive bonuses: percent rates and flat values are each summed,
    /// then applied once at the end.
    /// </summary>
    private double getPassiveAppliedAttackStat(Pet pet, double attack, bool isMaxLevel)
    {
        double rateValue = 0;
        double addValue = 0;

        List<Passive> passives = new List<Passive>();
        // The third target is found by adding symbol minus one to kPetAttack_Hammer, so this
        // relies on the per-symbol attack targets being consecutive in the enum in symbol order.
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureAttackPower));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttack_AllType));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetAttack_Hammer + pet.data.symbol - 1 ));

        // Account passives count only while InAction, whatever their condition type.
        for (int i = 0; i < passives.Count; ++i)
        {
            if (passives[i].InAction)
            {
                if (passives[i].optionType == PassiveOptionType.kAddRateValue)
                    rateValue += passives[i].option;
                else if (passives[i].optionType == PassiveOptionType.kAddValue)
                    addValue += passives[i].option;
            }
        }

        //펫 레벨에 따른 공격력
        passives = pet.passives.FindAll(x => x.targetType == PassiveTargetType.kCurrentPetAttack);
        // The pet's own passives that target this pet's attack.
        for (int i = 0; i < passives.Count; ++i)
        {
            bool isGradeApplied = false;
            // A passive counts only if one of the grade rows from 1 to the pet's current grade
            // lists it, so passives of higher grades are ignored.
            for (int j = 1; j <= pet.grade; ++j)
            {
                if (passives[i].id == pet.data.gradeData[j].passive)
                {
                    isGradeApplied = true;
                    break;
                }
            }

            if (isGradeApplied)
            {
                // setPet always passes false, so from this view only the current-level branch
                // below runs.
                if (isMaxLevel)
                {
                    bool isApply = false;
                    PassiveData passiveData = passives[i].data;
                    // In this branch only passives with no condition are added.
                    if (passives[i].conditionType == PassiveConditionType.kNone)
                        isApply = true;

                    if (isApply)
                    {
                        if (passives[i].optionType == PassiveOptionType.kAddRateValue)
                        {
                            if (passiveData.option_type == (int)PassiveOptionType.kAddRateMultyValue)
                            {
                                // Multiplicative growth: option × (option_add / 100)^(max_level −
                                // 1); e.g. option 10, option_add 120, max_level 3 give 10 × 1.44 =
                                // 14.4.
                                double addRate = passiveData.option_add * 0.01;
                                rateValue += passiveData.option * System.Math.Pow(addRate, passiveData.max_level - 1);
                            }
                            else
                            {
                                // Linear growth: option + option_add × (max_level − 1); e.g.
                                // option 5, option_add 2, max_level 10 give 23.
                                rateValue += passiveData.option + (passiveData.option_add * (passiveData.max_level - 1));
                            }
                        }
                        else if (passives[i].optionType == PassiveOptionType.kAddValue)
                        {
                            if (passiveData.option_type == (int)PassiveOptionType.kAddRateMultyValue)
                            {
                                double addRate = passiveData.option_add * 0.01;
                                addValue += passiveData.option * System.Math.Pow(addRate, passiveData.max_level - 1);
                            }
                            else
                            {
                                addValue += passiveData.option + (passiveData.option_add * (passiveData.max_level - 1));
                            }
                        }
                    }
                }
                else
                {
                    // Passives with no condition always count; conditional ones count only while
                    // InAction.
                    bool isApply = false;
                    if (passives[i].conditionType == PassiveConditionType.kNone)
                        isApply = true;
                    else
                        isApply = passives[i].InAction;

                    if (isApply)
                    {
                        if (passives[i].optionType == PassiveOptionType.kAddRateValue)
                            rateValue += passives[i].option;
                        else if (passives[i].optionType == PassiveOptionType.kAddValue)
                            addValue += passives[i].option;
                    }
                }
            }
        }

        // Final attack = attack × (1 + rate / 100) + flat; e.g. 1000 with rate 20 and flat 50
        // gives 1250. Rates add up before this step, so two 10% passives give 20%, not 21%.
        attack += (attack * rateValue * 0.01) + addValue;
        
        return attack;
    }

    /// <summary>
    /// Same structure as the attack version, using health targets and kCurrentPetMaxHealth.
    /// </summary>
    private double getPassiveAppliedHealthStat(Pet pet, double health, bool isMaxLevel)
    {
        double rateValue = 0;
        double addValue = 0;

        List<Passive> passives = new List<Passive>();
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kUserCreatureHealth));
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetHealth_AllType));
        // Relies on the per-symbol health targets being consecutive from kPetHealth_Hammer in
        // symbol order.
        passives.AddRange(TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveTargetType.kPetHealth_Hammer + pet.data.symbol - 1 ));

        for (int i = 0; i < passives.Count; ++i)
        {
            if (passives[i].InAction)
            {
                if (passives[i].optionType == PassiveOptionType.kAddRateValue)
                    rateValue += passives[i].option;
                else if (passives[i].optionType == PassiveOptionType.kAddValue)
                    addValue += passives[i].option;
            }
        }

        //펫 레벨에 따른 체력
        passives = pet.passives.FindAll(x => x.targetType == PassiveTargetType.kCurrentPetMaxHealth);
        for (int i = 0; i < passives.Count; ++i)
        {
            bool isGradeApplied = false;
            for (int j = 1; j <= pet.grade; ++j)
            {
                if (passives[i].id == pet.data.gradeData[j].passive)
                {
                    isGradeApplied = true;
                    break;
                }
            }

            if (isGradeApplied)
            {
                // In this max-level branch the passive's condition is not checked; the grade check
                // above is the only filter.
                if (isMaxLevel)
                {
                    PassiveData passiveData = passives[i].data;
                    if (passives[i].optionType == PassiveOptionType.kAddRateValue)
                    {
                        if (passiveData.option_type == (int)PassiveOptionType.kAddRateMultyValue)
                        {
                            double addRate = passiveData.option_add * 0.01;
                            rateValue += passiveData.option * System.Math.Pow(addRate, passiveData.max_level - 1);
                        }
                        else
                        {
                            rateValue += passiveData.option + (passiveData.option_add * (passiveData.max_level - 1));
                        }
                    }
                    else if (passives[i].optionType == PassiveOptionType.kAddValue)
                    {
                        if (passiveData.option_type == (int)PassiveOptionType.kAddRateMultyValue)
                        {
                            double addRate = passiveData.option_add * 0.01;
                            addValue += passiveData.option * System.Math.Pow(addRate, passiveData.max_level - 1);
                        }
                        else
                        {
                            addValue += passiveData.option + (passiveData.option_add * (passiveData.max_level - 1));
                        }
                    }
                }
                else
                {
                    // Current-level path: a conditional passive that is not in action is skipped,
                    // while an unconditional one always counts.
                    if (passives[i].conditionType != PassiveConditionType.kNone && !passives[i].InAction)
                        continue;

                    if (passives[i].optionType == PassiveOptionType.kAddRateValue)
                        rateValue += passives[i].option;
                    else if (passives[i].optionType == PassiveOptionType.kAddValue)
                        addValue += passives[i].option;
                }
            }
        }

        // Same formula as attack: health × (1 + rate / 100) + flat.
        health += (health * rateValue * 0.01) + addValue;

        return health;
    }

    /// <summary>
    /// An egg shows only its portrait, name and description; stats, passives, art and every button
    /// are cleared or hidden.
    /// </summary>
    private void setEgg(Pet pet)
    {
        m_objectPassiveCellParent.SetActive( false );

        CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", pet.data.portrait)));
        CommonLogic.DisableSprite(m_imageGrade);
        CommonLogic.DisableSprite(m_imageBorder);
        m_imageSymbolBackground.gameObject.SetActive( false );
        CommonLogic.DisableSprite(m_imageSymbol);

        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(pet.data.name);
        // Stat and level texts are emptied so values from a pet shown earlier do not remain.
        m_textAttack.text = string.Empty;
        m_textHealth.text = string.Empty;
        m_textLevel.text = string.Empty;

        m_textDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(pet.data.desc);
        m_textDescription.gameObject.SetActive(true);

        // Without this, level-up buttons set for a pet shown earlier would remain clickable on the
        // egg.
        m_costButton_levelUp_1.gameObject.SetActive(false);
        m_costButton_levelUp_10.gameObject.SetActive(false);
        m_costButton_levelUp_100.gameObject.SetActive(false);
        m_buttonGradeUp.gameObject.SetActive(false);
        m_imageMAX.gameObject.SetActive( false );
    }

    //펫 패시브 셀 UI 세팅
    private void updatePetPassiveCells()
    {
        //패시브 수 만큼만 띄워줌
        for (int i = 0; i < m_passiveCells.Count; ++i)
        {
            // Shows one cell per passive of the pet; extra cells are hidden and passives beyond
            // the cell count are not shown.
            if (i < m_pet.passives.Count)
            {
                //해금 등급 찾아서 세팅
                int grade = m_pet.data.max_grade;
                // The unlock grade is the first grade row that lists this passive; if none does,
                // it stays at max_grade, so the passive shows as unlocked only at max grade.
                for (int j = 1; j <= m_pet.data.max_grade; ++j)
                {
                    if (m_pet.data.gradeData[j].passive == m_pet.passives[i].id)
                    {
                        grade = j;
                        break;
                    }
                }

                // The callback is set on each refresh, so a cell always reports back to this view.
                m_passiveCells[i].SetLevelUpPassiveEvent(levelUpPassiveEvent);
                // The third argument marks the passive unlocked once the pet's grade reaches its
                // unlock grade; the last marks the cell selected when the shared id equals this
                // passive's id.
                m_passiveCells[i].SetPassive(m_pet.passives[i],
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_pet.passives[i].data.name),
                    m_pet.grade >= grade,
                    grade,
                    m_pet,
                    m_pet.IsMaxLevel(),
                    m_currentLevelUpId == m_pet.passives[i].id);

                m_passiveCells[i].gameObject.SetActive(true);
            }
            else
            {
                m_passiveCells[i].gameObject.SetActive(false);
            }
        }
    }

    //패시브 레벨업 눌림
    private void levelUpPassiveEvent(int passiveId)
    {
        // Storing the passive id here also hides the +10/+100 pet buttons on redraw, because
        // setLevelUpButtons compares this field with the pet id.
        m_currentLevelUpId = passiveId;
        
        //펫 체력, 공격력 값이 달라질 수 있으니 다시 set
        SetPet(m_pet, false);
        updatePetPassiveCells();
    }
        

    //[x] 버튼 눌림
    public void OnClickCloseButton()
    {
        // Hiding runs Display(false), which also refreshes the level view's scroll view.
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        Display( false );
    }

    //비용 소비 기록
    private void logCurrencyPetLevelUp(CostType type, double cost, int addLevel)
    {
        // Records the spend as a negative amount, with the number of levels in the description and
        // the pet id in option; it is called after AddCost has already deducted it.
        ConsumeCostData consumeCostData = default(ConsumeCostData);
        consumeCostData.type = type;
        consumeCostData.cost = -cost;
        consumeCostData.description = string.Format("펫 레벨업 ({0})", addLevel);
        consumeCostData.option = m_pet.id.ToString();
        TMonoSingleton<UserManager>.Instance.ChangeCost(consumeCostData);
    }

    /// <summary>
    /// The level-up effect is parented to the portrait and reset to its local origin so it plays
    /// centered on it.
    /// </summary>
    private void playLevelUpEffect(GameObject portrait)
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet));

        EffectFunc effect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
        effect.transform.SetParent(portrait.transform);
        effect.transform.localPosition = Vector3.zero;
        effect.Play();
    }

    //버튼 레벨업 선택
    private void levelUpSelected()
    {
        // Single-level purchase; the base cost comes from the pet itself, then gets the same
        // symbol adjustment as the button price.
        SymbolType symboltype = (SymbolType)m_pet.data.symbol;

        int levelUpValue = 1;
        CostType costType = (CostType)m_pet.data.gradeData[m_pet.grade].levelup_cost_type;
        double cost = m_pet.GetLevelUpCost();
        cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateLevelUpPetCost(symboltype, cost);
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            // Setting the pet id before the redraw below is what makes the +10 and +100 buttons
            // appear after the first level-up.
            m_currentLevelUpId = m_pet.id;

            // Order matters: deduct, log, level up, save, then redraw, so the saved data and the
            // new button prices reflect the new level.
            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
            logCurrencyPetLevelUp(costType, cost, levelUpValue);
            m_pet.LevelUp(levelUpValue);
            m_pet.SavePetData();

            playLevelUpEffect(m_imagePortrait.gameObject);
            SetPet(m_pet, false);

            // The max-level mission is counted when this purchase leaves the pet at max level.
            if (m_pet.IsMaxLevel())
            {
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelPet, 1);
            }
            // The level-up mission advances by the number of levels gained.
            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpPet, levelUpValue);
        }
        else if (costType == CostType.kCrystal)
        {
            // A crystal shortfall opens a popup; any other currency only shows a tooltip message.
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
        }
        else
        {
            TooltipTextComponent.PlayCostNotEnoughMessage(costType);
        }
    }

    //버튼 10 레벨업 숫자 선택
    private void levelUpSelected_10()
    {
        // Recomputes step and price at click time with the same cap of 10 and formula as
        // setLevelUpButtons rather than reusing the button's values.
        SymbolType symboltype = (SymbolType)m_pet.data.symbol;
        PetGradeData gradeData = m_pet.data.gradeData[m_pet.grade];

        //10
        int levelUpValue = Mathf.Min(gradeData.max_level - m_pet.level, 10);
        int maxLevel = m_pet.level + levelUpValue;

        CostType costType = (CostType)gradeData.levelup_cost_type;
        double cost = 0;
        for (int i = m_pet.level; i < maxLevel; ++i)
            cost += gradeData.levelup_cost * System.Math.Pow((gradeData.levelup_cost_add * 0.01), i - 1);

        cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateLevelUpPetCost(symboltype, cost);
        // Affordability is checked again here even though the button is only shown when
        // affordable, since currency may change while it is visible.
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            m_currentLevelUpId = m_pet.id;

            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
            logCurrencyPetLevelUp(costType, cost, levelUpValue);            
            m_pet.LevelUp(levelUpValue);
            m_pet.SavePetData();

            playLevelUpEffect(m_imagePortrait.gameObject);
            SetPet(m_pet, false);
            
            if (m_pet.IsMaxLevel())
            {
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelPet, 1);
            }
            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpPet, levelUpValue);
        }
        else if (costType == CostType.kCrystal)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
        }
        else
        {
            TooltipTextComponent.PlayCostNotEnoughMessage(costType);
        }
    }

    //버튼 100 레벨업 숫자 선택
    private void levelUpSelected_100()
    {
        // Same as the +10 handler with a cap of 100; e.g. 37 levels left gives a 37-level
        // purchase.
        SymbolType symboltype = (SymbolType)m_pet.data.symbol;
        PetGradeData gradeData = m_pet.data.gradeData[m_pet.grade];

        //100
        int levelUpValue = Mathf.Min(gradeData.max_level - m_pet.level, 100);
        int maxLevel = m_pet.level + levelUpValue;

        CostType costType = (CostType)gradeData.levelup_cost_type;
        double cost = 0;
        for (int i = m_pet.level; i < maxLevel; ++i)
            cost += gradeData.levelup_cost * System.Math.Pow((gradeData.levelup_cost_add * 0.01), i - 1);

        cost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateLevelUpPetCost(symboltype, cost);
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(costType, cost))
        {
            // Keeps the pet selected so the multi-level buttons stay visible, priced for the new
            // level.
            m_currentLevelUpId = m_pet.id;

            TMonoSingleton<UserManager>.Instance.AddCost(costType, -cost);
            logCurrencyPetLevelUp(costType, cost, levelUpValue);            
            m_pet.LevelUp(levelUpValue);
            m_pet.SavePetData();

            playLevelUpEffect(m_imagePortrait.gameObject);
            SetPet(m_pet, false);
            
            if (m_pet.IsMaxLevel())
            {
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kMaxLevelPet, 1);
            }
            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kLevelUpPet, levelUpValue);
        }
        else if (costType == CostType.kCrystal)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayNotEnoughCrystalPopup();
        }
        else
        {
            TooltipTextComponent.PlayCostNotEnoughMessage(costType);
        }
    }

    //[승급] 버튼 눌림
    public void OnClickGradeUpButton()
    {
        // The sound plays on every click, but the upgrade view opens only for pets, not eggs.
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if (m_pet.petType == PetType.kPet)
        {
            // The upgrade view starts with an empty material list.
            m_petUpgradeView.SetPet(m_pet);
            m_petUpgradeView.SetMaterials(new List<Pet>());
            m_petUpgradeView.Display(true);
        }
    }

    //모델 버튼 눌린
    public void OnClickModelButton()
    {
        // The model popup is opened with the pet's data row, and only for pets.
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if (m_pet.petType == PetType.kPet)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayPetModelPopup(m_pet.data);
        }
    }
}
