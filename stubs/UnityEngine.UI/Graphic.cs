// Stand-in for Unity's UnityEngine.UI Graphic, MaskableGraphic, Image and Text (engine not available here):
// they hold their state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color m_color = Color.white;
        private Material m_material;

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public Material material
        {
            get { return m_material; }
            set { m_material = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite m_sprite;
        private float m_fillAmount = 1f;

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public float fillAmount
        {
            get { return m_fillAmount; }
            set { m_fillAmount = Mathf.Clamp01(value); }
        }

        // The sprites are blank (the art is not here), so they have no size of their own to take.
        public void SetNativeSize()
        {
        }
    }

    public class Text : MaskableGraphic
    {
        private string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }
}
