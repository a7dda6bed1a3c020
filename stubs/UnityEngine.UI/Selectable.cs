// Stand-in for Unity's UnityEngine.UI Selectable, Button and Slider (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private Graphic m_targetGraphic;

        public bool interactable { get; set; } = true;

        // The graphic the control tints; by default the Image on the same object.
        public Image image
        {
            get { return (m_targetGraphic as Image) ?? (Image)(m_targetGraphic = GetComponent<Image>()); }
            set { m_targetGraphic = value; }
        }
    }

    public class Button : Selectable
    {
    }

    public class Slider : Selectable
    {
        private float m_value;

        // Kept within the default range 0..1.
        public float value
        {
            get { return m_value; }
            set { m_value = Mathf.Clamp01(value); }
        }
    }
}
