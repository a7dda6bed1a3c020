/*
 * Shows a list of tutorial pages one at a time and freezes game time while the popup is open.
 * DrawPopup stores the list, resets the page index to 0, sets Time.timeScale to 0 and draws the
 * first page through setUIs. Each OK press first offers the reward of the page being left, then
 * either moves to the next page or, on the last page, restores the time scale, raises the OK
 * button event and calls OpenUI with the last page's move_ui. m_tutorials and m_currentIndex are
 * shared by every method here, so DrawPopup must run before any of them. Cancel only restores time
 * and raises the cancel event, with no reward and no navigation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using PelbeLor.Library;



public class UITutorialPopup : UIPopupBase
{
    #region Variables
    /// <summary>
    /// Paired by index with m_objectListIcon: setUIs walks m_objectListIcon.Count and reads
    /// m_imageListIcon[i], so this list must be at least as long as that one.
    /// </summary>
    [SerializeField]
    private List<Image> m_imageListIcon;

    [SerializeField]
    private List<GameObject> m_objectListIcon;

    [SerializeField]
    private Text m_textTitle;

    [SerializeField]
    private Text m_textDescription;

    [SerializeField]
    private Text m_textButton;

    /// <summary>
    /// Set only by DrawPopup; an empty list makes setUIs, showRewardPopup and OkayButtonClicked
    /// index out of range.
    /// </summary>
    private List<TutorialData> m_tutorials;
    /// <summary>
    /// Index of the page on screen, kept in the range 0 to m_tutorials.Count - 1 because
    /// OkayButtonClicked increments it only while it is below the last index.
    /// </summary>
    private int m_currentIndex;

    #endregion



    #region Init
    /// <summary>
    /// Popup type of this view.
    /// </summary>
    /// <returns>UIPopupType</returns>
    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kTutorial;
    }

    /// <summary>
    /// Action of back button on android device.
    /// </summary>
    /// <returns>bool</returns>
    public override bool OnBackPressed()
    {
        // When ignoreESCKey is set, the back press is consumed and nothing else happens.
        if(ignoreESCKey)
        {
            return true;
        }
        else if(IsActive())
        {
            // On an active popup, back acts exactly like OK: on a middle page it turns the page
            // instead of closing the popup.
            OkayButtonClicked();
            return true;
        }
        else
        {
            // An inactive popup leaves the back press unhandled.
            return false;
        }
    }

    /// <summary>
    /// Draw popup with data.
    /// </summary>
    public void DrawPopup(List<TutorialData> tutorials)
    {
        m_tutorials = tutorials;
        m_currentIndex = 0;

        // Time stays at zero across all the pages and is restored only in CancelButtonClicked or
        // on the last OK. Every change to Time.timeScale in this class is followed by
        // UpdateFrameTarget.
        Time.timeScale = 0.0f;
        ClientTimeManager.Instance.UpdateFrameTarget();
        setUIs();
    }

    private void setUIs()
    {
        // title and desc are string keys, which are resolved through StringBagStorage on the next
        // lines.
        var currentTutorial = m_tutorials[m_currentIndex];

        m_textTitle.text = LogicDataManager.Instance.StringBagStorage.GetString(currentTutorial.title);
        m_textDescription.text = LogicDataManager.Instance.StringBagStorage.GetString(currentTutorial.desc);

        //아이콘 표시
        for(int i=0; i<m_objectListIcon.Count; i++)
        {
            // Slots past the page's icon count are hidden. For example, with 3 slots and 2 icons,
            // slots 0 and 1 get sprites loaded from "Icon/<name>" and are shown, and slot 2 is
            // turned off.
            if(i<currentTutorial.icons.Count)
            {
                CommonLogic.EnableSprite(m_imageListIcon[i], Resources.Load<Sprite>(string.Format("Icon/{0}", currentTutorial.icons[i])), false, 1.0f);
                m_objectListIcon[i].SetActive(true);
            }
            else
            {
                m_objectListIcon[i].SetActive(false);
            }
        }

        // Every page but the last shows the "next" label. With 3 pages, indexes 0 and 1 read
        // "next" and index 2 reads "ok".
        if (m_currentIndex < m_tutorials.Count - 1)
            m_textButton.text = LogicDataManager.Instance.StringBagStorage.GetString("ui_button_next");
        else
            m_textButton.text = LogicDataManager.Instance.StringBagStorage.GetString("button_ok");
    }
    #endregion



    #region Event
    /// <summary>
    /// 취소 버튼을 누르면 호출됩니다.
    /// </summary>
    public void CancelButtonClicked()
    {
        // Restores ClientTimeManager's stored scale rather than a fixed 1. Unlike OK, cancel plays
        // no sound.
        Time.timeScale = ClientTimeManager.Instance.TimeScale;
        ClientTimeManager.Instance.UpdateFrameTarget();

        buttonClickEvent((int)ButtonType.kCancel, true);
    }

    /// <summary>
    /// OKAY 버튼을 누르면 호출됩니다.
    /// </summary>
    public void OkayButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // A middle page counts as more than one page remaining. A single-page list goes straight
        // to the closing branch.
        if (m_currentIndex < m_tutorials.Count - 1)
        {
            // Called before the increment, so the reward shown belongs to the page being left and
            // not to the next one.
            showRewardPopup();

            m_currentIndex++;
            setUIs();
        }
        else
        {
            // Last page: time is restored first, then the OK event is raised, then the last page's
            // reward is shown, then the target screen is opened.
            Time.timeScale = ClientTimeManager.Instance.TimeScale;
            ClientTimeManager.Instance.UpdateFrameTarget();

            buttonClickEvent((int)ButtonType.kOk, true);
            showRewardPopup();
            // move_ui is stored as an int and cast directly to UIViewType. A value that matches no
            // branch in OpenUI opens nothing.
            OpenUI((TutorialManager.UIViewType)m_tutorials[m_currentIndex].move_ui);
        }
    }

    private void showRewardPopup()
    {
        var currentTutorial = m_tutorials[m_currentIndex];

        // A page whose reward_type equals kNone produces no alert.
        if (currentTutorial.reward_type != (int)CostType.kNone)
        {
            RandomTableTargetData rewardData = new RandomTableTargetData();
            rewardData.target = currentTutorial.reward_type;
            rewardData.count = currentTutorial.reward_count;
            rewardData.option = currentTutorial.reward_id;
            // The alert receives the title and description keys resolved to text, plus the page's
            // reward type cast to CostType, its count and its id.
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_tutorialreward"),
                                                                                 TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_tutorialreward"), 
                                                                                 (CostType)currentTutorial.reward_type, 
                                                                                 currentTutorial.reward_count, 
                                                                                 currentTutorial.reward_id);
        }
    }

    /// <summary>
    /// Maps each view type to a main tab of the UIGame screen and a sub-tab or view inside it, or
    /// to a popup. Any type not listed here does nothing.
    /// </summary>
    public void OpenUI(TutorialManager.UIViewType type)
    {
        // Weapon and armor both lead to main tab 0, sub-tab 0. Only passive below picks sub-tab 1
        // of that view.
        if(type == TutorialManager.UIViewType.kEquipment_Weapon)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(0);
            uiScript.GetEquipmentView().Tab(0);
        }
        else if (type == TutorialManager.UIViewType.kEquipment_Armor)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(0);
            uiScript.GetEquipmentView().Tab(0);
        }
        else if (type == TutorialManager.UIViewType.kCharacterPassive)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(0);
            uiScript.GetEquipmentView().Tab(1);
        }
        else if (type == TutorialManager.UIViewType.kPet_Level)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(1);
            uiScript.GetPetView().Tab(UIPetView.TabType.Level);
        }
        else if (type == TutorialManager.UIViewType.kPet_Party)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(1);
            uiScript.GetPetView().Tab(UIPetView.TabType.Party);
        }
        else if (type == TutorialManager.UIViewType.kPet_Store)
        {
            // Pet store goes to the main store (tab 5), sub-tab 1, the same target as
            // kMainStore_Item further down.
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(5);
            uiScript.GetMainStoreView().Tab(1);
        }
        else if (type == TutorialManager.UIViewType.kTreasure_Level)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(2);
            uiScript.GetTreasureView().Tab(UITreasureView.TabType.Level);
        }
        else if (type == TutorialManager.UIViewType.kTreasure_Store)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(2);
            uiScript.GetTreasureView().Tab(UITreasureView.TabType.Store);
        }
        else if (type == TutorialManager.UIViewType.kDungeon_List)
        {
            // Shows the plain dungeon list on tab 3. The detail cases below go through
            // openDungeonDetailView.
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(3);
            uiScript.GetDungeonView().DisplayView(UIDungeonView.ViewState.DungeonList);
        }
        else if (type == TutorialManager.UIViewType.kDungeon_Detail_SoulStone)
        {
            // Each dungeon detail case differs only in the DungeonType passed on.
            openDungeonDetailView(DungeonType.kSoulStone);
        }
        else if (type == TutorialManager.UIViewType.kDungeon_Detail_Gold)
        {
            openDungeonDetailView(DungeonType.kGold);
        }
        else if (type == TutorialManager.UIViewType.kDungeon_Detail_Hammer)
        {
            openDungeonDetailView(DungeonType.kHammer);
        }
        else if (type == TutorialManager.UIViewType.kDungeon_Detail_Sword)
        {
            openDungeonDetailView(DungeonType.kSword);
        }
        else if (type == TutorialManager.UIViewType.kDungeon_Detail_Bow)
        {
            openDungeonDetailView(DungeonType.kBow);
        }
        else if (type == TutorialManager.UIViewType.kDungeon_Detail_Wand)
        {
            openDungeonDetailView(DungeonType.kWand);
        }
        else if (type == TutorialManager.UIViewType.kMainStore_Normal)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(5);
            uiScript.GetMainStoreView().Tab(0);
        }
        else if (type == TutorialManager.UIViewType.kMainStore_Item)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(5);
            uiScript.GetMainStoreView().Tab(1);
        }
        else if (type == TutorialManager.UIViewType.kMainStore_Buff)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(5);
            uiScript.GetMainStoreView().Tab(2);
        }
        else if (type == TutorialManager.UIViewType.kMainStore_Crystal)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(5);
            uiScript.GetMainStoreView().Tab(3);
        }
        else if (type == TutorialManager.UIViewType.kMainStore_Package)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.Tab(5);
            uiScript.GetMainStoreView().Tab(4);
        }
        else if (type == TutorialManager.UIViewType.kReincarnationPopup)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            // Reincarnation and character info are opened through UIGame's own button handlers,
            // not by switching tabs.
            uiScript.OnClickOpenReincarnationButton();
        }
        else if (type == TutorialManager.UIViewType.kUserInformationPopup)
        {
            var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
            uiScript.OnClickOpenCharacterButton();
        }
        else if (type == TutorialManager.UIViewType.kCollectionPopup_Pet)
        {
            // The collection popup takes index 0 for the pet case and 1 for treasure. Missions
            // below use 0 for daily and 1 for achievement.
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayCollectionPopup(0);
        }
        else if (type == TutorialManager.UIViewType.kCollectionPopup_Treasure)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayCollectionPopup(1);
        }
        else if (type == TutorialManager.UIViewType.kMissionPopup_Daily)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayMissionPopup(0);
        }
        else if (type == TutorialManager.UIViewType.kMissionPopup_Achievement)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayMissionPopup(1);
        }
    }

    private void openDungeonDetailView(DungeonType dungeonType)
    {
        var uiScript = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        // Switches to the dungeon tab before looking up the dungeon, so even a failed lookup
        // leaves tab 3 showing.
        uiScript.Tab(3);

        int dungeonTypeValue = (int)dungeonType;

        BattleTotalListData targetDungeon = null;
        // Takes the first entry in BattleTotalListDataList whose dungeon_type equals the enum's
        // int value; any later matches are ignored.
        foreach(var data in LogicDataManager.Instance.BattleTotalListDataStorage.BattleTotalListDataList)
        {
            if(data.dungeon_type == dungeonTypeValue)
            {
                targetDungeon = data;
                break;
            }
        }

        // If no entry matches, the detail view falls back to the dungeon list view.
        if (targetDungeon != null)
            uiScript.GetDungeonView().OpenListAction(targetDungeon);
        else
            uiScript.GetDungeonView().DisplayView(UIDungeonView.ViewState.DungeonList);
    }
    #endregion
}
