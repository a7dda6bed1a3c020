// Stand-in for Unity's UnityEngine.UI Selectable, Button and Slider (engine not available here).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private bool m_interactable = true;
        private Graphic m_targetGraphic;

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }

        // The graphic the control tints; by default the Image on the same object.
        public Image image
        {
            get { return (m_targetGraphic as Image) ?? (Image)(m_targetGraphic = GetComponent<Image>()); }
            set { m_targetGraphic = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_onClick; }
            set { m_onClick = value; }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_minValue;
        private float m_maxValue = 1f;
        private float m_value;
        private SliderEvent m_onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_onValueChanged; }
            set { m_onValueChanged = value; }
        }

        // Kept within the range; a change is announced to the listeners.
        public float value
        {
            get { return m_value; }
            set
            {
                float clamped = Mathf.Clamp(value, m_minValue, m_maxValue);
                if (clamped == m_value) return;
                m_value = clamped;
                m_onValueChanged.Invoke(clamped);
            }
        }
    }
}
