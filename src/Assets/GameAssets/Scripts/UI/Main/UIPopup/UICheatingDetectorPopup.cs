/*
 * Popup shown for a detected cheat: its okay button plays a sound and quits the application, and
 * its contact button opens the contact-us mail.
 */
using PelbeLor.Library;
using UnityEngine;

public class UICheatingDetectorPopup : UIPopupBase
{
	public override UIPopupType GetPopupType() => UIPopupType.kCheatingDetector;

	public void DrawPopup()
	{

	}

	public void OnClickButtonOkay()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null);
		CommonLogic.ApplicationQuit();
	}

	public void OnClickButtonContectUs()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill), null);
		CommonLogic.ShowContectUsMail();
	}
}
