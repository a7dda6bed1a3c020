/*
 * Keeps one indicator object alive across scenes and exposes it through static members. Display
 * calls are counted, so the indicator hides only once every show has been matched by a hide, while
 * CloseIndicator forces it off. Awake must run before Display, CloseIndicator or checkEnable,
 * since they use the stored objects without a null check.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIndicator : MonoBehaviour
{
    private static GameObject kIndicatorObject = null;
    private static GameObject kIndicatorImageObject = null;
    private static int kDisplayTureCallCount = 0;
    private static int kDisplayFalseCallCount = 0;

    static float remainingTime; 
    const float TimeOutSeconds = 20.0f;

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        // If a later instance runs Awake, it overwrites these static references.
        kIndicatorObject = this.gameObject;

        kIndicatorImageObject = this.transform.Find("Image").Find("Image").gameObject;

        kIndicatorObject.SetActive(false);
    }

    public static bool IsEnable()
    {
        return (null != kIndicatorObject) && kIndicatorObject.activeSelf;
    }

    public static void CloseIndicator()
    {
        kDisplayFalseCallCount = 0;
        kDisplayTureCallCount = 0;
        kIndicatorObject.SetActive(false);
        remainingTime = 0;
    }

    /// <summary>
    /// 인디케이터를 활성/비활성화한다.
    /// </summary>
    /// <param name="enable">true = 활성, false= 비활성</param>
    public static void Display(bool enable, bool displayImage = true)
    {
        // In the logo scene both shows and hides are ignored and the counters stay unchanged.
        if ((null != SceneManager.Instance) && SceneManager.Instance.CurrentScene == SceneType.kLogoScene)
        {
            return;
        }

        if (enable)
        {
            kDisplayTureCallCount++;

            kIndicatorObject.SetActive(true);
            remainingTime = TimeOutSeconds;
            kIndicatorImageObject.SetActive(displayImage);
        }
        else
        {
            kIndicatorImageObject.SetActive(true);

            // Example: two shows and one hide leave the counts at 2 and 1, so the indicator stays
            // visible. A second hide makes them equal and hides it. A hide with no prior show
            // finds both at 0 and hides at once.
            if (0 < kDisplayTureCallCount)
            {
                kDisplayFalseCallCount++;
            }

            if (kDisplayFalseCallCount == kDisplayTureCallCount)
            {
                kDisplayFalseCallCount = 0;
                kDisplayTureCallCount = 0;
                kIndicatorObject.SetActive(false);
                remainingTime = 0;
            }
        }
    }

    public static bool checkEnable()
    {
        return kIndicatorObject.activeSelf;
    }
}
