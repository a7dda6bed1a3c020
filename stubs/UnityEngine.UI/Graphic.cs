// Stand-in for Unity's UnityEngine.UI Graphic, MaskableGraphic, Image and Text (engine not available here):
// they hold their state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }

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
        private float m_fillAmount = 1f;

        public Sprite sprite { get; set; }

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
