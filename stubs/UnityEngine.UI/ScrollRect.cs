// Stand-in for Unity's UnityEngine.UI ScrollRect and InputField (engine not available here): nothing
// scrolls or is typed; they hold their state and tell their listeners of changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private RectTransform m_content;
        private Vector2 m_normalizedPosition;

        // The content; on a placeholder a missing one is made as the child "Content".
        public RectTransform content
        {
            get
            {
                if (m_content == null && gameObject.m_placeholder) m_content = (RectTransform)transform.Find("Content");
                return m_content;
            }
            set { m_content = value; }
        }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public float horizontalNormalizedPosition
        {
            get { return m_normalizedPosition.x; }
            set { SetNormalizedPosition(new Vector2(value, m_normalizedPosition.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_normalizedPosition.y; }
            set { SetNormalizedPosition(new Vector2(m_normalizedPosition.x, value)); }
        }

        private void SetNormalizedPosition(Vector2 position)
        {
            if (position == m_normalizedPosition) return;
            m_normalizedPosition = position;
            onValueChanged.Invoke(position);
        }

        // Stops the scrolling inertia; nothing moves by itself here.
        public void StopMovement()
        {
        }
    }

    public class InputField : Selectable
    {
        private string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }
}
