/*
 * Plays a reveal sequence after a summon or an egg hatch, then shows what came out. Each DrawPopup
 * overload shuffles the results, fills either the single large cell or the grid, sets up a retry
 * path, turns on one intro effect view and restarts the EffectTimer coroutine. The retry path is a
 * paid cost button for store summons or a re-incubate button for eggs. EffectTimer waits, reveals
 * the result view and then hides the effect, and the skip button jumps straight to the result.
 * Tapping a pet cell looks up m_pets, so m_pets must hold the list that was last drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIGachaResultPopup : UIPopupBase {
    /// <summary>
    /// Grid used for results with more than one item; any results beyond its count are not shown.
    /// </summary>
    [SerializeField] private List<UIGachaResultCell> m_cells;
    /// <summary>
    /// Large cell used when exactly one item comes out.
    /// </summary>
    [SerializeField] private UIGachaResultCell m_cell;
    [SerializeField] private GameObject m_objectCellsParent;
    [SerializeField] private GameObject m_objectResultView;
    [SerializeField] private GameObject m_objectEffectView;
    [SerializeField] private GameObject m_objectPremiumEffectView;
    [SerializeField] private CostButton m_costButton;
    [SerializeField] private Button m_retryButton;
    [SerializeField] private Text m_textRetryButton;
    [SerializeField] private Text m_textResultName;
    [SerializeField] private Text m_textResultATK;
    [SerializeField] private Text m_textResultHP;
    [SerializeField] private GameObject m_objectResultStats;
    [SerializeField] private Image m_imageNormalGachaEffectEgg;
    /// <summary>
    /// Highest grade among the drawn pets. A value of 4 or more selects the premium effect, and the
    /// same value later decides which effect view EffectTimer hides.
    /// </summary>
    private int m_highGrade;
    private List<Pet> m_pets;
    private List<Treasure> m_treasures;
    /// <summary>
    /// Set only by the egg overload; OnClickReIncubationButton does nothing while it is null.
    /// </summary>
    private Action<Pet> m_reIncubation;
    private Pet m_egg;
    [SerializeField] private GameObject m_objectSkipButton;
    private int m_skipButtonClickCount;
    /// <summary>
    /// Seconds of unscaled time before the result view appears. m_effectOffTime counts from the
    /// same start until the effect view is hidden, so the second wait is the difference between the
    /// two.
    /// </summary>
    [SerializeField] private float m_effectPlayTime = 2.0f;
    [SerializeField] private float m_effectOffTime = 2.0f;

    public override UIPopupType GetPopupType() { return UIPopupType.kGachaResult; }

    public void DrawPopup(List<Pet> pets, int summonId, Action<int> retry) {
        // The cells are filled from the same list that is stored in m_pets, so the index a cell
        // reports maps straight to pets[index].
        CommonLogic.Shuffle(pets);
        m_pets = pets;
        m_highGrade = 0;
        m_retryButton.gameObject.SetActive(false);
        StoreSummonData storeSummonData = TMonoSingleton<LogicDataManager>.Instance.StoreSummonDataStorage.StoreSummonDataDict[summonId];
        // Free summons (free_able == 1) hide the cost button, so no retry is offered. Otherwise
        // pressing it calls retry with the same summon id and then reports button 0.
        if (storeSummonData.free_able != 1) {
            m_costButton.SetCost((CostType)storeSummonData.cost_type, storeSummonData.cost_value);
            m_costButton.SetButton(() => {
                retry(summonId);
                buttonClickEvent(0);
            });
            m_costButton.gameObject.SetActive(true);
        }
        else {
            m_costButton.gameObject.SetActive(false);
        }

        // The effect shows the summon entry's own icon, loaded by name from Icon/.
        CommonLogic.EnableSprite(m_imageNormalGachaEffectEgg, Resources.Load<Sprite>(string.Format("Icon/{0}", storeSummonData.icon)), false);

        // All three views start hidden; one effect view is turned back on below, once the top
        // grade is known.
        m_objectPremiumEffectView.gameObject.SetActive(false);
        m_objectEffectView.gameObject.SetActive(false);
        m_objectResultView.gameObject.SetActive(false);

        // A single result gets the large cell plus level and name text, and stats are added only
        // for real pets. Zero results fall into the grid branch, where every cell is hidden.
        if (pets.Count == 1) {
            m_cell.SetPet(pets[0]);
            m_cell.SetIndex(0, onClickPetCell);
            m_objectCellsParent.gameObject.SetActive(false);
            m_cell.gameObject.SetActive(true);
            m_textResultName.text = string.Format("Lv.{0} {1}", pets[0].level,
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(pets[0].data.name));
            m_textResultName.gameObject.SetActive(true);

            if (pets[0].petType == PetType.kPet) {
                m_textResultATK.text = string.Format("{0} {1}",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_attackpower"),
                CommonLogic.ConvertScalingNumber(pets[0].TotalAttack));
                m_textResultHP.text = string.Format("{0} {1}",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_health"),
                CommonLogic.ConvertScalingNumber(pets[0].TotalHP));
                m_objectResultStats.SetActive(true);
            }
            else {
                m_objectResultStats.SetActive(false);
            }
        }
        else {
            // Grid mode: cell i shows pets[i], and cells without a result are hidden.
            for (int i = 0; i < m_cells.Count; i++) {
                if (i < pets.Count) {
                    m_cells[i].SetPet(pets[i]);
                    m_cells[i].SetIndex(i, onClickPetCell);
                    m_cells[i].gameObject.SetActive(true);
                }
                else {
                    m_cells[i].gameObject.SetActive(false);
                }
            }
            m_objectCellsParent.gameObject.SetActive(true);
            m_cell.gameObject.SetActive(false);
            m_textResultName.gameObject.SetActive(false);
            m_objectResultStats.SetActive(false);
        }

        // For example, grades 2, 5 and 3 give m_highGrade 5, which picks the premium effect. An
        // empty list leaves it at 0 and the normal effect.
        for (int i = 0; i < pets.Count; i++) {
            m_highGrade = Mathf.Max(m_highGrade, pets[i].grade);
        }

        if (m_highGrade >= 4) {
            m_objectPremiumEffectView.gameObject.SetActive(true);
        }
        else {
            m_objectEffectView.gameObject.SetActive(true);
        }

        // Stopping by name first keeps an earlier run from carrying on and toggling views in the
        // middle of the new sequence.
        StopCoroutine("EffectTimer");
        StartCoroutine("EffectTimer");
    }

    /// <summary>
    /// Relies on the egg overload having set m_egg. The callback fires only while eggs remain, but
    /// the popup still reports button 0 when none do.
    /// </summary>
    public void OnClickReIncubationButton() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        if (m_reIncubation != null) {
            if (m_egg.count > 0) {
                m_reIncubation(m_egg);
            }
            buttonClickEvent(0);
        }
    }

    /// <summary>
    /// Egg hatching variant: the cost button is hidden, and the retry path is the incubator button
    /// instead, stored together with the egg for OnClickReIncubationButton.
    /// </summary>
    public void DrawPopup(List<Pet> pets, Pet egg, Action<Pet> reIncubation) {
        CommonLogic.Shuffle(pets);
        m_pets = pets;
        m_highGrade = 0;
        m_reIncubation = reIncubation;
        m_egg = egg;
        m_costButton.gameObject.SetActive(false);

        m_objectPremiumEffectView.gameObject.SetActive(false);
        m_objectEffectView.gameObject.SetActive(false);
        m_objectResultView.gameObject.SetActive(false);

        // The effect shows the egg's own portrait rather than a store icon.
        CommonLogic.EnableSprite(m_imageNormalGachaEffectEgg, Resources.Load<Sprite>(string.Format("Icon/{0}", egg.data.portrait)), false);
        if (egg.count > 0) {
            // The label is the localized incubator text with the remaining count on a second line;
            // for example, a count of 3 adds "(3)" below. With no eggs left the button is hidden.
            m_textRetryButton.text = string.Format("{0}\n({1})",
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_incubator"), egg.count);
            m_retryButton.gameObject.SetActive(true);
        }
        else {
            m_retryButton.gameObject.SetActive(false);
        }
        if (pets.Count == 1) {
            m_cell.SetPet(pets[0]);
            m_cell.SetIndex(0, onClickPetCell);
            m_objectCellsParent.gameObject.SetActive(false);
            m_cell.gameObject.SetActive(true);
            m_textResultName.text = string.Format("Lv.{0} {1}", pets[0].level,
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(pets[0].data.name));
            m_textResultName.gameObject.SetActive(true);

            if (pets[0].petType == PetType.kPet) {
                m_textResultATK.text = string.Format("{0} {1}",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_attackpower"),
                CommonLogic.ConvertScalingNumber(pets[0].TotalAttack));
                m_textResultHP.text = string.Format("{0} {1}",
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_health"),
                CommonLogic.ConvertScalingNumber(pets[0].TotalHP));
                m_objectResultStats.SetActive(true);
            }
            else {
                m_objectResultStats.SetActive(false);
            }
        }
        else {
            for (int i = 0; i < m_cells.Count; i++) {
                if (i < pets.Count) {
                    m_cells[i].SetPet(pets[i]);
                    m_cells[i].SetIndex(i, onClickPetCell);
                    m_cells[i].gameObject.SetActive(true);
                }
                else {
                    m_cells[i].gameObject.SetActive(false);
                }
            }
            m_objectCellsParent.gameObject.SetActive(true);
            m_cell.gameObject.SetActive(false);
            m_textResultName.gameObject.SetActive(false);
            m_objectResultStats.SetActive(false);
        }

        for (int i = 0; i < pets.Count; i++) {
            m_highGrade = Mathf.Max(m_highGrade, pets[i].grade);
        }

        if (m_highGrade >= 4) {
            m_objectPremiumEffectView.gameObject.SetActive(true);
        }
        else {
            m_objectEffectView.gameObject.SetActive(true);
        }

        StopCoroutine("EffectTimer");
        StartCoroutine("EffectTimer");
    }

    /// <summary>
    /// Treasure variant: the cost button is always configured but shown only for paid summons,
    /// cells get no click callback, and m_highGrade stays 0.
    /// </summary>
    public void DrawPopup(List<Treasure> treasures, int summonId, Action<int> retry) {
        CommonLogic.Shuffle(treasures);
        m_treasures = treasures;
        m_highGrade = 0;
        m_retryButton.gameObject.SetActive(false);
        StoreSummonData storeSummonData = TMonoSingleton<LogicDataManager>.Instance.StoreSummonDataStorage.StoreSummonDataDict[summonId];
        m_costButton.SetCost((CostType)storeSummonData.cost_type, storeSummonData.cost_value);
        m_costButton.SetButton(() => {
            retry.Invoke(summonId);
            buttonClickEvent(0);
        });
        m_costButton.gameObject.SetActive(storeSummonData.free_able != 1);
        m_objectPremiumEffectView.gameObject.SetActive(false);
        m_objectEffectView.gameObject.SetActive(false);
        m_objectResultView.gameObject.SetActive(false);

        CommonLogic.EnableSprite(m_imageNormalGachaEffectEgg, Resources.Load<Sprite>(string.Format("Icon/{0}", storeSummonData.icon)), false);

        if (treasures.Count == 1) {
            m_cell.SetTreasure(treasures[0]);
            // A null handler makes the cell ignore taps, so tapping a treasure result does
            // nothing.
            m_cell.SetIndex(0, null);
            m_objectCellsParent.gameObject.SetActive(false);
            m_cell.gameObject.SetActive(true);
            m_textResultName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(treasures[0].data.name);
            m_textResultName.gameObject.SetActive(true);

            m_objectResultStats.SetActive(false);
        }
        else {
            for (int i = 0; i < m_cells.Count; i++) {
                if (i < treasures.Count) {
                    m_cells[i].SetTreasure(treasures[i]);
                    m_cells[i].SetIndex(i, null);
                    m_cells[i].gameObject.SetActive(true);
                }
                else {
                    m_cells[i].gameObject.SetActive(false);
                }
            }
            m_objectCellsParent.gameObject.SetActive(true);
            m_cell.gameObject.SetActive(false);
            m_textResultName.gameObject.SetActive(false);
            m_objectResultStats.SetActive(false);
        }

        // Treasures always use the normal effect view, and EffectTimer hides that same view
        // because m_highGrade is 0.
        m_objectEffectView.gameObject.SetActive(true);

        StopCoroutine("EffectTimer");
        StartCoroutine("EffectTimer");
    }

    /// <summary>
    /// The count starts at 0 and is incremented first, so the first tap already reaches the
    /// threshold of 1 and skips.
    /// </summary>
    public void OnClickSkipButton() {
        m_skipButtonClickCount++;
        if (m_skipButtonClickCount >= 1) {
            skipEffect();
            m_objectSkipButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops the timer and hides both effect views so neither lingers when the reveal is cut short,
    /// then shows the result view.
    /// </summary>
    private void skipEffect() {
        StopCoroutine("EffectTimer");
        m_objectPremiumEffectView.gameObject.SetActive(false);
        m_objectEffectView.gameObject.SetActive(false);
        m_objectResultView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs on unscaled time, so the sequence still advances when Time.timeScale is 0. With the
    /// defaults of 2 and 2 seconds, the result appears after 2 seconds and the second wait is 0, so
    /// the effect hides in the same frame. Raising m_effectOffTime to 3 would keep the effect over
    /// the result for one more second.
    /// </summary>
    private IEnumerator EffectTimer() {
        m_objectSkipButton.gameObject.SetActive(true);
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.fx_active_drain));
        float delay = m_effectPlayTime;

        while (delay > 0.0f) {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }
        m_objectSkipButton.gameObject.SetActive(false);
        m_objectResultView.gameObject.SetActive(true);

        delay = m_effectOffTime - m_effectPlayTime;
        while (delay > 0.0f) {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }
        // Hides whichever effect view DrawPopup turned on, chosen by the same grade-4 threshold.
        if (m_highGrade >= 4) {
            m_objectPremiumEffectView.gameObject.SetActive(false);
        }
        else {
            m_objectEffectView.gameObject.SetActive(false);
        }
    }

    public void OnClickOkayButton() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        buttonClickEvent(0);
    }

    /// <summary>
    /// Only real pets open the detail popup, at their drawn grade; other pet types just play the
    /// sound. The index is the one passed to SetIndex, which matches the position in m_pets.
    /// </summary>
    private void onClickPetCell(int index) {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        if (m_pets[index].petType == PetType.kPet) {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayCollectionPetDetailPopup(m_pets[index].data, m_pets[index].grade);
        }
    }
}
