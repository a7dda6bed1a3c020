/*
 * Hosts the ranking screen with three tabs (stage, monster attack and pet war), each backed by its
 * own panel component. Opening hides the dungeon's main 3D camera and a configured set of objects,
 * and closing shows both again. Pressing a tab first requests that content's ranking data from the
 * server and switches tabs only in the reply. The tab view then raises TabChanged, which enables
 * the matching panel and re-initialises it from the data that request cached. Display switches
 * tabs directly, with no new request.
 */
using SPASProtocol;
using PelbeLor.Library;
using System.Collections.Generic;
using UnityEngine;

public class UIRanking : UIBase {
    /// <summary>
    /// Values match the tab view indices 0 to 2, since tabChanged and OnClickTab cast the index
    /// straight to this enum.
    /// </summary>
    public enum TabType {
        Stage = 0,
        MonsterAttack,
        PetWar
    }

    [SerializeField] private RectTransform m_rectTopUI;
    [SerializeField] private RectTransform m_rectMiddleUI;
    [SerializeField] private RectTransform m_rectBottomUI;
    [SerializeField] private List<GameObject> m_objectDisableUIs;    //열고있는 동안 비활성화하고 닫을때 다시 활성화시켜줄 UI 오브젝트들

    [SerializeField] private TabView m_tabView;
    [SerializeField] private UIStageRanking m_stageRanking;
    [SerializeField] private UIMonsterAttackRanking m_monsterAttackRanking;
    [SerializeField] private UIPetWarRanking m_petWarRanking;

    override public void Initialize() {
        m_isInitialized = true;

        checkiPhoneX();

        // Subscribes before initialising the tab view so that any tab change raised during its
        // setup already reaches tabChanged.
        m_tabView.TabChanged += tabChanged;
        m_tabView.Initialize(true);
    }
    override public void Dispose() {

    }
    /// <summary>
    /// Must be paired with Close: the camera and every object in m_objectDisableUIs stay hidden
    /// until Close, which activates all listed objects whatever their state was before Open.
    /// </summary>
    override public void Open() {
        gameObject.SetActive(true);

        //3d카메라 끄기
        TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().DungeonMainCamera.Hide();

        //Active 꺼줄 UI들을 꺼줍니다.
        for (int a = 0; a < m_objectDisableUIs.Count; ++a) {
            m_objectDisableUIs[a].SetActive(false);
        }
    }
    /// <summary>
    /// Switches tab without calling the server, so the panel shows whatever ranking data is already
    /// cached; type is read as a TabType index.
    /// </summary>
    override public void Display(int type = 0) {
        base.Display(type);

        m_tabView.Tab(type, false);
    }
    override public void Close() {
        gameObject.SetActive(false);

        //3d카메라 키기
        TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().DungeonMainCamera.Show();

        //끄기를 해준 UI들을 다시 활성화시켜줍니다.
        for (int a = 0; a < m_objectDisableUIs.Count; ++a) {
            m_objectDisableUIs[a].SetActive(true);
        }
    }
    /// <summary>
    /// Closes and reports only while this screen is active; otherwise it returns false and leaves
    /// the key unhandled here.
    /// </summary>
    override public bool OnBackPressed() {
        if (IsActive()) {
            Close();
            SendClosedEvent();
            return true;
        }
        return false;
    }
    override public UIType GetUIType() {
        return UIType.kRanking;
    }

    private void checkiPhoneX() {
    }
    /// <summary>
    /// Setting enabled false runs OnDisable on the other panels, which for the stage panel stops
    /// its countdown, and enabling the selected one starts it again; Initialize then rebuilds that
    /// panel from cached data. An index outside 0 to 2 disables all three and initialises none.
    /// </summary>
    private void tabChanged(int index, bool refresh) {
        TabType type = (TabType)index;

        m_stageRanking.enabled = (type == TabType.Stage);
        m_monsterAttackRanking.enabled = (type == TabType.MonsterAttack);
        m_petWarRanking.enabled = (type == TabType.PetWar);

        switch (type) {
            case TabType.Stage: {
                    m_stageRanking.Initialize();
                }
                break;
            case TabType.MonsterAttack: {
                    m_monsterAttackRanking.Initialize();
                }
                break;
            case TabType.PetWar: {
                    m_petWarRanking.Initialize();
                }
                break;
        }
    }

    /// <summary>
    /// The tab is switched in the completion callback whatever its success flag, so the panel is
    /// rebuilt only after the reply. For the stage tab, the first key is the one UIStageRanking
    /// reads from ServerRankingInfoDict, and the other two are the keys its cells pass to
    /// FindUserDataInfo.
    /// </summary>
    public void OnClickTab(int index) {
        m_tabView.PlayTabSound();
        TabType type = (TabType)index;

        switch (type) {
            case TabType.Stage: {
                    TMonoSingleton<UserManager>.Instance.userRanking.RequestTotalRankingInfo("weeklyscore_season2", "defaultrankingtype_season2", "monsterattackrankingtype_season2", (bool success, RequestErrorType error) => {
                        m_tabView.Tab(index, false);
                    }, 1, 50);
                }
                break;

            case TabType.MonsterAttack: {
                    TMonoSingleton<UserManager>.Instance.userRanking.RequestTotalRankingInfo("monsterattack_season2", "monsterattackrankingtype_season2", "defaultrankingtype_season2", (bool success, RequestErrorType error) => {
                        m_tabView.Tab(index, false);
                    }, 1, 50);
                }
                break;

            case TabType.PetWar: {
                    TMonoSingleton<UserManager>.Instance.userRanking.RequestTotalRankingInfo("petwar_season2", "petwarrankingtype_season2", "defaultrankingtype_season2", (bool success, RequestErrorType error) => {
                        m_tabView.Tab(index, false);
                    }, 1, 50);
                }
                break;
        }
    }

    //X버튼
    public void OnClickCloseButton() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        Close();
        SendClosedEvent();
    }
    /// <summary>
    /// Shows only an information alert built from two string table entries and changes no tab.
    /// </summary>
    public void OnClickTempTabButton() {
        //현재 임시 기능을 위해 제작된 버튼
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));

        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_rank_tab2_open"));
    }
    /// <summary>
    /// The active tab index picks the ContentsRankDataDict entry: 0 uses key 1 with the reward list
    /// title, the same table UIStageRanking uses for its own reward, while 1 and 2 use keys 2 and 3
    /// with the daily reward title. Any other index opens nothing.
    /// </summary>
    public void OnClickRewardDetailButton() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        //현재 오픈된 탭이 어떤 탭인지 확인하여 오픈되고 있는 탭에 컨텐츠 랭킹 데이터를 가져옴
        if (m_tabView.CurrentActiveTabIndex == 0) {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayRankingRewardDetailPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_rank_rewardlist"), TMonoSingleton<LogicDataManager>.Instance.ContentsRankDataStorage.ContentsRankDataDict[1]);
        } else if (m_tabView.CurrentActiveTabIndex == 1) {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayRankingRewardDetailPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_rank_dayrewardget"), TMonoSingleton<LogicDataManager>.Instance.ContentsRankDataStorage.ContentsRankDataDict[2]);
        } else if (m_tabView.CurrentActiveTabIndex == 2) {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayRankingRewardDetailPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_rank_dayrewardget"), TMonoSingleton<LogicDataManager>.Instance.ContentsRankDataStorage.ContentsRankDataDict[3]);
        }
    }
}
