using UnityEngine;

// Holds the tooltip panel that its tooltip components display on.
public class TooltipController : MonoBehaviour
{
    [SerializeField]
    private GameObject m_tooltipPanel;

    public GameObject TooltipPanel
    {
        get { return m_tooltipPanel; }
    }
}
