// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour and EventSystem (engine not available here).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    // The input event system; nothing is touched here, it keeps its settings.
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public int pixelDragThreshold { get; set; } = 10;

        private void OnEnable()
        {
            current = this;
        }
    }
}
