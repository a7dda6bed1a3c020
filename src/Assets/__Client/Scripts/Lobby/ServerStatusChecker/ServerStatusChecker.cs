/*
 * Runs the start-up server checks as one coroutine. It optionally reconnects the service client,
 * then fetches the service status, retrying through a popup on error. It then checks the client
 * version, the server state and the asset bundle URL, and finally calls taskDone. Steps that show
 * a blocking popup set m_versionChecking or m_serverChecking, and CheckServerStatus polls those
 * flags each frame. It therefore does not move on until the popup's button clears them. UserBanned
 * is set by the service's banned event while this component is enabled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using PelbeLor.Library;

using SPASUnity;
using SPASProtocol;
using System.IO;

public class ServerStatusChecker : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it; it is set when a status request succeeds and read for
    /// the version, state, notice and bundle steps.
    /// </summary>
    public static ServiceStatusInfo serviceStatusInfo = null;
    private bool m_versionChecking = false;
    private bool m_serverChecking = false;

    public bool UserBanned = false;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable ensures a disabled checker receives no ban
    /// events.
    /// </summary>
    private void OnEnable()
    {
        SPASUnityManager.UserBannedEvent += userBanned;
    }

    private void OnDisable()
    {
        SPASUnityManager.UserBannedEvent -= userBanned;
    }

    private void userBanned()
    {
        UserBanned = true;
    }

    public IEnumerator CheckServerStatus(bool reconnectServer, bool downloadBundle, bool checkNotice, bool checkVersion, Action taskDone)
    {
        if (reconnectServer)
        {
            // The status request below uses the service instance that connectServer initializes
            // and starts.
            yield return StartCoroutine(connectServer());
        }

        yield return StartCoroutine(checkServiceStatusRoutine());

        // Client and required versions are all compared as integers produced by
        // CommonLogic.ParseVersion.
        int currentClientVersion = CommonLogic.ParseVersion(ApplicationMain.ClientVersion);

        UIIndicator.Display(true, true);
        // checkClientVersion only shows a popup and sets the flag, returning at once; the loop
        // below does the waiting.
        yield return StartCoroutine(checkClientVersion(currentClientVersion, serviceStatusInfo.MinClientVersion, serviceStatusInfo.AllowClientVersion, NetworkConfig.marketUrl, checkVersion));
        UIIndicator.Display(false, true);

        // Blocks until the version popup's button is pressed; for a client below the minimum, that
        // button also opens the store and quits.
        while (m_versionChecking)
        {
            yield return null;
        }

        UIIndicator.Display(true, true);
        // HTML line breaks in the notice are turned into newlines for the popup text.
        checkServerState(serviceStatusInfo.State, serviceStatusInfo.Notice.Replace("<br>", "\n"), checkNotice);
        UIIndicator.Display(false, true);

        while (m_serverChecking)
        {
            yield return null;
        }

        UIIndicator.Display(true, true);
        bool newBundle = false;
        bool checkBundleDone = false;
        // With downloadBundle, the bundle is checked and downloaded. Otherwise, a bundle URL that
        // differs from the downloader's current one shows a popup, where button 1 reloads through
        // kRefreshGame. That popup does not block, so taskDone runs without waiting for it.
        if (downloadBundle)
        {
            yield return StartCoroutine(downloadAssetData(serviceStatusInfo.Bundle));
            checkBundleDone = true;
        }
        else if (TMonoSingleton<AssetBundleDownLoader>.Instance.DownloadURL != serviceStatusInfo.Bundle)
        {
            PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
            popupViewDelegate.ButtonClicked += delegate (int index)
            {
                if (index == 1)
                {
                    TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kRefreshGame);
                }
                else
                {
                    return;
                }
            };
            // Uses fixed English text when the string data is not available yet.
            if (null != TMonoSingleton<LogicDataManager>.Instance && TMonoSingleton<LogicDataManager>.Instance.StringBagStorage != null)
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_logicdatachanged"), popupViewDelegate, false, true);
            }
            else
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup("Information", "Game data changed.", popupViewDelegate, false, true);
            }
        }

        UIIndicator.Display(false, true);

        if(taskDone != null)
        {
            taskDone();
        }
    }

    private IEnumerator connectServer()
    {
        // Initializes the service client with the configured ID and secret, then registers
        // tracking with the device ID, market and platform types, country code and client version.
        // It starts the service and then creates the client time manager.
        SPASUnity.SPASUnityManager.Initialize(NetworkConfig.serviceID, NetworkConfig.serviceSecret);
        SPASProtocol.MarketType marketType = SPASProtocol.MarketType.AOS;
        SPASProtocol.DevicePlatformType platformType = SPASProtocol.DevicePlatformType.DPT_AOS;
        SPASUnityManager.Instance.SetTracking(SystemInfo.deviceUniqueIdentifier, marketType, platformType, ApplicationMain.CountryCode, ApplicationMain.ClientVersion);
        SPASUnityManager.Instance.StartService();

        TMonoSingleton<ClientTimeManager>.Create();

        yield return null;
    }

    private IEnumerator checkServiceStatusRoutine()
    {
        UIIndicator.Display(true, true);

        MarketType marketType = SPASProtocol.MarketType.AOS;

        bool checkServiceStatus = false;
        bool retry = false;

        // The request answers through one of two callbacks; the local flags carry the outcome back
        // to the polling loop below.
        SPASUnityManager.Instance.ServiceStatus(marketType,
            (ServiceStatusInfo serviceStatusInfo) =>
            {
                ServerStatusChecker.serviceStatusInfo = serviceStatusInfo;
                UIIndicator.Display(false, true);
                checkServiceStatus = true;
            },
            (RequestErrorType error) =>
            {
                PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
                popupViewDelegate.ButtonClicked += delegate (int index)
                {
                    if (index == 1)
                    {
                        retry = true;
                    }
                    else
                    {
                        return;
                    }
                };

                UIIndicator.Display(false, true);
                // Button 1 of this popup requests a retry; any other button leaves the loop
                // polling without sending a new request.
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_networknotconnected"), popupViewDelegate, false, false);
            }
        );

        while (!checkServiceStatus)
        {
            yield return null;

            // A retry runs this routine again as a nested coroutine and ends the current one when
            // the nested run finishes, so each failure adds one nesting level until a request
            // succeeds.
            if (retry)
            {
                retry = false;
                yield return StartCoroutine(checkServiceStatusRoutine());
                checkServiceStatus = true;
            }
        }
    }

    /// <summary>
    /// Below min, a popup whose button opens the store and quits the app is shown. Below allow with
    /// checkVersion set, a popup is shown where button 1 does the same and any button clears the
    /// flag. Otherwise nothing is shown and nothing blocks. Example: current 105, min 100, allow
    /// 110 shows the second popup only when checkVersion is true.
    /// </summary>
    private IEnumerator checkClientVersion(int current, int min, int allow, string marketURL, bool checkVersion)
    {
        if (current < min)
        {
            PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
            popupViewDelegate.ButtonClicked += delegate (int index)
            {
                Application.OpenURL(marketURL);
                CommonLogic.ApplicationQuit();
                m_versionChecking = false;
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_loaddata_fail1"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_loaddata_fail1"), popupViewDelegate, false, true);
            m_versionChecking = true;
        }
        else if (current < allow && checkVersion)
        {
            PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
            popupViewDelegate.ButtonClicked += delegate (int index)
            {
                if (index == 1)
                {
                    Application.OpenURL(marketURL);
                    CommonLogic.ApplicationQuit();
                }
                m_versionChecking = false;
            };

            m_versionChecking = true;
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_loaddata_fail1"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_loaddata_fail1"), popupViewDelegate, true, false);
        }

        yield break;
    }

    private void checkServerState(ServiceState state, string notice, bool checkNotice)
    {
        // DEV and INSPECTION show a server-closed popup and CHECKING shows a maintenance popup;
        // each quits on any button and uses fixed text when the notice is empty. SERVICE shows the
        // notice only when it is non-empty and checkNotice is set. Any other state shows nothing
        // and does not block.
        switch (state)
        {
            case ServiceState.DEV:
            case ServiceState.INSPECTION:
                PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
                popupViewDelegate.ButtonClicked += delegate (int index)
                {
                    CommonLogic.ApplicationQuit();
                    m_serverChecking = false;
                };

                m_serverChecking = true;
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup("Server closed", string.IsNullOrEmpty(notice) ? "Server closed." : notice, popupViewDelegate, false, true);
                break;
            case ServiceState.CHECKING:
                PopupViewDelegate popupViewDelegate2 = new PopupViewDelegate();
                popupViewDelegate2.ButtonClicked += delegate (int index)
                {
                    CommonLogic.ApplicationQuit();
                    m_serverChecking = false;
                };

                m_serverChecking = true;
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup("Maintenance", string.IsNullOrEmpty(notice) ? "Maintenance." : notice, popupViewDelegate2, false, true);
                break;
            case ServiceState.SERVICE:
                if (!string.IsNullOrEmpty(notice))
                {
                    if (checkNotice)
                    {
                        PopupViewDelegate popupViewDelegate3 = new PopupViewDelegate();
                        popupViewDelegate3.ButtonClicked += delegate (int index)
                        {
                            m_serverChecking = false;
                        };

                        m_serverChecking = true;
                        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup("Information", notice, popupViewDelegate3, false, false);
                    }
                }
                break;
        }
    }

    private IEnumerator downloadAssetData(string bundleUrl)
    {
        bool isDone = false;
        bool isNewData = false;
        // Points the downloader at the bundle URL, then runs its version check and records the
        // result.
        TMonoSingleton<AssetBundleDownLoader>.Instance.SetURL(bundleUrl, bundleUrl);
        yield return StartCoroutine(TMonoSingleton<AssetBundleDownLoader>.Instance.CheckNewVersion(delegate (bool r)
        {
            isNewData = r;
            isDone = true;
        }));
        // Covers a check callback that arrives after the check coroutine itself has ended.
        while (!isDone)
        {
            yield return null;
        }
        // The download step follows whatever the check reported, and its completion callback does
        // nothing.
        yield return StartCoroutine(TMonoSingleton<AssetBundleDownLoader>.Instance.Download(delegate
       {
       }));
    }
}
