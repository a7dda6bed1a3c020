/*
 * Popup that lets the player switch the game's display language among Korean, English, Japanese
 * and two Chinese variants. Each language button plays a click sound and then does one of two
 * things. If that language is already active, it just closes the popup. Otherwise it stores the
 * new language in the string storage and changes to the refresh scene so the game reloads with it.
 * The bottom banner ad is shown while the popup is enabled and hidden when it is disabled.
 */
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UIChangeLanguagePopup : UIPopupBase
{
	public override UIPopupType GetPopupType() => UIPopupType.kChangeLanguage;

	public override void EnablePopup() => TMonoSingleton<ADManager>.Instance.ShowBottomBanner();

	public override void DisablePopup() => TMonoSingleton<ADManager>.Instance.HideBottomBanner();

	/// <summary>
	/// Nothing to prepare here, because each button reads the current language only at the moment
	/// it is clicked.
	/// </summary>
	public void DrawPopup()
	{

	}

	public void OnClickClostButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null);
		// Button index 0 is reported to the popup base as the close action, and every language
		// button reuses it when the chosen language is already active.
		buttonClickEvent(0, true);
	}

	public void OnClickKoreanButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop), null);
		// Picking the language that is already active only closes the popup, so no scene reload is
		// triggered.
		if (TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
		{
			buttonClickEvent(0, true);
		}
		else
		{
			// The new language is stored before the refresh scene is requested, so whatever the
			// reload reads already sees the new setting.
			TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.ChangeSupportLanguage(SupportLanguage.kKorean);
			TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kRefreshGame);
		}
	}

	public void OnClickEnglishButton()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop), null);
		if (TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kEnglish)
		{
			buttonClickEvent(0, true);
		}
		else
		{
			TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.ChangeSupportLanguage(SupportLanguage.kEnglish);
			TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kRefreshGame);
		}
	}

	public void OnClickLanguageButton_ja()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop), null);
		if (TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kJapanese)
		{
			buttonClickEvent(0, true);
		}
		else
		{
			TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.ChangeSupportLanguage(SupportLanguage.kJapanese);
			TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kRefreshGame);
		}
	}

	public void OnClickLanguageButton_sc()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop), null);
		if (TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kChineseSC)
		{
			buttonClickEvent(0, true);
		}
		else
		{
			TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.ChangeSupportLanguage(SupportLanguage.kChineseSC);
			TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kRefreshGame);
		}
	}

	public void OnClickLanguageButton_tc()
	{
		TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop), null);
		if (TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kChineseTC)
		{
			buttonClickEvent(0, true);
		}
		else
		{
			TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.ChangeSupportLanguage(SupportLanguage.kChineseTC);
			TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kRefreshGame);
		}
	}
}
