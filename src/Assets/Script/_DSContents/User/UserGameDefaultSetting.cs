/*
 * Runs the first-entry setup steps in a fixed order on one coroutine: nickname, a one-time reward
 * notice, then the first character choice, and finally the completion callback. Each step that
 * opens a popup polls a local flag once per frame until a ButtonClicked handler on that popup's
 * PopupViewDelegate sets it, so the chain does not advance while such a popup is waiting.
 */
using PelbeLor.Library;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// DS 유저를 설정 하는 곳
/// </summary>
public class UserGameDefaultSetting : MonoBehaviour
{
    public void LoadingGameScene(Action taskDone)
    {
        // Started by method name, so the string must match loadingGameSceneRoutine exactly; a
        // rename breaks it without a compile error.
        this.StartCoroutine("loadingGameSceneRoutine", taskDone);
    }

    IEnumerator loadingGameSceneRoutine(Action taskDone)
    {
        // 0. 닉네임 설정
        yield return StartCoroutine(checkNicknameSetting());

        // 0. 보상 정보 입력
        if (ClientSaveData.checkSeason1RewardInformation())
        {
            // The saved notice flag is removed only when the button is pressed, so leaving the
            // game before that shows the notice again next time.
            bool userRewardInformationChecked = false;

            PopupViewDelegate viewDelegate = new PopupViewDelegate();
            viewDelegate.ButtonClicked += (index) =>
            {
                userRewardInformationChecked = true;
                ClientSaveData.RemoveSeason1RewardInformation();
            };

            string header = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("update_reward_popup_name");
            string body = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("update_reward_popup_desc");

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(header, body, viewDelegate, false, false);

            while (userRewardInformationChecked == false)
            {
                yield return null;
            }
        }

        // 1. 첫 번째 캐릭터 설정
        yield return StartCoroutine(checkFirstCharacterSetting());

        // 2. 게스트 설정 종료
        if (taskDone != null) taskDone();
    }

    IEnumerator checkNicknameSetting()
    {
        // A non-empty nickname already on SPASUnityManager skips the popup, and the loop below
        // ends at once.
        bool settingDone = !String.IsNullOrEmpty(PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.Nickname);

        if (settingDone == false) // 닉네임 설정 필요
        {
            PopupViewDelegate nicknameSettingDoneDelegate = new PopupViewDelegate();
            nicknameSettingDoneDelegate.ButtonClicked += (index) =>
            {
                settingDone = true;
            };

            PopupViewDelegate viewDelegate = new PopupViewDelegate();
            // Finishing the nickname popup only opens a confirmation alert; settingDone becomes
            // true when that alert's button is pressed.
            viewDelegate.ButtonClicked += (index) =>
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_nicknamesettingdone"),
                    nicknameSettingDoneDelegate,
                    false,
                    false
                    );
            };
            TMonoSingleton<UIManager>.Instance.PopupController.DisplaySetNicknamePopup(viewDelegate);
        }

        while (settingDone == false)
        {
            yield return null;
        }
    }

    IEnumerator checkFirstCharacterSetting()
    {
        DSClientData.CharacterGrowthInfoList characterGrowthInfoList = ClientSaveData.LoadCharacterGrowthInfoList();

        bool settingDone = characterGrowthInfoList != null && characterGrowthInfoList.characterGrowthInfoList.Count > 0;

        if (settingDone == false)
        {
            PopupViewDelegate viewDelegate = new PopupViewDelegate();
            viewDelegate.ButtonClicked += (index) =>
            {
                settingDone = true;
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplaySelectFirstCharacterPopup(viewDelegate, true);
        }

        // If the popup never raises ButtonClicked, the routine waits here indefinitely and
        // taskDone is never called.
        while (settingDone == false)
        {
            yield return null;
        }
    }
}
