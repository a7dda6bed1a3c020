/*
 * Sets the sibling EventSystem's drag threshold in Awake from a physical distance rather than raw
 * pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemTouchSensitivity : MonoBehaviour
{
    private const float inchToCm = 2.54f;

    [SerializeField]
    private float dragThresholdCM = 0.5f;

    private EventSystem eventSystem;

    private void SetDragThreshold()
    {
        eventSystem = GetComponent<EventSystem>();

        // Centimetres to pixels: 0.5 cm at 326 dpi is 64.17, truncated to 64.
        if (eventSystem != null)
        {
        	//센티미터 계산법
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }

    private void Awake()
    {
        SetDragThreshold();
    }
}
