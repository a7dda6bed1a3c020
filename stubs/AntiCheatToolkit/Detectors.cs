// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.Detectors (the real plug-in is not available here).
using UnityEngine;
using UnityEngine.Events;

namespace CodeStage.AntiCheat.Detectors
{
    // A detector reports through detectionEvent. Nothing is tampered with here, so it never fires.
    public abstract class ActDetectorBase : MonoBehaviour
    {
        public UnityEvent detectionEvent;
    }

    public class SpeedHackDetector : ActDetectorBase
    {
    }

    public class ObscuredCheatingDetector : ActDetectorBase
    {
    }
}
