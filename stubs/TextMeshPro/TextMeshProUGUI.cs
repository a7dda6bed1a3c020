// Stand-in for TextMeshPro's TMPro.TextMeshProUGUI (the real plug-in is not available here).
using UnityEngine.UI;

namespace TMPro
{
    // A UI text label: it holds its text; nothing is drawn.
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text { get; set; }
    }
}
