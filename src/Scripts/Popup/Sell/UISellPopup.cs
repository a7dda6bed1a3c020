/*
 * Shows a sell or confirm prompt. It has a title, a message, an optional reward row with a
 * currency icon and scaled amount, and either a plain okay button or a cost button. Both buttons
 * lead to the same okay handler. After drawing, the content size fitter's layout is rebuilt one
 * frame later. Okay reports button index 1 and cancel reports index 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UISellPopup : UIPopupBase
{
    [SerializeField]
    private Text m_textTitle;

    [SerializeField]
    private Text m_textMessage;

    [SerializeField]
    private Image m_imageCostType;

    [SerializeField]
    private Text m_textCost;

    [SerializeField]
    private List<Sprite> m_spriteListCost;

    [SerializeField]
    private Button m_buttonOkay;

    [SerializeField]
    private CostButton m_costButton;

    [SerializeField]
    private GameObject m_rewardObject;

    [SerializeField]
    private ContentSizeFitter m_sizeFitter;
    
    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kSell;
    }

    public void DrawPopup(string title, string message, bool enableRewardObject, CostType costType, double amount, bool enableCostButton, CostType costButtonType, double costButtonCost)
    {
        m_textTitle.text = title;
        m_textMessage.text = message;

        if (enableRewardObject)
        {
            m_rewardObject.gameObject.SetActive(true);
            // The cost sprites are indexed by the `CostType` value minus 1, so value 1 maps to the
            // first sprite.
            m_imageCostType.sprite = m_spriteListCost[(int)costType - 1];
            m_textCost.text = CommonLogic.ConvertScalingNumber(amount);
        }
        else
        {
            m_rewardObject.gameObject.SetActive(false);
        }
        
        if(enableCostButton)
        {
            // The cost button reuses `OnClickOkayButton`, so both okay paths report index 1.
            m_costButton.SetButton(OnClickOkayButton);
            m_costButton.SetCost(costButtonType, costButtonCost);
            // Exactly one of the plain okay button and the cost button is active at a time.
            m_buttonOkay.gameObject.SetActive(false);
            m_costButton.gameObject.SetActive(true);
        }
        else
        {
            m_buttonOkay.gameObject.SetActive(true);
            m_costButton.gameObject.SetActive(false);
        }
        
        // The coroutine is started by name, so its name must stay "displaying".
        StartCoroutine("displaying");
    }
    
    IEnumerator displaying()
    {
        // Waits one frame so the text and visibility changes above are in place. Then it resizes
        // through the fitter and forces an immediate rebuild of its RectTransform.
        yield return null;
        m_sizeFitter.SetLayoutVertical();
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(m_sizeFitter.transform as RectTransform);
    }

    public void OnClickOkayButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        buttonClickEvent(1, true);
    }

    public void CancelButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));

        buttonClickEvent(0, true);
    }
}
