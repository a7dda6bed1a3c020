using System;
using UnityEngine;
using PelbeLor.Library;
using IgaworksUnityAOS;

// The device side of the game: the back key, and the LiveOps popups (IGAWorks LiveOps in-app popups,
// shown by their space key) which are enabled once the user has agreed to the terms.
public class SystemManager : TMonoSingleton<SystemManager>
{
    public event Action OnBackPressedCallback;

    public bool EnableLiveOpsPopup { get; set; }

    public override void Initialize()
    {
        IgaworksUnityPluginAOS.LiveOps.requestPopupResource();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && null != OnBackPressedCallback)
        {
            OnBackPressedCallback();
        }
    }

    public void ShowLiveOpsPopup(string spaceKey)
    {
        if (EnableLiveOpsPopup)
        {
            IgaworksUnityPluginAOS.LiveOps.showPopUp(spaceKey);
        }
    }
}
