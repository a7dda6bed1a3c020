/*
 * Saves the code after "://" from an incoming deeplink to PlayerPrefs and asks the scene's
 * GameSceneMaster, when present, to check it; the object persists across scene loads.
 */
using System;
using UnityEngine;

public class UnityDeeplinks : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }


    void Start()
    {
     
    }

    public void onDeeplink(string deeplink)
    {
        // get params
        if (!string.IsNullOrEmpty(deeplink))
        {
            string[] deeplinkParams = deeplink.Split(new string[] { "://" }, System.StringSplitOptions.None);
            if (deeplinkParams.Length > 1)
            {
                string code = deeplinkParams[1];
                PlayerPrefs.SetString("deeplinkcode", code);

                // The code is saved before this lookup, so it is kept even when no SceneMaster
                // exists yet.
                GameObject SceneMaster = UnityEngine.GameObject.Find("SceneMaster");
                if(null != SceneMaster)
                {
                    GameSceneMaster gameSceneMaster = SceneMaster.GetComponent<GameSceneMaster>();
                    if(null != gameSceneMaster)
                    {                        
                        gameSceneMaster.CheckDeeplink();
                    }
                }
            }
        }
        
    }
}
