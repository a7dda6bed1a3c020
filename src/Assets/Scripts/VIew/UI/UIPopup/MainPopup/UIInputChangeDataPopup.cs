/*
 * Replaces this device's game data with data fetched under a key the user types. The key is sent
 * to the SPASUnity service, the returned user data string is overlaid onto the local client save,
 * dependent managers are re-initialized, and the game scene is reloaded. If the service is not
 * enabled, the routine starts it, waits one second and runs itself again as long as the service
 * reports enabled or starting. A server error hides the indicator and shows an alert whose text
 * key is "popup_desc_" followed by the error name.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using System.Collections;

public class UIInputChangeDataPopup : UIPopupBase
{
    [SerializeField] private InputField m_inputField;
    [SerializeField] private Text m_textDescription;
    [SerializeField] private UserGameDefaultSetting m_userGameDefaultSetting;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kInputChangeData;
    }

    public void DrawPopup()
    {
    }

    public void OnClickOkayButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // Only space characters are removed, and the cleaned key is written back so the field
        // shows exactly what is sent.
        string key = this.m_inputField.text.Replace(" ", string.Empty);
        m_inputField.text = key;
        StartCoroutine(okayRoutine(key));
    }

    private IEnumerator okayRoutine(string key)
    {
        UIIndicator.Display(true, true);
        // In this branch nothing is yielded, so the request is sent on the coroutine's first step
        // and the rest happens in the callbacks.
        if(PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsEnableService())
        {
            PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.UserDataLoadMoveKey(key,
                (string userData) =>
                {
                    TMonoSingleton<TutorialManager>.Instance.ClearTutorialPopups();
                    // Tutorial popups are cleared and the current dungeon is stopped before the
                    // save is overwritten.
                    TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().ChangeState(DungeonState.kStop);

                    // Started by method name, so renaming overlayClientData breaks this call
                    // without a compile error.
                    StartCoroutine("overlayClientData", userData);
                },
                (SPASProtocol.RequestErrorType error) =>
                {
                    UIIndicator.Display(false, true);
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())),
                        null);
                });
        }
        else
        {
            PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.StartService();
            yield return new WaitForSeconds(1.0f);
            UIIndicator.Display(false, true);
            // If the service is neither enabled nor starting, nothing more happens and the popup
            // stays open with the indicator hidden. Otherwise a fresh routine retries, and it can
            // keep doing so once per second.
            if (PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsEnableService() || PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsStartingService())
            {
                StartCoroutine(okayRoutine(key));
            }
        }
    }

    private IEnumerator overlayClientData(string userData)
    {
        yield return new WaitForSeconds(1.0f);

        // The overlay must come first, because the three initializations below read the data it
        // writes.
        ClientSaveDataVersionManager.OverlayClientDataPacket(userData);

        TMonoSingleton<DailyMissionManager>.Instance.Initialize();
        TMonoSingleton<UserManager>.Instance.InitializeReincarnationCount();
        TMonoSingleton<UserManager>.Instance.userPet.UpdateUserPetCollectionInfoList();

        PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.StartService();

        UIIndicator.Display(false, true);
        // reloadGame is passed as the callback to run after LoadingGameScene.
        m_userGameDefaultSetting.LoadingGameScene(reloadGame);
    }

    private void reloadGame()
    {
        TMonoSingleton<MonsterGroupManager>.Instance.ClearMonsterRenderers();

        // The scene and fade type depend only on whether this preference key exists.
        if (PlayerPrefsSerializer.HasKey("datasavingflagkey"))
        {
            TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kChangeData, null, null, false, SceneTransitionAnimationType.kFadeInOutBlack);
        }
        else
        {
            TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kGame, null, null, false, SceneTransitionAnimationType.kFadeInOut);
        }
    }

    public void OnClickCancelButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent((int)ButtonType.kCancel);
    }
}
