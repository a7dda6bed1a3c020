/*
 * Shows a mailbox popup that merges two mail sources into one scrolling list: server mail held in
 * UserManager's userPost and client-side mail loaded through ClientSaveData into m_postInfoList.
 * DrawPopup must run first, because it loads m_postInfoList, which every other method
 * dereferences. List indices cover server posts first and client posts after them, so an index
 * minus the server count addresses the client list in updateCell and cellSelected. Claiming grants
 * rewards through UserManager.AddReward. Client mail is granted directly, then removed and
 * re-saved. Server mail is granted inside the GetPost or GetPosts callbacks. Afterwards
 * RefreshCells or RefillCells recounts the posts and redraws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using SPASProtocol;
using DSClientData;

public class UIPostBoxPopup : UIPopupBase
{
    /// <summary>
    /// Virtualized list whose totalCount is kept at server post count plus client post count, with
    /// updateCell filling each visible cell.
    /// </summary>
    [SerializeField] private LoopVerticalScrollRect m_scrollRect = null;
    /// <summary>
    /// Shown in place of the scroll rect whenever the combined post count is zero.
    /// </summary>
    [SerializeField] private GameObject m_objectEmptyView = null;
    [SerializeField] private Text m_textDescription = null;
    /// <summary>
    /// Backgrounds alternate by index parity in updateCell: even rows get background 1 and odd rows
    /// background 2.
    /// </summary>
    [SerializeField] private Sprite m_spriteBackground1 = null;
    [SerializeField] private Sprite m_spriteBackground2 = null;

    /// <summary>
    /// Client-side mail, loaded and pruned by DrawPopup; it is null until then, so methods that
    /// read it assume DrawPopup has already run.
    /// </summary>
    private PostInfoList m_postInfoList = null;

    public UIPostBoxPopup()
    {
    }

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kPostBox;
    }

    public override void EnablePopup()
    {
        ADManager.Instance.ShowBottomBanner();
    }

    public override void DisablePopup()
    {
        ADManager.Instance.HideBottomBanner();
    }

    public override bool OnBackPressed()
    {
        // While ignoreESCKey is set, the back key is consumed and the popup is not closed.
        if (ignoreESCKey)
            return true;
        // Before reporting button 0, the game UI's new-post marker is set from the combined count
        // of remaining client and server posts, as CancelButtonClicked also does.
        if (this.IsActive())
        {
            (UIManager.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage((m_postInfoList.postInfoList.Count + UserManager.Instance.userPost.postInfos.Count) > 0);
            this.buttonClickEvent(0, true);
            return true;
        }
        return false;
    }

    public void DrawPopup()
    {
        // A missing save gives an empty list. Otherwise, client posts whose expiredTime is at or
        // before the current UTC time are dropped, and the pruned list is saved back at once.
        this.m_postInfoList = ClientSaveData.LoadPostInfoList();
        if( this.m_postInfoList == null )
        {
            this.m_postInfoList = new PostInfoList();
        }
        else
        {
            var serverTime = ClientTimeManager.Instance.UtcTime;
            this.m_postInfoList.postInfoList.RemoveAll(x => (x.expiredTime <= serverTime));
            ClientSaveData.SavePostInfoList(this.m_postInfoList);
        }

        // Server mail is pruned separately, then the count combines both sources. For example, 3
        // server posts and 2 client posts give cells 0 to 2 for server mail and cells 3 to 4 for
        // client mail.
        UserManager.Instance.userPost.RemoveExpiredPost();
        this.m_scrollRect.prefabName = "Post Cell";
        this.m_scrollRect.totalCount = UserManager.Instance.userPost.postInfos.Count + this.m_postInfoList.postInfoList.Count;
        this.m_scrollRect.SetUpdateCellEvent(this.updateCell);

        // With zero posts the scroll rect is hidden and the empty view shown instead.
        if (this.m_scrollRect.totalCount > 0)
        {
            this.m_scrollRect.gameObject.SetActive(true);
            this.m_objectEmptyView.SetActive(false);
        }
        else
        {
            this.m_scrollRect.gameObject.SetActive(false);
            this.m_objectEmptyView.SetActive(true);
        }
    }

    /// <summary>
    /// Recounts after expiry pruning and rebuilds cells from index 0; used after claim-all, where
    /// the list can shrink by many rows. Unlike RefreshCells, it does not update the game UI's
    /// new-post marker.
    /// </summary>
    public void RefillCells()
    {
        UserManager.Instance.userPost.RemoveExpiredPost();
        this.m_scrollRect.totalCount = UserManager.Instance.userPost.postInfos.Count + this.m_postInfoList.postInfoList.Count;

        if (this.m_scrollRect.totalCount > 0)
        {
            this.m_scrollRect.gameObject.SetActive(true);
            this.m_objectEmptyView.SetActive(false);
            this.m_scrollRect.RefillCells(0);
        }
        else
        {
            this.m_scrollRect.gameObject.SetActive(false);
            this.m_objectEmptyView.SetActive(true);
        }
    }

    /// <summary>
    /// Recounts after expiry pruning and redraws the existing cells in place after a single claim.
    /// It then updates the game UI's new-post marker from the remaining total.
    /// </summary>
    public void RefreshCells()
    {
        UserManager.Instance.userPost.RemoveExpiredPost();
        this.m_scrollRect.totalCount = UserManager.Instance.userPost.postInfos.Count + this.m_postInfoList.postInfoList.Count;

        if (this.m_scrollRect.totalCount > 0)
        {
            this.m_scrollRect.gameObject.SetActive(true);
            this.m_objectEmptyView.SetActive(false);
            this.m_scrollRect.RefreshCells();
        }
        else
        {
            this.m_scrollRect.gameObject.SetActive(false);
            this.m_objectEmptyView.SetActive(true);
        }
        (UIManager.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage((m_postInfoList.postInfoList.Count + UserManager.Instance.userPost.postInfos.Count) > 0);
    }

    /// <summary>
    /// An index past the combined total is ignored. Below the server count a cell shows a server
    /// post; otherwise it shows the client post at index minus that count. Every fill re-registers
    /// cellSelected as the cell's selection callback.
    /// </summary>
    private void updateCell(GameObject cellObject, int index)
    {
        var userPostList = UserManager.Instance.userPost.postInfos;
        if (index >= userPostList.Count + this.m_postInfoList.postInfoList.Count)
            return;

        UIPostCell cell = cellObject.GetComponent<UIPostCell>();
        cell.SetSelectedEvent(this.cellSelected);

        cell.SetBackgroundSprite(((index % 2) == 0) ? this.m_spriteBackground1 : this.m_spriteBackground2);
        if (index < userPostList.Count)
            cell.SetPostInfo(index, userPostList[index]);
        else
            cell.SetPostInfo(index, this.m_postInfoList.postInfoList[index - userPostList.Count]);
    }

    /// <summary>
    /// Claims the post at a combined-list index. clientPostInfo stays null for server posts, and
    /// later steps use that to tell the two sources apart.
    /// </summary>
    private void cellSelected(int index)
    {
        DSClientData.PostInfo clientPostInfo = null;
        CostType rewardType;

        if (index < UserManager.Instance.userPost.postInfos.Count)
            rewardType = (CostType)UserManager.Instance.userPost.postInfos[index].Reward.RewardType;
        else
        {
            clientPostInfo = this.m_postInfoList.postInfoList[index - UserManager.Instance.userPost.postInfos.Count];
            rewardType = (CostType)clientPostInfo.rewardInfo.costType;
        }

        // isClientPostPet is true for every client post, whatever its reward type.
        bool isClientPostPet = clientPostInfo != null;
        RandomTableTargetData targetData = new RandomTableTargetData();
        targetData.target = (int)rewardType;
        // Client posts carry amount and id directly. Server rewards multiply Amount by the value
        // parsed from Param when Param is non-empty, and otherwise use Amount unchanged.
        if(isClientPostPet)
        {
            targetData.count = clientPostInfo.rewardInfo.amount;
            targetData.option = clientPostInfo.rewardInfo.id;
        }
        else
        {
            var serverReward = UserManager.Instance.userPost.postInfos[index].Reward;
            targetData.count = 
                !string.IsNullOrEmpty(serverReward.Param) ? 
                serverReward.Amount * CommonLogic.ConvertAlphabetUnitStringToDoubleValue(serverReward.Param) : 
                serverReward.Amount;
            targetData.option = UserManager.Instance.userPost.postInfos[index].Reward.TypeID;
        }

        PetData petData = null;
        // A pet reward whose PetData has pet_type 1 is refused with an alert, and nothing is
        // claimed, when owned kPet pets already reach PetInventorySlotCount. A reward id missing
        // from PetDataDict skips this check.
        if (CostType.kPet == rewardType)
        {
            if (LogicDataManager.Instance.PetDataStorage.PetDataDict.TryGetValue(targetData.option, out petData))
            {
                if (1 == petData.pet_type)
                {
                    List<Pet> petList = UserManager.Instance.userPet.pets.FindAll(x => PetType.kPet == x.petType);
                    if (UserManager.Instance.PetInventorySlotCount <= petList.Count)
                    {
                        UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information"), LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_notenoughpetslot"), null);
                        return;
                    }
                }
            }
        }

        // Finding a reward-owned passive with the same id, or any kGameSpeed_Fix passive when the
        // new passive is also a game-speed buff, opens a confirmation popup. The claim then
        // happens only if button 1 is pressed.
        if (CostType.kPassive == rewardType)
        {
            // The dictionary indexer throws if targetData.option has no PassiveData entry.
            PassiveData passiveData = LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[targetData.option];
            List<Passive> inventoryPassive = UserManager.Instance.userPlayer.userPassive.GetPassives(PassiveOwnerType.kReward);
            bool isGameSpeedBuff = passiveData.target_type == (int)PassiveTargetType.kGameSpeed_Fix;
            Passive findPassive = inventoryPassive.Find(x => (isGameSpeedBuff && x.targetType == PassiveTargetType.kGameSpeed_Fix) || x.id == targetData.option);
            if (findPassive != null)
            {
                PopupViewDelegate popupViewDelegate = new PopupViewDelegate();
                popupViewDelegate.ButtonClicked += (int buttonIndex) =>
                {
                    // Runs the same two claim paths as the unconfirmed case below, but only after
                    // confirmation.
                    if (buttonIndex == 1)
                    {
                        if (clientPostInfo != null)
                        {
                            this.m_postInfoList.postInfoList.Remove(clientPostInfo);
                            ClientSaveData.SavePostInfoList(this.m_postInfoList);
                            UserManager.Instance.AddReward(targetData, !clientPostInfo.titleUseStringKey ? clientPostInfo.titleKey : LogicDataManager.Instance.StringBagStorage.GetString(clientPostInfo.titleKey));
                            RefreshCells();
                        }
                        else
                        {
                            // The post is taken before the asynchronous request, and its Title
                            // labels every reward granted in the callback.
                            var postInfo = UserManager.Instance.userPost.postInfos[index];
                            UserManager.Instance.userPost.GetPost(UserManager.Instance.userPost.postInfos[index].PostID, (List<RewardResultInfo> result) =>
                            {
                                if (null != result && result.Count > 0)
                                {
                                    for (int i = 0; i < result[0].RewardList.Count; ++i)
                                    {
                                        RandomTableTargetData targetRandomData = new RandomTableTargetData();
                                        targetRandomData.target = result[0].RewardList[i].RewardType;
                                        targetRandomData.option = result[0].RewardList[i].TypeID;
                                        targetRandomData.count =
                                            !string.IsNullOrEmpty(result[0].RewardList[i].Param) ?
                                            result[0].RewardList[i].Amount * CommonLogic.ConvertAlphabetUnitStringToDoubleValue(result[0].RewardList[i].Param) :
                                            result[0].RewardList[i].Amount;
                                        if (postInfo != null)
                                            UserManager.Instance.AddReward(targetRandomData, postInfo.Title);
                                    }
                                    RefreshCells();
                                }
                            });
                        }
                    }
                };
                UIManager.Instance.PopupController.DisplayAlertPopup(LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_information")
                    , LogicDataManager.Instance.StringBagStorage.GetString("popup_desc_mail_gamespeed_buy"), popupViewDelegate, true);
                return;
            }
        }

        // The client post is removed and the list saved before the reward is granted, then the
        // cells are refreshed.
        if (clientPostInfo != null)
        {
            this.m_postInfoList.postInfoList.Remove(clientPostInfo);
            ClientSaveData.SavePostInfoList(this.m_postInfoList);
            UserManager.Instance.AddReward(targetData, !clientPostInfo.titleUseStringKey ? clientPostInfo.titleKey : LogicDataManager.Instance.StringBagStorage.GetString(clientPostInfo.titleKey));
            RefreshCells();
        }
        else
        {
            var postInfo = UserManager.Instance.userPost.postInfos[index];
            // Only the first RewardResultInfo's RewardList is granted, each item scaled by Param
            // as above. Cells refresh only when a non-empty result arrives.
            UserManager.Instance.userPost.GetPost(UserManager.Instance.userPost.postInfos[index].PostID, (List<RewardResultInfo> result) =>
            {
                if (null != result && result.Count > 0)
                {
                    for (int i = 0; i < result[0].RewardList.Count; ++i)
                    {
                        RandomTableTargetData targetRandomData = new RandomTableTargetData();
                        targetRandomData.target = result[0].RewardList[i].RewardType;
                        targetRandomData.option = result[0].RewardList[i].TypeID;
                        targetRandomData.count =
                            !string.IsNullOrEmpty(result[0].RewardList[i].Param) ?
                            result[0].RewardList[i].Amount * CommonLogic.ConvertAlphabetUnitStringToDoubleValue(result[0].RewardList[i].Param) :
                            result[0].RewardList[i].Amount;
                        if (postInfo != null)
                            UserManager.Instance.AddReward(targetRandomData, postInfo.Title);
                    }
                    RefreshCells();
                }
            });
        }
    }

    /// <summary>
    /// Claims everything in two phases: client posts synchronously through getAllClientPost, then
    /// server posts in one GetPosts request. The indicator covers only the client phase and is
    /// hidden again before the server request is made.
    /// </summary>
    public void OnClickGetAllButton()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        this.m_scrollRect.StopMovement();

        UIIndicator.Display(true);

        getAllClientPost();

        UIIndicator.Display(false);

        if (UserManager.Instance.userPost.postInfos.Count > 0)
        {
            // Server posts with reward type 10, 11 or 12 are left out of claim-all and stay in the
            // list; getAllClientPost skips the same three cost types.
            List<SPASProtocol.PostInfo> serverPost = UserManager.Instance.userPost.postInfos.FindAll(x => !(x.Reward.RewardType == 12 || x.Reward.RewardType == 10 || x.Reward.RewardType == 11));

            // descriptionList is built in step with serverPost, so result i is labelled with the
            // title of request i. A fixed fallback label is used for null posts or when results
            // outnumber titles.
            List<string> descriptionList = new List<string>();
            for (int i = 0; i < serverPost.Count; ++i)
            {
                descriptionList.Add(serverPost[i] == null ? "서버우편" : serverPost[i].Title);
            }
            // Every item of every result is granted with the same Param scaling used in
            // cellSelected. RefillCells runs whether or not any results came back.
            UserManager.Instance.userPost.GetPosts(serverPost.ConvertAll(x => x.PostID), (List<RewardResultInfo> result) =>
            {
                if (null != result && result.Count > 0)
                {
                    for (int i = 0; i < result.Count; ++i)
                    {
                        if (null != result[i].RewardList && result[i].RewardList.Count > 0)
                        {
                            for (int j = 0; j < result[i].RewardList.Count; ++j)
                            {
                                RandomTableTargetData targetRandomData = new RandomTableTargetData();
                                targetRandomData.target = result[i].RewardList[j].RewardType;
                                targetRandomData.option = result[i].RewardList[j].TypeID;
                                targetRandomData.count =
                                    !string.IsNullOrEmpty(result[i].RewardList[j].Param) ?
                                    result[i].RewardList[j].Amount * CommonLogic.ConvertAlphabetUnitStringToDoubleValue(result[i].RewardList[j].Param) :
                                    result[i].RewardList[j].Amount;
                                string description = i >= descriptionList.Count ? "서버우편" : descriptionList[i];
                                UserManager.Instance.AddReward(targetRandomData, description);
                            }
                        }
                    }
                }
                this.RefillCells();
            });
        }
        else
        {
            // With no server posts only the client phase ran, so the list is just rebuilt.
            RefillCells();
        }
    }

    /// <summary>
    /// Grants each client post except cost types 10, 11 and 12. Granted posts are collected and
    /// removed only after the loop, so the loop index stays valid. The list is saved once at the
    /// end, and nothing is saved when the list was empty.
    /// </summary>
    private void getAllClientPost()
    {
        List<DSClientData.PostInfo> removalClientPost = new List<DSClientData.PostInfo>();
        if (this.m_postInfoList.postInfoList.Count > 0)
        {
            for (int i = 0; i < this.m_postInfoList.postInfoList.Count; ++i)
            {
                if (m_postInfoList.postInfoList[i].rewardInfo.costType == 12 ||
                    m_postInfoList.postInfoList[i].rewardInfo.costType == 10 ||
                    m_postInfoList.postInfoList[i].rewardInfo.costType == 11)
                    continue;

                var postInfo = m_postInfoList.postInfoList[i];
                RandomTableTargetData targetData = new RandomTableTargetData();
                targetData.target = postInfo.rewardInfo.costType;
                targetData.count = postInfo.rewardInfo.amount;
                targetData.option = postInfo.rewardInfo.id;
                UserManager.Instance.AddReward(targetData, !postInfo.titleUseStringKey ? postInfo.titleKey : LogicDataManager.Instance.StringBagStorage.GetString(postInfo.titleKey));
                removalClientPost.Add(this.m_postInfoList.postInfoList[i]);
            }
            for (int i = 0; i < removalClientPost.Count; ++i)
            {
                this.m_postInfoList.postInfoList.Remove(removalClientPost[i]);
            }
            ClientSaveData.SavePostInfoList(this.m_postInfoList);
        }
    }

    /// <summary>
    /// Both buttons update the new-post marker from the remaining counts before reporting their
    /// button index: 0 for cancel and 1 for okay.
    /// </summary>
    public void CancelButtonClicked()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        (UIManager.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage((m_postInfoList.postInfoList.Count + UserManager.Instance.userPost.postInfos.Count) > 0);
        this.buttonClickEvent(0, true);
    }

    public void OkayButtonClicked()
    {
        SoundManager.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        (UIManager.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage((m_postInfoList.postInfoList.Count + UserManager.Instance.userPost.postInfos.Count) > 0);
        this.buttonClickEvent(1, true);
    }
    
}
