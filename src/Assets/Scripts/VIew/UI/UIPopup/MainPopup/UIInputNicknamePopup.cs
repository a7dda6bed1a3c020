/*
 * Collects and submits a new nickname. The typed text is trimmed and then checked in order:
 * length, valid characters, safe string and bad words. The first check that fails shows its alert
 * and stops, leaving the popup open. A name that passes every check is sent through SPASUnity's
 * UserNicknameChange. Success closes the popup with Ok, and a server error shows an alert keyed by
 * the error name. The back key submits rather than cancels, and the bottom banner is shown only
 * while the popup is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIInputNicknamePopup : UIPopupBase
{
    [SerializeField] private InputField m_inputField;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kInputNickname;
    }

    public override void EnablePopup()
    {
        TMonoSingleton<ADManager>.Instance.ShowBottomBanner();
    }

    public override void DisablePopup()
    {
        TMonoSingleton<ADManager>.Instance.HideBottomBanner();
    }

    public override bool OnBackPressed()
    {
        // While ignoreESCKey is set, the back press is consumed and nothing else happens.
        if (ignoreESCKey)
        {
            return true;
        }

        // When active, back acts as the OK button and submits the nickname instead of closing the
        // popup. When inactive it returns false so the press is left for other handlers.
        if (IsActive())
        {
            OnClickOkayButton();
            return true;
        }

        return false;
    }

    public void DrawPopup()
    {
    }

    public void OnClickOkayButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // The trimmed text is written back so the field matches what is validated and sent.
        string nickname = this.m_inputField.text.Trim();
        m_inputField.text = nickname;

        // Called with 2 and 12, and a failure here shows the length message. IsValidString and
        // IsSafeString below share one invalid-string message.
        if (!CommonLogic.CheckAllowString(nickname, 2, 12, false))
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_nickname_checklength"), null);
        }
        else if(!CommonLogic.IsValidString(nickname))
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_nickname_invalidstring"), null);
        }
        else if(!CommonLogic.IsSafeString(nickname))
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_nickname_invalidstring"), null);
        }
        else if(CommonLogic.BadWordFilter.CheckUsingProhibitableWord(nickname))
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_nickname_badword"), null);
        } 
        else
        {
            // The indicator stays up until one of the two callbacks hides it.
            UIIndicator.Display(true, true);

            PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.UserNicknameChange(nickname,
                () =>
                {
                    // Closes with Ok before hiding the indicator. The error path instead leaves
                    // the popup open so the user can edit the name and try again.
                    buttonClickEvent((int)ButtonType.kOk);
                    UIIndicator.Display(false, true);
                },
                (SPASProtocol.RequestErrorType error) =>
                {
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), null);
                    UIIndicator.Display(false, true);
                });
        }
    }

    public void OnClickCancelButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent((int)ButtonType.kCancel);
    }
}
