/*
 * Drives the weapon and armor panel for the first hero in the normal-dungeon party. It shows each
 * item's icon, name, stat and level, and which gold-priced level-up buttons apply. Initialize must
 * run first to store the reset callback and bind every button. RefreshView then loads the hero and
 * the character-wide level cap into fields, which the two per-item refreshes and the click
 * handlers read. Every purchase goes through levelUpEquipment, which checks and spends gold,
 * raises the levels, logs the spend and calls the reset callback. The multi-level buttons show
 * only for the item type last levelled, and a restartable coroutine hides them three seconds
 * later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UICharacterEquipmentView : MonoBehaviour
{
    [SerializeField] private Image m_imageIcon_Weapon;
    [SerializeField] private Text m_textLevel_Weapon;
    [SerializeField] private Text m_textName_Weapon;
    [SerializeField] private Text m_textStat_Weapon;
    [SerializeField] private Text m_textLimitLevel_Weapon;
    [SerializeField] private Image m_imageMAX_Weapon;
    [SerializeField] private CostButton m_costButton_Weapon_1;
    [SerializeField] private CostButton m_costButton_Weapon_10;
    [SerializeField] private CostButton m_costButton_Weapon_100;
    [SerializeField] private CostButton m_costButton_UpgradeWeapon;

    [SerializeField] private Image m_imageIcon_Armor;
    [SerializeField] private Text m_textLevel_Armor;
    [SerializeField] private Text m_textName_Armor;
    [SerializeField] private Text m_textStat_Armor;
    [SerializeField] private Text m_textLimitLevel_Armor;
    [SerializeField] private Image m_imageMAX_Armor;
    [SerializeField] private CostButton m_costButton_Armor_1;
    [SerializeField] private CostButton m_costButton_Armor_10;
    [SerializeField] private CostButton m_costButton_Armor_100;
    [SerializeField] private CostButton m_costButton_UpgradeArmor;

    /// <summary>
    /// Set only by setCurrentHero, and read by nearly every other method, so RefreshView has to run
    /// before any button click is handled.
    /// </summary>
    private Hero m_currentHero;
    
    /// <summary>
    /// Type of the last successful purchase. Together with UICharacterView.levelUpType it decides
    /// which item's +10 and +100 buttons may appear on the next refresh.
    /// </summary>
    private EquipmentType m_levelUpType;
    
    /// <summary>
    /// Supplied by Initialize and invoked with false after every successful purchase.
    /// </summary>
    private Action<bool> m_resetView;
    
    private CharacterLevelData m_levelData;
    /// <summary>
    /// Level cap shared by both items, derived from the hero's level in setCurrentHero.
    /// </summary>
    private int m_characterEquipmentMaxLevel;
    
    /// <summary>
    /// Data rows cached by the last refresh. The +10 and +100 handlers read end_level from them, so
    /// their level counts match the labels shown on the buttons.
    /// </summary>
    private EquipmentData m_currentWeaponData;
    private EquipmentData m_currentArmorData;
    
    /// <summary>
    /// Binds the eight buttons to their handlers and keeps the callback. It does not refresh the
    /// display itself.
    /// </summary>
    public void Initialize(Action<bool> resetView)
    {
        m_resetView = resetView;
        
        m_costButton_Weapon_1.SetButton(LevelUp_Weapon_1);
        m_costButton_Weapon_10.SetButton(LevelUp_Weapon_10);
        m_costButton_Weapon_100.SetButton(LevelUp_Weapon_100);
        m_costButton_UpgradeWeapon.SetButton(Upgrade_Weapon);
        
        m_costButton_Armor_1.SetButton(LevelUp_Armor_1);
        m_costButton_Armor_10.SetButton(LevelUp_Armor_10);
        m_costButton_Armor_100.SetButton(LevelUp_Armor_100);
        m_costButton_UpgradeArmor.SetButton(Upgrade_Armor);
    }
    
    /// <summary>
    /// The hero must be loaded first, because both item refreshes read m_currentHero and
    /// m_characterEquipmentMaxLevel.
    /// </summary>
    public void RefreshView()
    {
        setCurrentHero();
        
        setCurrentWeaponUIs();
        
        setCurrentArmorUIs();
    }
    
    private void setCurrentHero()
    {
        // The displayed hero is the first creature id in the normal-dungeon party list.
        ulong heroId = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds[0];
        m_currentHero = TMonoSingleton<UserManager>.Instance.userHero.FindHero(heroId);
        
        m_levelData = TMonoSingleton<LogicDataManager>.Instance.CharacterLevelDataStorage.CharacterLevelDataDict[m_currentHero.level];
        // The rate is cast to int before the multiplication, so any fraction is dropped first. For
        // example, a rate of 3 and hero level 10 give a cap of 30.
        m_characterEquipmentMaxLevel = (int)TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.character_level_equipment_rate *
            m_currentHero.level;
    }
    
    /// <summary>
    /// Looks up the equipment data row for the hero's symbol that applies at the given level, so
    /// cost loops can fetch the row for each level.
    /// </summary>
    private EquipmentData findEquipmentData(int level)
    {
        return TMonoSingleton<LogicDataManager>.Instance.EquipmentDataStorage.
            GetCurrentEquipmentData(m_currentHero.data.symbol, level);
    }
    
    private void setCurrentWeaponUIs()
    {
        // A stored level of 0 is treated as 1 for the data lookup and the stat, while the label
        // further down still shows the raw level.
        int weaponLevel = Math.Max(1, m_currentHero.weaponLevel);
        
        m_currentWeaponData = TMonoSingleton<LogicDataManager>.Instance.EquipmentDataStorage.
            GetCurrentEquipmentData(m_currentHero.data.symbol, weaponLevel);
        
        // The hard limit is the lower of the character cap and the per-symbol maximum level held
        // in EquipmentMaxLevelDict.
        int c_weaponLimitLevel = Mathf.Min(m_characterEquipmentMaxLevel, 
                                                TMonoSingleton<LogicDataManager>.Instance.EquipmentDataStorage.EquipmentMaxLevelDict[m_currentHero.data.symbol]);
        // The multi-level buttons stop at the end of the current data tier as well as at the cap,
        // so one purchase never crosses into the next tier.
        int subWeaponMaxLevel = Mathf.Min(m_characterEquipmentMaxLevel, m_currentWeaponData.end_level);
        
        CommonLogic.EnableSprite(m_imageIcon_Weapon, Resources.Load<Sprite>(string.Format("Icon/{0}", m_currentWeaponData.weapon_icon)));
        
        m_textName_Weapon.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_currentWeaponData.weapon_name);
        
        // Stat grows geometrically from the tier's start level. With weapon_status 10,
        // weapon_status_add 110, start_level 1 and level 3, the result is 10 × 1.1² = 12.1.
        double atk = m_currentWeaponData.weapon_status * Math.Pow((m_currentWeaponData.weapon_status_add * 0.01f), weaponLevel - m_currentWeaponData.start_level);
        m_textStat_Weapon.text = string.Format("{0} {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_attackpower"), CommonLogic.ConvertScalingNumber(atk));
        m_textLimitLevel_Weapon.text = string.Format("Lv.{0}", m_currentHero.weaponLevel);
        
        // At the hard limit, only the MAX marker is shown and every purchase button is hidden.
        if (m_currentHero.weaponLevel >= c_weaponLimitLevel)
        {
            m_costButton_UpgradeWeapon.gameObject.SetActive(false);
            m_imageMAX_Weapon.gameObject.SetActive(true);
            
            m_costButton_Weapon_1.gameObject.SetActive(false);
            m_costButton_Weapon_10.gameObject.SetActive(false);
            m_costButton_Weapon_100.gameObject.SetActive(false);
        }
        else if (m_currentHero.weaponLevel >= m_currentWeaponData.end_level)
        {
            // Reached the end of the current tier but not the limit. Only the upgrade button is
            // offered, priced at the next level, whose data row belongs to the next tier.
            m_imageMAX_Weapon.gameObject.SetActive(false);
            
            m_costButton_Weapon_1.gameObject.SetActive(false);
            m_costButton_Weapon_10.gameObject.SetActive(false);
            m_costButton_Weapon_100.gameObject.SetActive(false);
            
            EquipmentData nextConstraintData = findEquipmentData(m_currentHero.weaponLevel + 1);
            double weaponLevelUpCost_next = nextConstraintData.weapon_levelup_cost *
                Math.Pow(nextConstraintData.weapon_levelup_cost_add * 0.01f, m_currentHero.weaponLevel + 1 - nextConstraintData.start_level);
            m_costButton_UpgradeWeapon.SetCost(CostType.kGold, TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(EquipmentType.kWeapon, weaponLevelUpCost_next));
            
            m_costButton_UpgradeWeapon.gameObject.SetActive(true);
        }
        else
        {
            // Normal case: the +1 button is always offered here, and the multi-level buttons
            // depend on the last purchase.
            m_costButton_UpgradeWeapon.gameObject.SetActive(false);
            m_imageMAX_Weapon.gameObject.SetActive(false);
            
            // Single-level cost uses the same geometric form as the stat. With cost 100,
            // weapon_levelup_cost_add 120, start_level 1 and target level 3, it is 100 × 1.2² =
            // 144 before CalculateEquipmentCost adjusts it.
            EquipmentData nextConstraintData = findEquipmentData(m_currentHero.weaponLevel + 1);
            double weaponLevelUpCost_next = nextConstraintData.weapon_levelup_cost *
                        Math.Pow(nextConstraintData.weapon_levelup_cost_add * 0.01f, m_currentHero.weaponLevel + 1 - nextConstraintData.start_level);

            m_costButton_Weapon_1.SetName("+Lv.1");
            m_costButton_Weapon_1.SetCost(CostType.kGold, TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(EquipmentType.kWeapon, weaponLevelUpCost_next));
            m_costButton_Weapon_1.gameObject.SetActive(true);
            
            // Multi-level buttons appear only right after an equipment purchase of this same item
            // type. Otherwise they are hidden in the else branch.
            if (UICharacterView.levelUpType == UICharacterView.LevelUpType.Equipment &&
                m_levelUpType == EquipmentType.kWeapon)
            {
                // Capped by the room left in the tier. With subWeaponMaxLevel 25 and level 20, the
                // count is min(10, 5) = 5, and the loop sums the costs of levels 21 through 25.
                int levelUpCount_10 = Math.Min(10, subWeaponMaxLevel - m_currentHero.weaponLevel);
                double weaponLevelUpCost_10 = 0;
                for (int i = m_currentHero.weaponLevel + 1; i <= m_currentHero.weaponLevel + levelUpCount_10; i++)
                {
                    EquipmentData constraintData = findEquipmentData(i);
                    weaponLevelUpCost_10 += (constraintData.weapon_levelup_cost * Math.Pow(constraintData.weapon_levelup_cost_add * 0.01f, i - constraintData.start_level));
                }
                weaponLevelUpCost_10 = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(EquipmentType.kWeapon, weaponLevelUpCost_10);
                // A count of 1 would duplicate the +1 button, so the button needs more than one
                // level and enough gold for the whole sum.
                if (levelUpCount_10 > 1 &&
                    TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kGold, weaponLevelUpCost_10))
                {
                    m_costButton_Weapon_10.SetName(string.Format("+Lv.{0}", levelUpCount_10));
                    m_costButton_Weapon_10.SetCost(CostType.kGold, weaponLevelUpCost_10);
                    m_costButton_Weapon_10.gameObject.SetActive(true);
                }
                else
                {
                    m_costButton_Weapon_10.gameObject.SetActive(false);
                }

                // Same summation as the +10 button, but only shown when more than ten levels fit,
                // so it never repeats what +10 offers.
                int levelUpCount_100 = Math.Min(100, subWeaponMaxLevel - m_currentHero.weaponLevel);
                double weaponLevelUpCost_100 = 0;
                for (int i = m_currentHero.weaponLevel + 1; i <= m_currentHero.weaponLevel + levelUpCount_100; i++)
                {
                    EquipmentData constraintData = findEquipmentData(i);
                    weaponLevelUpCost_100 += (constraintData.weapon_levelup_cost * Math.Pow(constraintData.weapon_levelup_cost_add * 0.01f, i - constraintData.start_level));
                }
                weaponLevelUpCost_100 = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(EquipmentType.kWeapon, weaponLevelUpCost_100);
                if (levelUpCount_100 > 10 &&
                    TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kGold, weaponLevelUpCost_100))
                {
                    m_costButton_Weapon_100.SetName(string.Format("+Lv.{0}", levelUpCount_100));
                    m_costButton_Weapon_100.SetCost(CostType.kGold, weaponLevelUpCost_100);
                    m_costButton_Weapon_100.gameObject.SetActive(true);
                }
                else
                {
                    m_costButton_Weapon_100.gameObject.SetActive(false);
                }
                
                // Restarts the three-second timer that hides the multi-level buttons.
                autoCloseMultiLevelUpButtons();
            }
            else
            {
                m_costButton_Weapon_10.gameObject.SetActive(false);
                m_costButton_Weapon_100.gameObject.SetActive(false);
            }
        }
    }
    
    private void setCurrentArmorUIs()
    {
        // Mirrors the weapon refresh, using the same per-symbol maximum and character cap for the
        // hard limit.
        int c_armorLimitLevel = Mathf.Min(m_characterEquipmentMaxLevel, 
                                                TMonoSingleton<LogicDataManager>.Instance.EquipmentDataStorage.EquipmentMaxLevelDict[m_currentHero.data.symbol]);
        
        // A level of 0 is treated as 1 for the lookup and stat, as on the weapon side.
        int armorLevel = Math.Max(1, m_currentHero.armorLevel);
        
        m_currentArmorData = TMonoSingleton<LogicDataManager>.Instance.EquipmentDataStorage.
            GetCurrentEquipmentData(m_currentHero.data.symbol, armorLevel);
        
        int subArmorMaxLevel = Mathf.Min(m_characterEquipmentMaxLevel, m_currentArmorData.end_level);
        
        CommonLogic.EnableSprite(m_imageIcon_Armor, Resources.Load<Sprite>(string.Format("Icon/{0}", m_currentArmorData.armor_icon)));
        m_textName_Armor.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_currentArmorData.armor_name);
        
        // Same geometric growth as the weapon stat, using the armor columns, and labelled with the
        // "ui_health" string.
        double def = m_currentArmorData.armor_status * Math.Pow((m_currentArmorData.armor_status_add * 0.01f), armorLevel - m_currentArmorData.start_level);
        m_textStat_Armor.text = string.Format("{0} {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_health"), CommonLogic.ConvertScalingNumber(def));
        m_textLimitLevel_Armor.text = string.Format("Lv.{0}", m_currentHero.armorLevel);
        
        // At the hard limit, only the MAX marker remains visible.
        if (m_currentHero.armorLevel >= c_armorLimitLevel)
        {
            m_imageMAX_Armor.gameObject.SetActive(true);
            
            m_costButton_UpgradeArmor.gameObject.SetActive(false);
            m_costButton_Armor_1.gameObject.SetActive(false);
            m_costButton_Armor_10.gameObject.SetActive(false);
            m_costButton_Armor_100.gameObject.SetActive(false);
        }
        else if (m_currentHero.armorLevel >= m_currentArmorData.end_level)
        {
            // End of the current tier: only the upgrade button is shown, priced from the next
            // level's data row.
            m_imageMAX_Armor.gameObject.SetActive(false);
            
            m_costButton_Armor_1.gameObject.SetActive(false);
            m_costButton_Armor_10.gameObject.SetActive(false);
            m_costButton_Armor_100.gameObject.SetActive(false);
            
            EquipmentData nextConstraintData = findEquipmentData(m_currentHero.armorLevel + 1);
            double weaponLevelUpCost_next = nextConstraintData.armor_levelup_cost * Math.Pow(nextConstraintData.armor_levelup_cost_add * 0.01f, m_currentHero.armorLevel + 1 - nextConstraintData.start_level);
            m_costButton_UpgradeArmor.SetCost(CostType.kGold, TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(EquipmentType.kArmor, weaponLevelUpCost_next));
            
            m_costButton_UpgradeArmor.gameObject.SetActive(true);
        }
        else
        {
            // Normal case: the +1 button is shown with the single next-level cost.
            m_imageMAX_Armor.gameObject.SetActive(false);
            
            m_costButton_UpgradeArmor.gameObject.SetActive(false);

            EquipmentData nextConstraintData = findEquipmentData(m_currentHero.armorLevel + 1);
            double armorLevelUpCost = nextConstraintData.armor_levelup_cost *
                        Math.Pow(nextConstraintData.armor_levelup_cost_add * 0.01f, m_currentHero.armorLevel + 1 - nextConstraintData.start_level);

            m_costButton_Armor_1.SetName("+Lv.1");
            m_costButton_Armor_1.SetCost(CostType.kGold, TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(EquipmentType.kArmor, armorLevelUpCost));
            m_costButton_Armor_1.gameObject.SetActive(true);

            // Shown only when the last purchase was an armor level-up.
            if (UICharacterView.levelUpType == UICharacterView.LevelUpType.Equipment &&
                m_levelUpType == EquipmentType.kArmor)
            {
                // Capped by the room left in the tier. With subArmorMaxLevel 12 and level 10, the
                // count is 2, and the button shows "+Lv.2" if affordable.
                int levelUpCount_10 = Math.Min(10, subArmorMaxLevel - m_currentHero.armorLevel);
                double armorLevelUpCost_10 = 0;
                for (int i = m_currentHero.armorLevel + 1; i <= m_currentHero.armorLevel + levelUpCount_10; i++)
                {
                    EquipmentData constraintData = findEquipmentData(i);
                    armorLevelUpCost_10 += (constraintData.armor_levelup_cost * Math.Pow(constraintData.armor_levelup_cost_add * 0.01f, i - constraintData.start_level));
                }
                armorLevelUpCost_10 = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(EquipmentType.kArmor, armorLevelUpCost_10);
                if (levelUpCount_10 > 1 &&
                    TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kGold, armorLevelUpCost_10))
                {
                    m_costButton_Armor_10.SetName(string.Format("+Lv.{0}", levelUpCount_10));
                    m_costButton_Armor_10.SetCost(CostType.kGold, armorLevelUpCost_10);
                    m_costButton_Armor_10.gameObject.SetActive(true);
                }
                else
                {
                    m_costButton_Armor_10.gameObject.SetActive(false);
                }

                // Needs more than ten levels of room, so this button only appears when it offers
                // more than +10.
                int levelUpCount_100 = Math.Min(100, subArmorMaxLevel - m_currentHero.armorLevel);
                double armorLevelUpCost_100 = 0;
                for (int i = m_currentHero.armorLevel + 1; i <= m_currentHero.armorLevel + levelUpCount_100; i++)
                {
                    EquipmentData constraintData = findEquipmentData(i);
                    armorLevelUpCost_100 += (constraintData.armor_levelup_cost * Math.Pow(constraintData.armor_levelup_cost_add * 0.01f, i - constraintData.start_level));
                }
                armorLevelUpCost_100 = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(EquipmentType.kArmor, armorLevelUpCost_100);
                if (levelUpCount_100 > 10 &&
                    TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kGold, armorLevelUpCost_100))
                {
                    m_costButton_Armor_100.SetName(string.Format("+Lv.{0}", levelUpCount_100));
                    m_costButton_Armor_100.SetCost(CostType.kGold, armorLevelUpCost_100);
                    m_costButton_Armor_100.gameObject.SetActive(true);
                }
                else
                {
                    m_costButton_Armor_100.gameObject.SetActive(false);
                }
                
                autoCloseMultiLevelUpButtons();
            }
            else
            {
                m_costButton_Armor_10.gameObject.SetActive(false);
                m_costButton_Armor_100.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Stopping by name before starting means repeated purchases reset the countdown instead of
    /// running several timers at once.
    /// </summary>
    private void autoCloseMultiLevelUpButtons()
    {
        // Unity's string overload stops only coroutines that were started with the same string,
        // which is why StartCoroutine below also uses the name.
        StopCoroutine("autoCloseButtons");
        StartCoroutine("autoCloseButtons");
    }
    
    /// <summary>
    /// Hides every multi-level button for both items, whichever item triggered it. A later refresh
    /// can show them again.
    /// </summary>
    private IEnumerator autoCloseButtons()
    {
        yield return new WaitForSeconds(3f);
        
        m_costButton_Weapon_10.gameObject.SetActive(false);
        m_costButton_Weapon_100.gameObject.SetActive(false);
        m_costButton_Armor_10.gameObject.SetActive(false);
        m_costButton_Armor_100.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sums the per-level cost for levels currentLevel+1 through currentLevel+addLevel. It then
    /// passes the total once through CalculateEquipmentCost. If addLevel is zero or less, the loop
    /// does not run and the sum stays 0.
    /// </summary>
    private double calculateEquipmentLevelUpCost(EquipmentType type, int currentLevel, int addLevel)
    {
        EquipmentData currentEquipmentData = findEquipmentData(currentLevel);

        double levelUpCost = 0;
        int targetLevel = currentLevel + addLevel;
        // Weapon and armor use different cost columns but the same geometric formula as the button
        // prices, so the charged amount matches the displayed one.
        if (type == EquipmentType.kWeapon)
        {
            for (int i = currentLevel + 1; i <= targetLevel; ++i)
            {
                EquipmentData nextEquipmentData = findEquipmentData(i);
                levelUpCost += (nextEquipmentData.weapon_levelup_cost *
                                Math.Pow(nextEquipmentData.weapon_levelup_cost_add * 0.01f, i - nextEquipmentData.start_level));
            }
        }
        else
        {
            for (int i = currentLevel + 1; i <= targetLevel; ++i)
            {
                EquipmentData nextEquipmentData = findEquipmentData(i);
                levelUpCost += (nextEquipmentData.armor_levelup_cost *
                                Math.Pow(nextEquipmentData.armor_levelup_cost_add * 0.01f, i - nextEquipmentData.start_level));
            }
        }
        // The adjustment is applied to the total, as in the button price code, and not to each
        // level separately.
        levelUpCost = TMonoSingleton<UserManager>.Instance.userPlayer.CalculateEquipmentCost(type, levelUpCost);

        return levelUpCost;
    }

    /// <summary>
    /// Handles the tier-crossing upgrade button, which buys exactly one level, like the +1 button.
    /// </summary>
    private void Upgrade_Weapon()
    {
        if (levelUpEquipment(EquipmentType.kWeapon, 1))
        {
            playLevelUpEffect(m_imageIcon_Weapon.gameObject);
        }
    }

    private void Upgrade_Armor()
    {
        if (levelUpEquipment(EquipmentType.kArmor, 1))
        {
            playLevelUpEffect(m_imageIcon_Armor.gameObject);
        }
    }

    /// <summary>
    /// Buys one weapon level. The effect plays only if the purchase succeeded.
    /// </summary>
    private void LevelUp_Weapon_1()
    {
        if (levelUpEquipment(EquipmentType.kWeapon, 1))
        {
            playLevelUpEffect(m_imageIcon_Weapon.gameObject);
        }
    }

    // return : 실패했으면 false
    private bool levelUpEquipment(EquipmentType equipmentType, int addLevel)
    {
        // The cost is computed from the hero's stored level, so a level of 0 starts the sum at
        // level 1.
        double amount =
            calculateEquipmentLevelUpCost(equipmentType, equipmentType == EquipmentType.kWeapon ? m_currentHero.weaponLevel : m_currentHero.armorLevel, addLevel);
        // If gold is short, nothing changes and the not-enough tooltip plays instead.
        if (TMonoSingleton<UserManager>.Instance.IsEnoughCost(CostType.kGold, amount))
        {
            // Recording the purchase type here is what lets the next refresh show this item's
            // multi-level buttons.
            UICharacterView.levelUpType = UICharacterView.LevelUpType.Equipment;
            m_levelUpType = equipmentType;
            
            // Gold is taken by adding a negative amount.
            TMonoSingleton<UserManager>.Instance.AddCost(CostType.kGold, -amount);
            
            if (equipmentType == EquipmentType.kWeapon)
            {
                m_currentHero.WeaponLevelUp(addLevel);
            }
            else
            {
                m_currentHero.ArmorLevelUp(addLevel);
            }

            // The player's equipment entry is levelled if present. Otherwise a new one is created
            // for the hero's symbol at addLevel.
            Equipment equipment = TMonoSingleton<UserManager>.Instance.userPlayer.userEquipment.equipments[equipmentType];
            if (equipment != null)
            {
                TMonoSingleton<UserManager>.Instance.userPlayer.LevelUpEquipment(equipmentType, addLevel);
            }
            else
            {
                equipment = new Equipment(equipmentType, m_currentHero.data.symbol, addLevel);
                TMonoSingleton<UserManager>.Instance.userPlayer.ChangeEquipment(equipmentType, equipment);
            }

            // Records the spend with the level count in its description.
            logCurrency(CostType.kGold, amount, addLevel);

            // Daily mission progress counts levels gained, not purchases, so a +10 purchase adds
            // 10.
            MissionGoalType missionGoalType = equipmentType == EquipmentType.kWeapon ? MissionGoalType.kWeaponLevelUp : MissionGoalType.kArmorLevelUp;
            TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(missionGoalType, addLevel);
            
            // Called after every state change above, so whatever it refreshes sees the new levels
            // and gold.
            m_resetView(false);

            return true;
        }
        
        // Failure path: shows the not-enough-gold message and reports false, so callers skip the
        // effect.
        TooltipTextComponent.PlayCostNotEnoughMessage(CostType.kGold);
        return false;
    }

    private void LevelUp_Weapon_10()
    {
        // Same bound and count as the label built during refresh, so the purchase buys exactly the
        // levels the button showed.
        int weaponMaxLevel = Mathf.Min(m_characterEquipmentMaxLevel, m_currentWeaponData.end_level);
        // For example, a tier end of 25 and a current level of 18 give min(7, 10) = 7 levels.
        int addLevel = Math.Min(weaponMaxLevel - m_currentHero.weaponLevel, 10);
        if (levelUpEquipment(EquipmentType.kWeapon, addLevel))
        {
            playLevelUpEffect(m_imageIcon_Weapon.gameObject);
        }
    }

    /// <summary>
    /// Like the +10 handler, but with up to 100 levels inside the current tier.
    /// </summary>
    private void LevelUp_Weapon_100()
    {
        int weaponMaxLevel = Mathf.Min(m_characterEquipmentMaxLevel, m_currentWeaponData.end_level);
        int addLevel = Math.Min(weaponMaxLevel - m_currentHero.weaponLevel, 100);
        if (levelUpEquipment(EquipmentType.kWeapon, addLevel))
        {
            playLevelUpEffect(m_imageIcon_Weapon.gameObject);
        }
    }
    
    /// <summary>
    /// Buys one armor level, with the effect on success.
    /// </summary>
    private void LevelUp_Armor_1()
    {
        if (levelUpEquipment(EquipmentType.kArmor, 1))
        {
            playLevelUpEffect(m_imageIcon_Armor.gameObject);
        }
    }

    /// <summary>
    /// Armor counterpart of the +10 weapon handler, bounded by the cached armor tier end and the
    /// character cap.
    /// </summary>
    private void LevelUp_Armor_10()
    {
        int armorMaxLevel = Mathf.Min(m_characterEquipmentMaxLevel, m_currentArmorData.end_level);
        int addLevel = Math.Min(armorMaxLevel - m_currentHero.armorLevel, 10);
        if (levelUpEquipment(EquipmentType.kArmor, addLevel))
        {
            playLevelUpEffect(m_imageIcon_Armor.gameObject);
        }
    }

    /// <summary>
    /// Armor counterpart of the +100 weapon handler.
    /// </summary>
    private void LevelUp_Armor_100()
    {
        int armorMaxLevel = Mathf.Min(m_characterEquipmentMaxLevel, m_currentArmorData.end_level);
        int addLevel = Math.Min(armorMaxLevel - m_currentHero.armorLevel, 100);
        if (levelUpEquipment(EquipmentType.kArmor, addLevel))
        {
            playLevelUpEffect(m_imageIcon_Armor.gameObject);
        }
    }

    /// <summary>
    /// Builds a ConsumeCostData record of the spend and passes it to ChangeCost.
    /// </summary>
    private void logCurrency(CostType type, double cost, int addLevel)
    {
        ConsumeCostData costData = default(ConsumeCostData);
        costData.type = type;
        // The record stores the spend as a negative value, matching the sign passed to AddCost.
        costData.cost = -cost;
        costData.description = string.Format("장비 레벨업 [{0}]", addLevel);
        TMonoSingleton<UserManager>.Instance.ChangeCost(costData);
    }

    /// <summary>
    /// Plays the level-up sound and attaches the level-up effect to the given icon.
    /// </summary>
    private void playLevelUpEffect(GameObject cell)
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.feverSet), null, 1f);

        EffectFunc levelUpEffect = TMonoSingleton<EffectManager>.Instance.GetEffect(EffectType.LvUp_effect);
        // Parenting the effect to the icon and zeroing its local position centres it on the icon
        // that was upgraded.
        levelUpEffect.transform.SetParent(cell.transform);
        levelUpEffect.transform.localPosition = Vector3.zero;
        levelUpEffect.Play();
    }
}
