/*
 * Shows a price on a button (currency icon, scaled amount and a label) and dims the button when
 * the player cannot afford it. SetCost stores the cost type and amount, then checkEnableButton
 * tests them against UserManager. The CostChanged subscription made in OnEnable repeats that test
 * whenever the same currency changes. Dimming only changes the alpha of a CanvasGroup that the
 * component adds to itself; clicks are blocked only through SetInteractable. Display can show the
 * button and hide it again after a few seconds of real time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;

[RequireComponent(typeof(Button))]
public class CostButton : MonoBehaviour
{
    [SerializeField] private Button m_button;
    [SerializeField] private Text m_textName;
    [SerializeField] private Text m_textCost;
    [SerializeField] private Image m_imageCost;
    /// <summary>
    /// Indexed by (int)CostType - 1 for types 1 through kFacebook, so the list needs at least
    /// (int)CostType.kFacebook entries.
    /// </summary>
    [SerializeField] private List<Sprite> m_spriteListCost;
    [SerializeField] private Sprite m_spriteReviveTicket;

    private CanvasGroup m_canvasGroup;
    private Action m_onClick;
    private CostType m_type = CostType.kNone;
    private double m_cost = 0;
    /// <summary>
    /// Stays false until the first SetCost. While false, checkEnableButton shows full alpha instead
    /// of testing the cost.
    /// </summary>
    private bool isEnabled = false;
    private bool m_checkCurrentCurrency = true;
    private float m_disableCanvasGroupAlpha = 0.75f;
    private float m_enableCanvasGroupAlpha = 1.00f;
    private bool m_adjustEnableCondition = true;
    private float m_autoDisableDelay = 3.0f;

    public CanvasGroup canvasGroup
    {
        get
        {
            // m_canvasGroup is set nowhere else, so the first access adds a CanvasGroup and later
            // accesses reuse it.
            if (null == m_canvasGroup)
            {
                m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            return m_canvasGroup;
        }
    }

    void OnEnable()
    {
        TMonoSingleton<UserManager>.Instance.CostChanged += costChanged;
    }

    void OnDisable()
    {
        // The null check keeps OnDisable from throwing when the UserManager instance is no longer
        // available.
        if (null != TMonoSingleton<UserManager>.Instance)
        {
            TMonoSingleton<UserManager>.Instance.CostChanged -= costChanged;
        }
    }

    private void costChanged(CostType type, double cost)
    {
        if (type == m_type)
        {
            checkEnableButton();
        }
    }

    public void SetInteractable(bool enable)
    {
        // Disabling the Button component blocks clicks. A later checkEnableButton may still change
        // the alpha, because that method does not look at this flag.
        m_button.enabled = enable;
        canvasGroup.alpha = enable ? m_enableCanvasGroupAlpha : m_disableCanvasGroupAlpha;
    }

    public void DoNotCheckCurrentCurrency()
    {
        // After this call, checkEnableButton returns at once, so neither SetCost nor currency
        // changes alter the alpha.
        m_checkCurrentCurrency = false;
    }

    public void SetButton(Action onClick)
    {
        m_onClick = onClick;
    }

    public void SetName(string name)
    {
        m_textName.text = name;
    }

    public void SetCost(CostType type, double cost)
    {
        m_type = type;
        m_cost = cost;

        // For example, a type whose value is 1 uses list entry 0. kNone and other types outside
        // the range, except kReviveTicket, keep the sprite that was already shown.
        if ((int)type > 0 && (int)type <= (int)CostType.kFacebook)
        {
            m_imageCost.sprite = m_spriteListCost[(int)type - 1];
        }
        else if (type == CostType.kReviveTicket)
        {
            m_imageCost.sprite = m_spriteReviveTicket;
        }

        m_textCost.text = CommonLogic.ConvertScalingNumber(cost, type);

        isEnabled = true;

        checkEnableButton();
    }

    public void SetAdjustEnableCondition(bool condition)
    {
        m_adjustEnableCondition = condition;

        if (m_adjustEnableCondition && TMonoSingleton<UserManager>.Instance.IsEnoughCost(m_type, m_cost))
        {
            canvasGroup.alpha = m_enableCanvasGroupAlpha;
        }
        else
        {
            canvasGroup.alpha = m_disableCanvasGroupAlpha;
        }
    }

    public void Display(bool display, bool autoDisable = false)
    {
        gameObject.SetActive(display);

        if (display)
        {
            if (autoDisable)
            {
                // The coroutine is started by name so that it can be stopped by name. Repeated
                // calls therefore restart the full delay instead of running two timers.
                StopCoroutine("autoDisable");
                StartCoroutine("autoDisable");
            }
        }
    }

    private IEnumerator autoDisable()
    {
        float delay = m_autoDisableDelay;
        while (delay > 0)
        {
            // Unscaled time lets the countdown finish even when Time.timeScale is 0.
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }

    private void checkEnableButton()
    {
        // When checking is switched off, the alpha is left to SetInteractable and
        // SetAdjustEnableCondition.
        if (!m_checkCurrentCurrency)
        {
            return;
        }

        if (m_type == CostType.kCrystal)
        {
            // 크리스탈일 경우 항상 열린 시야로 출력
            canvasGroup.alpha = m_enableCanvasGroupAlpha;
        }
        else
        {
            if (isEnabled)
            {
                // 비용에 따른 활성화 비활성화 처리
                if (m_adjustEnableCondition && TMonoSingleton<UserManager>.Instance.IsEnoughCost(m_type, m_cost))
                {
                    canvasGroup.alpha = m_enableCanvasGroupAlpha;
                }
                else
                {
                    canvasGroup.alpha = m_disableCanvasGroupAlpha;
                }
            }
            else
            {
                canvasGroup.alpha = m_enableCanvasGroupAlpha;
            }
        }
    }

    public void OnClickButton()
    {
        // The click sound plays even when no callback has been set.
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if (null != m_onClick)
        {
            m_onClick();
        }
    }
}
