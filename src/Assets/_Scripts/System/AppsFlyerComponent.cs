/*
 * Keeps its object alive across scenes and starts AppsFlyer tracking in Start.
 */
using UnityEngine;

public class AppsFlyerComponent : MonoBehaviour
{
	void Start()
    {
        DontDestroyOnLoad(this);

        AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }

	void Update()
	{
	
	}
}
