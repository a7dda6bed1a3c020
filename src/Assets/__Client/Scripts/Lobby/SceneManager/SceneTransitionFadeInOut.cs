/*
 * Overlay that fades a full-screen image, and a logo if one is set, in over the old scene and out
 * over the new one. In between it shows a progress bar, a percentage and the client version.
 * PlayAnimation starts the fade-in. EndAnimation hides the bar and texts, fades out, stops a sound
 * effect and calls the given action 0.1 seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using PelbeLor.Library;

public class SceneTransitionFadeInOut : SceneTransition
{
    [SerializeField]
    private Text        m_textDescription;
    [SerializeField]
    private Text        m_textProgress;
    [SerializeField]
    private Text        m_textLoadingTip;
    [SerializeField]
    private Image       m_fadeInOutImage;
    [SerializeField]
    private Slider      m_sliderProgressBar;

    [SerializeField]
    private Image       m_imageLogo;
    [SerializeField]
    private Sprite      m_spriteLiteLogo;
    [SerializeField]
    private Sprite      m_spritePlusLogo;
    [SerializeField]
    private Sprite      m_spriteLiteGlobalLogo;
    [SerializeField]
    private Sprite      m_spritePlusGlobalLogo;

    [SerializeField]
    private Text        m_textVersion;
    [SerializeField]
    private Text        m_text;

    /// <summary>
    /// Seconds for a full change of alpha; at 0.3 and 60 frames per second, each frame moves alpha
    /// by about 0.056.
    /// </summary>
    [SerializeField]
    private float       m_duration = 0.3f;

    private void Start()
    {
        if (null != m_imageLogo)
        {
            setLogoImage();
        }

        m_textVersion.text = string.Format("Ver. {0}", ApplicationMain.ClientVersion);
        m_textVersion.enabled = true;
    }

    private void setLogoImage()
    {
        // Korean uses one logo sprite and position; every other language gets the global sprite
        // placed lower on screen.
        if (TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
        {
            m_imageLogo.sprite = m_spriteLiteLogo;
            m_imageLogo.rectTransform.anchoredPosition = new Vector2(0.0f, 414f);
        }
        else
        {
            m_imageLogo.sprite = m_spriteLiteGlobalLogo;
            m_imageLogo.rectTransform.anchoredPosition = new Vector2(0.0f, 375f);
        }
        // Resizes the image to match the chosen sprite.
        m_imageLogo.SetNativeSize();
    }

    public override void PlayAnimation()
    {
        TMonoSingleton<SoundManager>.Instance.StopBGM();
        StartCoroutine("FadeIn");
    }

    public override void EndAnimation(Action AnimationDone)
    {
        m_textProgress.enabled = false;
        m_textLoadingTip.enabled = false;
        m_sliderProgressBar.gameObject.SetActive(false);
        m_textVersion.enabled = false;

        if(null != m_text)
        {
            m_text.enabled = false;
        }

        StartCoroutine("FadeOut", AnimationDone);
    }

    IEnumerator FadeIn()
    {
        yield return null;

        isAnimating = true;
        Color targetColor = m_fadeInOutImage.color;
        // Alpha climbs by deltaTime / m_duration each frame until the image reaches 1; the logo
        // takes the same color, so both fade together.
        while (m_fadeInOutImage.color.a < 1f)
        {
            targetColor.a = targetColor.a + Time.deltaTime / m_duration;
            m_fadeInOutImage.color = targetColor;
            if (null != m_imageLogo)
            {
                m_imageLogo.color = targetColor;
            }
            yield return null;
        }
        yield return null;

        // The progress bar becomes visible only once the fade-in has completed.
        m_sliderProgressBar.gameObject.SetActive(true);
        isAnimating = false;
    }

    IEnumerator FadeOut(Action AnimationDone)
    {
        isAnimating = true;
        Color targetColor = m_fadeInOutImage.color;
        // Mirror of the fade-in, lowering alpha until the image reaches 0 or below.
        while (m_fadeInOutImage.color.a > 0f)
        {
            targetColor.a = targetColor.a - Time.deltaTime / m_duration;
            m_fadeInOutImage.color = targetColor;
            if (null != m_imageLogo)
            {
                m_imageLogo.color = targetColor;
            }
            yield return null;
        }
        isAnimating = false;

        TMonoSingleton<SoundManager>.Instance.StopSFX("SceneTransitionFadeInOut");

        // A short pause before handing control back to SceneManager.
        yield return new WaitForSeconds(0.1f);
        AnimationDone();
    }

    public override void SetProgressValue(float progress, string description)
    {
        // The description argument is not displayed here.
        m_sliderProgressBar.value = progress;
        // P0 shows a whole percentage, so 0.6875 appears as about 69 percent.
        m_textProgress.text = string.Format("{0:P0}", progress);
    }
}
