/*
 * Shows a read-only detail view of one pet at a chosen grade and level. SetPet loads the portrait,
 * grade, symbol and border art, resets the level to 1 and redraws. ChangeLevel later swaps the
 * level and redraws again. Both paths end in updateLevelUI, which fills the name, level, attack
 * and health text and sets up one passive cell per grade from the stored PetData and grade. SetPet
 * must run before ChangeLevel or the creature button, since they read m_petData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UICollectionPopupPetDetailPopup : UIPopupBase {
    [SerializeField] private List<UIPassiveCell> m_passiveCells;
    [SerializeField] private Image m_imagePortrait;
    [SerializeField] private Image m_imageGrade;
    [SerializeField] private List<Sprite> m_spriteListGrade;
    [SerializeField] private Image m_imageBorder;
    [SerializeField] private List<Sprite> m_spriteListBorder;
    [SerializeField] private Image m_imageSymbol;
    [SerializeField] private List<Sprite> m_spriteListSymbol;
    [SerializeField] private Text m_textName;
    [SerializeField] private Text m_textLevel;
    [SerializeField] private Text m_textAttack;
    [SerializeField] private Text m_textHealth;
    [SerializeField] private Button m_buttonCreature;
    private int m_minimumLevel;
    private int m_maximumLevel;
    /// <summary>
    /// Level fed into the stat formulas; at 1 the exponent is 0, so the base stats are shown
    /// unchanged.
    /// </summary>
    private int m_currentLevel = 1;
    private int m_grade;
    private PetData m_petData;

    public override UIPopupType GetPopupType() { return UIPopupType.kCollectionPetDetail; }

    public override void DisablePopup() {
        base.DisablePopup();
    }

    public void Display(bool display) {
        gameObject.SetActive(display);
    }

    public void SetPet(PetData data, int grade) {
        m_petData = data;
        m_grade = grade;
        m_currentLevel = 1;
        m_minimumLevel = m_currentLevel;
        // gradeData is indexed by the grade number itself, while the sprite lists below use grade
        // - 1, so grade 1 reads gradeData[1] and m_spriteListGrade[0].
        m_maximumLevel = data.gradeData[grade].max_level;
        CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", data.portrait)), false);
        CommonLogic.EnableSprite(m_imageGrade, m_spriteListGrade[grade - 1], true);
        CommonLogic.EnableSprite(m_imageSymbol, m_spriteListSymbol[data.symbol - 1], false);
        // Grades 6 and above get a larger square frame: 145 units instead of 130.
        float borderSize = grade < 6 ? 130.0f : 145.0f;
        CommonLogic.EnableSprite(m_imageBorder, m_spriteListBorder[grade - 1], borderSize, borderSize);
        updateLevelUI();
        m_buttonCreature.gameObject.SetActive(true);
    }

    public void OnClickCloseButton() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent(0);
    }

    /// <summary>
    /// Stores the level exactly as given and redraws; no clamping to the grade's level range
    /// happens here.
    /// </summary>
    public void ChangeLevel(int level) {
        m_currentLevel = level;
        updateLevelUI();
    }

    private void updateLevelUI() {
        m_textAttack.text = string.Format("{0} {1}",
        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_attackpower"),
        CommonLogic.ConvertScalingNumber(calculateAttack()));
        m_textHealth.text = string.Format("{0} {1}",
        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_health"),
        CommonLogic.ConvertScalingNumber(calculateHealth()));
        m_textLevel.text = string.Format("Lv.{0}", m_currentLevel);
        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(m_petData.name);

        // Passives are drawn at their own max_level only when the pet level equals the grade's
        // max_level; at any other level they are drawn at level 1.
        bool isMaxLevel = m_currentLevel == m_maximumLevel;
        for (int i = 0; i < m_passiveCells.Count; i++) {
            // Cell i shows the passive unlocked at grade i + 1, so cell 0 reads gradeData[1].
            // Cells past the pet's max_grade are hidden, and so are grades whose passive id is 0.
            if (i < m_petData.max_grade) {
                int passive = m_petData.gradeData[i + 1].passive;
                if (passive != 0) {
                    PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[passive];
                    m_passiveCells[i].SetPassiveData(passiveData, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passiveData.name), isMaxLevel ? passiveData.max_level : 1, m_grade, i + 1, false);
                    m_passiveCells[i].gameObject.SetActive(true);
                }
                else {
                    m_passiveCells[i].gameObject.SetActive(false);
                }
            }
            else {
                m_passiveCells[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Base attack multiplied by compounded per-level growth, where attack_add is a percentage. For
    /// example, attack 100 with attack_add 110 at level 3 gives 100 × 1.1² = 121.
    /// </summary>
    private double calculateAttack() {
        return m_petData.gradeData[m_grade].attack * Math.Pow(m_petData.gradeData[m_grade].attack_add * 0.01, m_currentLevel - 1);
    }

    /// <summary>
    /// Same compounding as calculateAttack, using hp and hp_add; at level 1 the result is just hp.
    /// </summary>
    private double calculateHealth() {
        return m_petData.gradeData[m_grade].hp * Math.Pow(m_petData.gradeData[m_grade].hp_add * 0.01, m_currentLevel - 1);
    }

    /// <summary>
    /// Opens the model popup for the pet data stored by SetPet.
    /// </summary>
    public void OnClickCreatureButton() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayPetModelPopup(m_petData);
    }
}
