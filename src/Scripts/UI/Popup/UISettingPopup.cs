/*
 * Drives the settings panel. DrawPopup reads the sound, vibration and notification settings into
 * checkmark images, shows the version and user ID, sizes the background, and sets the attendance
 * red dot. Each toggle handler plays a click, flips one shared setting and sets its checkmark to
 * match. The save, backup and load handlers build a client data packet with
 * ClientSaveDataVersionManager and pass it to SPASUnityManager. They show UIIndicator while a
 * request is pending and show an alert when it fails. The remaining buttons play a click sound and
 * open other popups, external pages or platform screens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SPASUnity;
using DSClientData;
using SPASProtocol;
using Facebook.Unity;

public class UISettingPopup : UIPopupBase
{
    [SerializeField]
    private Image m_imageUIBackground;

    [SerializeField]
    private Image m_imageCheckBGM;

    [SerializeField]
    private Image m_imageCheckSFX;

    [SerializeField]
    private Image m_imageCheckVibrate;

    [SerializeField]
    private Image m_imageCheckPush;

    [SerializeField]
    private Text m_textVersion;

    [SerializeField]
    private GameObject m_objectCouponButton;

    [SerializeField]
    private Text m_textUserId;

    [SerializeField]
    private Image m_imageGameCenter;

    [SerializeField]
    private Sprite m_spriteGameCenter_iOS;

    [SerializeField]
    private Sprite m_spriteGameCenter_AOS;

    [SerializeField]
    private Image m_imageAttendanceRedDot;

    /// <summary>
    /// OnClickSaveButton stores the key returned by UserDataGenerateMoveKey in
    /// PlayerPrefsSerializer under this name. Being a public const, the same name is reachable from
    /// other classes.
    /// </summary>
    public const string dataSavingFlagKey = "datasavingflagkey";

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kSetting;
    }

    /// <summary>
    /// EnablePopup and DisablePopup work as a pair, so the bottom banner is visible only while this
    /// popup is enabled.
    /// </summary>
    public override void EnablePopup()
    {
        ADManager.Instance.ShowBottomBanner();
    }

    public override void DisablePopup()
    {
        ADManager.Instance.HideBottomBanner();
    }

    /// <summary>
    /// A shown checkmark means the option is on. BGM and SFX are stored as mute flags, so their
    /// values are inverted, while vibrate and push are used as stored. Call this again if settings
    /// change while the popup is open.
    /// </summary>
    public void DrawPopup()
    {
        m_imageCheckBGM.enabled = !SoundManager.Instance.BGMMute;
        m_imageCheckSFX.enabled = !SoundManager.Instance.SFXMute;
        m_imageCheckVibrate.enabled = SoundManager.Instance.Vibrate;
        m_imageCheckPush.enabled = LocalNotification.IsEnabled;

        m_textVersion.text = string.Format("Ver. {0}", ApplicationMain.ClientVersion);
        m_textUserId.text = SPASUnityManager.Instance.UserID.ToString();

        CommonLogic.EnableSprite(m_imageGameCenter, m_spriteGameCenter_AOS);

        float height = 930f;

        m_imageUIBackground.rectTransform.anchoredPosition = new Vector2(0f, 14f);
        m_imageUIBackground.rectTransform.sizeDelta = new Vector2(689f, height);

        checkAttendanceRedDot();
    }

    /// <summary>
    /// Loads the saved attendance list and scans every entry. The dot is enabled if at least one
    /// entry's lastCheckTime is earlier than TodayResetTime. For example, an entry last checked
    /// before this reset lights the dot. With an empty list the flag stays false and the dot is
    /// hidden.
    /// </summary>
    private void checkAttendanceRedDot()
    {
        var list = ClientSaveData.LoadAttendanceInfoList();
        var notCheckedFlag = false;
        var recentResetWeekTime = ClientTimeManager.Instance.TodayResetTime;

        for (var i = 0; i < list.attendanceInfoList.Count; i++)
        {
            if (list.attendanceInfoList[i].lastCheckTime < recentResetWeekTime)
            {
                notCheckedFlag = true;
            }
        }
        m_imageAttendanceRedDot.enabled = notCheckedFlag;
    }

    /// <summary>
    /// Flips the mute flag and then reads it back from SoundManager, so the checkmark shows the
    /// stored value.
    /// </summary>
    public void OnClickBGMOption()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        SoundManager.Instance.BGMMute = !SoundManager.Instance.BGMMute;
        m_imageCheckBGM.enabled = !SoundManager.Instance.BGMMute;
    }

    public void OnClickSFXOption()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        SoundManager.Instance.SFXMute = !SoundManager.Instance.SFXMute;
        m_imageCheckSFX.enabled = !SoundManager.Instance.SFXMute;
    }

    public void OnClickVibrateOption()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        SoundManager.Instance.Vibrate = !SoundManager.Instance.Vibrate;
        m_imageCheckVibrate.enabled = SoundManager.Instance.Vibrate;
    }

    public void OnClickPushOption()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Push state lives in LocalNotification.IsEnabled, not in SoundManager. The flipped value
        // is written there and then reused for the checkmark.
        bool flag = LocalNotification.IsEnabled;
        flag = !flag;
        LocalNotification.IsEnabled = flag;
        m_imageCheckPush.enabled = flag;
    }

    public void OnClickClostButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent(0);
    }

    /// <summary>
    /// Asks the server for a move key for the current data packet. The indicator is turned on here.
    /// The error branch turns it off, and on success moveChangeDataScene turns it off after the
    /// scene change. The error alert looks up the text key "popup_desc_" followed by
    /// error.ToString(), so each error value needs a matching string entry.
    /// </summary>
    public void OnClickSaveButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        UIIndicator.Display(true);
        string clientDataPacketString = ClientSaveDataVersionManager.GenerateClientDataPacket();
        SPASUnityManager.Instance.UserDataGenerateMoveKey(clientDataPacketString, (key) =>
        {
            // The key is persisted before the dungeon is torn down and the scene changes.
            PlayerPrefsSerializer.SetString(dataSavingFlagKey, key);
            
            // The current dungeon is moved to kStop before Dispose, so it is stopped before its
            // resources are released ahead of the scene switch.
            DungeonManager.Instance.GetCurrentDungeon().ChangeState(DungeonState.kStop);
            DungeonManager.Instance.GetCurrentDungeon().Dispose();
            
                // The coroutine is started by its name string, so renaming moveChangeDataScene
                // requires updating this string too.
                StartCoroutine("moveChangeDataScene");
        }, (error) =>
        {
            UIIndicator.Display(false);
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), null, false);
        });
    }

    /// <summary>
    /// Shows a confirmation alert first. Only button index 1 uploads the packet with UserDataSave.
    /// Success and failure both hide the indicator before showing their alert, and failure uses the
    /// same "popup_desc_" plus error string lookup as OnClickSaveButton.
    /// </summary>
    public void OnClickSaveUserDataButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        PopupViewDelegate viewDelegate = new PopupViewDelegate();
        viewDelegate.ButtonClicked += (index) =>
        {
            if (index == 1)
            {
                UIIndicator.Display(true);
                string clientDataPacketString = ClientSaveDataVersionManager.GenerateClientDataPacket();
                SPASUnityManager.Instance.UserDataSave(clientDataPacketString, () =>
                {
                    UIIndicator.Display(false);
                    UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_saveuserdata_success"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_saveuserdata_success"), null, false);
                }, (error) =>
                {
                    UIIndicator.Display(false);
                    UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), null, false);
                });
            }
        };
        UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_saveuserdata"),
            LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_saveuserdata"), viewDelegate, true);
    }


    /// <summary>
    /// Waits one second before switching to the kChangeData scene. WaitForSeconds counts scaled
    /// time, so a timeScale of 0 would hold the switch. It then hides the indicator left on by
    /// OnClickSaveButton and reports button index 0.
    /// </summary>
    private IEnumerator moveChangeDataScene()
    {
        yield return new WaitForSeconds(1.0f);
        
        SceneManager.Instance.ChangeScene(SceneType.kChangeData);
        UIIndicator.Display(false);
        buttonClickEvent(0);
    }

    /// <summary>
    /// Loading is blocked when the parsed client version is below the server's NewClientVersion.
    /// For example, a parsed 5 against a required 6 shows the update prompt, and button index 1 of
    /// that prompt opens MarketUrl. An equal or higher version skips the prompt and opens the data
    /// change popup.
    /// </summary>
    public void OnClickLoadButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        int version = CommonLogic.ParseVersion(ApplicationMain.ClientVersion);
        if(version < ServerStatusChecker.serviceStatusInfo.NewClientVersion)
        {
            PopupViewDelegate viewDelegate = new PopupViewDelegate();
            viewDelegate.ButtonClicked += (index) =>
            {
                if (index == 1)
                    Application.OpenURL(ServerStatusChecker.serviceStatusInfo.MarketUrl);
            };
            UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_title_loaddata_fail1"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_loaddata_fail1"), viewDelegate, true);

            return;
        }

        // 데이터 불러오기 팝업 띄우기
        UIManager.Instance.PopupController.DisplayChangeDataPopup();
    }

    /// <summary>
    /// Picks the page by current language: one page each for Korean and Japanese, and a shared
    /// fallback for every other language. OnClickPrivacyPolicyButton and UITermsPopup use the same
    /// three-way choice.
    /// </summary>
    public void OnClickTermsButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if(LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
            Application.OpenURL("http://blog.example/2017/01/terms-ko.html");
        else if(LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kJapanese)
            Application.OpenURL("https://blog.example/2019/04/terms-ja.html");
        else
            Application.OpenURL("http://blog.example/2017/05/terms-of-service.html");    
    }

    public void OnClickPrivacyPolicyButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if(LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
            Application.OpenURL("http://blog.example/2017/01/privacy-ko.html");
        else if(LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kJapanese)
            Application.OpenURL("https://blog.example/2019/04/privacy-ja.html");
        else
            Application.OpenURL("http://blog.example/2017/05/privacy-policy.html");
    }

    /// <summary>
    /// Reports index 0 before opening the tip popup, the same order OnClickAttendanceButton uses.
    /// </summary>
    public void OnClickGameTipButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        buttonClickEvent(0);
        UIManager.Instance.PopupController.DisplayGameTipPopup();
    }
    
    public void OnClickContactButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        CommonLogic.ShowContectUsMail();
    }

    public void OnClickCouponButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        UIManager.Instance.PopupController.DisplayCouponPopup();
    }

    /// <summary>
    /// Collects the IDs of type-1 attendance data whose window contains the current UTC time, finds
    /// or creates a saved entry for each, and opens one attendance popup per ID. Newly created
    /// entries are only added to the loaded list; nothing here writes the list back.
    /// </summary>
    public void OnClickAttendanceButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        var attendanceInfoList = ClientSaveData.LoadAttendanceInfoList();
        var dic = LogicDataManager.Instance.AttendanceDataStorage.AttendanceDataDict;
        List<int> currentAttendance = new List<int>();
        var currentTime = ClientTimeManager.Instance.UtcTime;

        foreach (var d in dic)
        {
            // The window is half-open. With start_time at 10:00 and end_time at 12:00, a current
            // time of 10:00 matches and 12:00 does not.
            if (d.Value.start_time <= currentTime && d.Value.end_time > currentTime && d.Value.type == 1)
            {
                currentAttendance.Add(d.Key);
            }
        }

        for (int i = 0; i < currentAttendance.Count; i++)
        {
            var attendanceInfo = attendanceInfoList.attendanceInfoList.Find(x => x.id == currentAttendance[i]);
            if (attendanceInfo == null)
            {
                attendanceInfo = new AttendanceInfo();
                attendanceInfo.id = currentAttendance[i];
                attendanceInfo.receivedCount = 0;
                // A new entry is backdated two days from the current UTC time, so its
                // lastCheckTime starts earlier than the current time.
                attendanceInfo.lastCheckTime = currentTime.AddDays(-2);

                attendanceInfoList.attendanceInfoList.Add(attendanceInfo);
            }

            // Each call receives the same shared list together with the entry for one ID. With two
            // active IDs, two popups are requested.
            UIManager.Instance.PopupController.DisplayAttendancePopup(attendanceInfoList, attendanceInfo);
        }

        buttonClickEvent(0);
    }

    public void OnClickCopyUserId()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // Copies the text DrawPopup set from UserID, so the clipboard holds whatever the label
        // currently shows.
        UniClipboard.SetText(m_textUserId.text);
        UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_copyclipboard"), null, false);
    }

    public void OnClickGameCenterButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));

        // When the local user is not authenticated, the click only plays the sound.
        if(Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
    }

    public void OnClickChangeLanguageButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));
        
        UIManager.Instance.PopupController.DisplayChangeLanguagePopup();
    }
    
    public void OnClickNoticeButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_pagePop));
        
        // Korean uses one live-ops key, and every other language uses the other key.
        if(LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
            SystemManager.Instance.ShowLiveOpsPopup("notice");
        else
            SystemManager.Instance.ShowLiveOpsPopup("notice_en");
    } 
}
