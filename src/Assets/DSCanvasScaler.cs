/*
 * Sets the canvas scale factor once at startup from the screen size and a reference resolution:
 * Awake caches the CanvasScaler on this object first, then applies the scale.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DSCanvasScaler : MonoBehaviour
{
    [SerializeField]
    private Vector2 defaultResolution = new Vector2(750f, 1334f);
    private CanvasScaler m_canvasScaler;

    public DSCanvasScaler()
    {
    }

    private void Awake()
    {
        this.cashingCanvasComponent();
        this.autoSetResolution();
    }

    private void cashingCanvasComponent()
    {
        m_canvasScaler = GetComponent<CanvasScaler>();
    }

    private void autoSetResolution()
    {
        float screenHeight = (float)Screen.height;
        float screenWidth = (float)Screen.width;

        float vScale = screenHeight / this.defaultResolution.y;
        float hScale = screenWidth / this.defaultResolution.x;

        // The larger ratio wins so the reference layout covers both axes; a 1080x1920 screen gives
        // hScale 1.44 against vScale about 1.439, so width is used.
        if (hScale > vScale)
        {
            this.m_canvasScaler.scaleFactor = hScale;
        }
        else
        {
            this.m_canvasScaler.scaleFactor = vScale;
        }
    }
}
