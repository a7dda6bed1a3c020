/*
 * Stretches the CanvasScaler reference height once in Awake so its aspect matches screens taller
 * than the reference. The stretch factor is stored in the static CameraRatio, which each
 * instance's Awake overwrites.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAutoSetResolution : MonoBehaviour
{
    #region PrivateField
    CanvasScaler m_canvasScaler;
    #endregion

    #region SerializeField
    [SerializeField] Vector2 defaultResolution = new Vector2(750, 1334);
    #endregion

    #region PublicField
    /// <summary> Canvas Scaler의 ReferenceResolution값 저장 </summary>
    public static float CameraRatio;
    #endregion

    #region Unity LifeCycle
    void Awake() {
        cashingCanvasComponent();
        autoSetResolution();
    }
    #endregion

    #region CashingComponent
    void cashingCanvasComponent() {
        m_canvasScaler = GetComponent<CanvasScaler>();
    }
    #endregion

    #region AutoSetResolution
    void autoSetResolution()
    {
        float screenH = Screen.height;
        float screenW = Screen.width;

        float aspectScreen = screenH / screenW;
        float aspectRef = defaultResolution.y / defaultResolution.x;

        // 기준해상도 비율보다 큰값일 때 사이즈를 조절해줌
        if (aspectScreen > aspectRef)
        {
            // The reference height becomes width times screen aspect: with defaults, a 1080x2340
            // screen gives 750 × 2.167 ≈ 1625 and CameraRatio ≈ 1.218.
            CameraRatio = aspectScreen / aspectRef;
            m_canvasScaler.referenceResolution = new Vector2(defaultResolution.x, defaultResolution.y / aspectRef * aspectScreen);

        }
        else {
            // Screens as wide as the reference or wider keep the default resolution and a ratio of
            // 1.
            CameraRatio = 1f;
            m_canvasScaler.referenceResolution = defaultResolution;
        }
    }
    #endregion

}
