/*
 * Screen that shows the move key stored in PlayerPrefs under "datasavingflagkey", with localized
 * texts, and lets the player copy it or cancel it. Cancelling asks for confirmation, then
 * reinitializes the user and monster group managers. It then loads user data for that key through
 * the SPAS service. On success the data is overlaid onto the client, the key is deleted and the
 * game scene is loaded. On failure an error popup is shown. The back key offers to quit the
 * application instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using SPASProtocol;
using SPASUnity;

#region UIChangeData
public class UIChangeData : UIBase
{
    #region Field
    [SerializeField] Text m_textTitle;
    [SerializeField] Text m_textSubtitle;
    [SerializeField] Text m_textKey;
    [SerializeField] Text m_textDescription;
    #endregion
    
    #region Life Cycle
    public override void Initialize()
    {
        m_isInitialized = true;
        
        m_textTitle.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("title_movekey");
        m_textSubtitle.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("subtitle_movekey");
        // Shows an empty string when no key is stored.
        m_textKey.text = PlayerPrefsSerializer.GetString("datasavingflagkey", string.Empty);
        m_textDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("desc_movekey");
    }

    public override void Dispose()
    {
    }
    #endregion
    
    #region Open Close
    public override void Open()
    {
    }

    public override void Close()
    {
    }
    #endregion
    
    #region Get
    public override UIType GetUIType()
    {
        return UIType.kChangeData;
    }
    #endregion
    
    #region Recieve Back Key Event
    /// <summary>
    /// The back press always opens a quit confirmation and returns true; only popup button index 1
    /// quits.
    /// </summary>
    public override bool OnBackPressed()
    {
        var viewDelegate = new PopupViewDelegate();
        viewDelegate.ButtonClicked += delegate(int index)
        {
            if (index == 1)
            {
                CommonLogic.ApplicationQuit();
            }
        };
            
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
            title: TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_quitgame"),
            body: TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_quitgame"),
            viewDelegate: viewDelegate);

        return true;
    }
    #endregion
    
    #region OnClick Event
    public void OnClickCancelButton()
    {
        var viewDelegate = new PopupViewDelegate();
        viewDelegate.ButtonClicked += delegate (int index)
        {
            if(index == 1)
            {
                // The managers are reinitialized before the load starts, and the key is read again
                // from PlayerPrefs at confirmation time rather than taken from the displayed text.
                TMonoSingleton<UserManager>.Instance.Initialize();
                TMonoSingleton<MonsterGroupManager>.Instance.Initialize();
                string key = PlayerPrefsSerializer.GetString("datasavingflagkey", string.Empty);
                StartCoroutine(cancelRoutine(key));
            }
        };
        
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
            title: TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
            body: TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("desc_movekey_warning"),
            viewDelegate: viewDelegate);
    }

    /// <summary>
    /// Keeps the loading indicator up while the request runs. If the service is not enabled, it
    /// starts the service, waits one second and restarts itself only while the service is enabled
    /// or still starting. Otherwise it hides the indicator and stops with no message.
    /// </summary>
    IEnumerator cancelRoutine(string key)
    {
        UIIndicator.Display(true);

        if (PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.IsEnableService())
        {
            PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.UserDataLoadMoveKey(key,
                delegate(string userData)
                {
                    // On success, tutorial popups are cleared before the loaded data is overlaid.
                    // The key is deleted only after the overlay, so the other error paths below
                    // keep the key for another attempt.
                    TMonoSingleton<TutorialManager>.Instance.ClearTutorialPopups();
                    ClientSaveDataVersionManager.OverlayClientDataPacket(userData);
                    UIIndicator.Display(false);
                    
                    PlayerPrefsSerializer.DeleteKey("datasavingflagkey");
                    TMonoSingleton<DailyMissionManager>.Instance.Initialize();
                    TMonoSingleton<SceneManager>.Instance.ChangeScene(
                        scene: SceneType.kGame,
                        animationType: SceneTransitionAnimationType.kFadeInOutBlack);
                },
                delegate(RequestErrorType error)
                {
                    UIIndicator.Display(false);
                    
                    var viewDelegate = new PopupViewDelegate();
                    // For an invalid move key, every PlayerPrefs entry is wiped, the key included,
                    // and button 1 of the popup quits. Other errors show the popup with no button
                    // action.
                    if (error == RequestErrorType.InvalidRquestForLoadMoveKeyUserData)
                    {
                        UnityEngine.PlayerPrefs.DeleteAll();
                        viewDelegate.ButtonClicked += delegate(int index)
                        {
                            if (index == 1)
                            {
                                CommonLogic.ApplicationQuit();
                            }
                        };
                    }
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                        title: TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                        body: TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())),
                        viewDelegate: viewDelegate);
                });
        }
        else
        {
            PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.StartService();
            yield return new WaitForSeconds(1.0f);
            UIIndicator.Display(false);
            if (PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.IsEnableService() || PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.IsStartingService())
            {
                // Each retry is a new coroutine, so while the service keeps reporting it is
                // starting, this repeats once per second.
                StartCoroutine(cancelRoutine(key));
            }
        }
    }

    public void OnClickCopyKeyButton()
    {
        // Copies the displayed text, which Initialize filled with the stored key.
        UniClipboard.SetText(m_textKey.text);
                
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
            title: TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
            body: TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_copyclipboard"));
    }
    #endregion
}
#endregion
