// Stand-in for the Facebook SDK's Facebook.Unity.FB (the Facebook app and servers are not available here).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    // Initialization never completes here, so the SDK stays uninitialized and its calls are not available.
    public static class FB
    {
        public static bool IsInitialized => false;

        public static void Init()
        {
            Debug.LogWarning("FB.Init: Facebook is not available.");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.LogWarning("FB.LogAppEvent: Facebook is not initialized; " + logEvent + " is not logged.");
        }
    }
}
