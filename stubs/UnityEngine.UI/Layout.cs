// Stand-in for Unity's UnityEngine.UI layout parts ContentSizeFitter, CanvasScaler and LayoutRebuilder
// (engine not available here): nothing is laid out or drawn, so a rebuild has nothing to compute.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public void SetLayoutVertical()
        {
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
