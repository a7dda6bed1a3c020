/*
 * Lowers the camera once in Awake on screens taller than the reference aspect, using the Camera on
 * the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraAutoSetResolution : MonoBehaviour
{
    #region Private Field
    Camera m_camera;
    #endregion
    
    #region SeriallizeField
    [SerializeField] Vector2 defaultResolution = new Vector2(750, 1334);
    [SerializeField] float defaultPositionY = 4.5f;
    // 보정해 줄 포지션 값을 조정 
    [SerializeField] float adjustPositionY = 7.7f;
    // 가로 값에 따른 디폴트 사이즈를 지정
    [SerializeField] float defaultSize = 6f;
    [SerializeField] float defaultViewportRectPositionY = 0.61f;
    #endregion

    #region Unity LifeCycle
    void Awake() {
        cashingCanvasComponent();
        autoSetResolution();
    }
    #endregion
    
    #region CashingComponent
    void cashingCanvasComponent() {
        m_camera = GetComponent<Camera>();
    }

    #endregion
    void autoSetResolution() {
        float screenH = Screen.height;
        float screenW = Screen.width;

        // Aspect is height divided by width; the 750x1334 default gives about 1.779.
        float aspectScreen = screenH / screenW;
        float aspectRef = defaultResolution.y / defaultResolution.x;

        // 기준해상도 비율보다 큰값일 때 사이즈를 조절해줌
        if (aspectScreen > aspectRef) {
            
            // The drop grows linearly with the extra aspect: with default fields, a 1080x2340
            // screen (2.167) gives 7.7 × 0.388 ≈ 2.99, so Y ≈ 1.51. Z stays at -500 in both
            // branches.
            float adjustPositionValue = adjustPositionY * (aspectScreen - aspectRef);
            m_camera.transform.position = new Vector3(0, defaultPositionY - adjustPositionValue, -500f);
        }
        else {
            m_camera.transform.position = new Vector3(0, defaultPositionY, -500f);
        }
    }
}
