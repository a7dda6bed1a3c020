/*
 * A popup with nothing to draw. OK plays a sound and quits the application, and "contact us" plays
 * a sound and opens the contact mail through CommonLogic.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;



public class UIUserBannedPopup : UIPopupBase
{
    #region Init
    /// <summary>
    /// Popup type of this view.
    /// </summary>
    /// <returns>UIPopupType</returns>
    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kUserBanned;
    }

    /// <summary>
    /// Draw popup with data.
    /// </summary>
    public void DrawPopup()
    {
        
    }
    #endregion

    public void OnClickButtonOkay()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        CommonLogic.ApplicationQuit();
    }

    public void OnClickButtonContectUs()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // No close or button event is raised here, so the popup stays up after the mail opens.
        CommonLogic.ShowContectUsMail();
    }
}
