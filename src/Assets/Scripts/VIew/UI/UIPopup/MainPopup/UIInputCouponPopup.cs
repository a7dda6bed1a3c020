/*
 * Redeems a coupon code through the SPASUnity service and turns the returned rewards into entries
 * in the local post list. A package reward (RewardType 0) expands into one post per target in the
 * package table, and any other reward becomes a single post. Every post uses the title and message
 * keys of mail data entry 999 and expires 2592000 seconds (30 days) after the current UTC time.
 * After the list is saved, the game UI's new-post marker is turned on, a confirmation alert is
 * shown and the popup closes with Ok. The bottom banner is shown while the popup is enabled and
 * hidden when it is disabled. Service start-up and error handling follow the same start, wait and
 * retry pattern used by the other input popups.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using System.Collections;
using System.Collections.Generic;

public class UIInputCouponPopup : UIPopupBase
{
    [SerializeField] private InputField m_inputField;

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kInputCoupon;
    }

    public override void EnablePopup()
    {
        TMonoSingleton<ADManager>.Instance.ShowBottomBanner();
    }

    public override void DisablePopup()
    {
        TMonoSingleton<ADManager>.Instance.HideBottomBanner();
    }

    public void DrawPopup()
    {
    }

    public void OnClickOkayButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // The code is sent exactly as typed, without trimming.
        string key = this.m_inputField.text;
        StartCoroutine(useCoupon(key));
    }

    private IEnumerator useCoupon(string key)
    {
        UIIndicator.Display(true, true);
        if (PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsEnableService())
        {
            PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.CouponUse(key,
                (SPASProtocol.RewardResultInfo reward) =>
                {
                    DSClientData.PostInfoList postInfoList = ClientSaveData.LoadPostInfoList();
                    // Indexing with 999 throws if the mail data has no such entry, before any post
                    // is added.
                    MailData mailData = TMonoSingleton<LogicDataManager>.Instance.MailDataStorage.MailDataDict[999];

                    for (int i = 0; i < reward.RewardList.Count; ++i)
                    {
                        if (reward.RewardList[i].RewardType == 0)
                        {
                            // The package's own targets supply id, type and count, so the reward's
                            // Amount and Param are not used for packages.
                            List<PackageTableTargetData> packageList = TMonoSingleton<LogicDataManager>.Instance.PackageTableDataStorage.PackageTableDataDict[reward.RewardList[i].TypeID].packageTableTargetList;
                            for (int j = 0; j < packageList.Count; ++j)
                            {
                                DSClientData.PostInfo postInfo = new DSClientData.PostInfo();
                                postInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(2592000);
                                postInfo.titleKey = mailData.name;
                                postInfo.messageKey = mailData.desc;
                                postInfo.rewardInfo = new DSClientData.PostRewardInfo();
                                postInfo.rewardInfo.id = packageList[j].id;
                                postInfo.rewardInfo.costType = packageList[j].type;
                                postInfo.rewardInfo.amount = packageList[j].count;
                                postInfoList.postInfoList.Add(postInfo);
                            }
                        }
                        else
                        {
                            DSClientData.PostInfo postInfo = new DSClientData.PostInfo();
                            postInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(2592000);
                            postInfo.titleKey = mailData.name;
                            postInfo.messageKey = mailData.desc;
                            postInfo.rewardInfo = new DSClientData.PostRewardInfo();
                            postInfo.rewardInfo.id = reward.RewardList[i].TypeID;
                            postInfo.rewardInfo.costType = reward.RewardList[i].RewardType;

                            // With no Param the amount is just Amount. Otherwise Amount is
                            // multiplied by the value that ConvertAlphabetUnitStringToDoubleValue
                            // gives for Param.
                            postInfo.rewardInfo.amount = string.IsNullOrEmpty(reward.RewardList[i].Param) ? reward.RewardList[i].Amount : reward.RewardList[i].Amount * CommonLogic.ConvertAlphabetUnitStringToDoubleValue(reward.RewardList[i].Param);
                            postInfoList.postInfoList.Add(postInfo);
                        }
                    }
                    // The list is saved once, after all rewards are added, so a throw inside the
                    // loop leaves the saved list unchanged.
                    ClientSaveData.SavePostInfoList(postInfoList);

                    (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage(true);

                    UIIndicator.Display(false, true);
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_receivecouponreward"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_receivecouponreward"),
                        null);
                    // The popup closes with Ok only on success. On error the alert appears but the
                    // popup stays open for another try.
                    buttonClickEvent((int)ButtonType.kOk);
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
            // Retries only while the service is enabled or still starting. If neither holds, the
            // popup stays open with the indicator hidden.
            if (PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsEnableService() || PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>.Instance.IsStartingService())
            {
                StartCoroutine(useCoupon(key));
            }
        }
    }

    public void OnClickCancelButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent((int)ButtonType.kCancel);
    }
}
