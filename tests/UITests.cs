// The UI plumbing: popups through UIManager's PopupController, screens through UIManager.Open, the back key,
// the currency HUD, cost buttons, tooltips and tab views, from a started game.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    private static UIPopupManager Popups
    {
        get { return UIManager.Instance.PopupController; }
    }

    private static StringBagStorage Strings
    {
        get { return LogicDataManager.Instance.StringBagStorage; }
    }

    private static Pet NewPet(int dataId)
    {
        var info = new DSClientData.PetGrowthInfo();
        info.instanceId = ClientSaveData.GetNextPetInstanceId();
        info.dataId = dataId;
        info.grade = LogicDataManager.Instance.PetDataStorage.PetDataDict[dataId].base_grade;
        info.petLevel = 1;
        info.reviveTime = ClientTimeManager.Instance.UtcTime;
        return new Pet(info);
    }

    // Each popup type, opened as its callers in the game open it.
    private static Dictionary<UIPopupType, Action> Openers()
    {
        var data = LogicDataManager.Instance;
        PetData petData = data.PetDataStorage.PetDataDict[100001];
        var attendances = ClientSaveData.LoadAttendanceInfoList();
        var attendance = new DSClientData.AttendanceInfo { id = 1, receivedCount = 0, lastCheckTime = ClientTimeManager.Instance.UtcTime.AddDays(-2) };
        attendances.attendanceInfoList.Add(attendance);
        List<ContentsRankData> ranks = data.ContentsRankDataStorage.ContentsRankDataDict[1];
        return new Dictionary<UIPopupType, Action>
        {
            { UIPopupType.kAlert, () => Popups.DisplayAlertPopup(Strings.GetString("popup_title_quitgame"), Strings.GetString("popup_desc_quitgame"), new PopupViewDelegate()) },
            { UIPopupType.kSell, () => Popups.DisplaySellPopup(Strings.GetString("popup_title_gem_use"), Strings.GetString("popup_desc_purchasestoreitem"), false, CostType.kGold, 0, true, CostType.kCrystal, 100, new PopupViewDelegate()) },
            { UIPopupType.kGachaResult, () => Popups.DisplayGachaResultPopup(new List<Pet> { NewPet(100001), NewPet(100003) }, 1, id => { }) },
            { UIPopupType.kDungeonClear, () => Popups.DisplayDungeonClearPopup(CostType.kGold, 100, new PopupViewDelegate()) },
            { UIPopupType.kBattleFailed, () => Popups.DisplayBattleFailedPopup(CostType.kCrystal, 10, new PopupViewDelegate()) },
            { UIPopupType.kMonsterAttackEnd, () => Popups.DisplayMonsterAttackEndPopup(12, 20, null) },
            { UIPopupType.kPetWarResult, () => Popups.DisplayPetWarResultPopup(true, 110, 10) },
            { UIPopupType.kReincarnation, () => Popups.DisplayReincarnationPopup() },
            { UIPopupType.kUserInformation, () => Popups.DisplayUserInformationPopup() },
            { UIPopupType.kChangeCharacter, () => Popups.DisplayChangeCharacterPopup() },
            { UIPopupType.kSelectFirstCharacter, () => Popups.DisplaySelectFirstCharacterPopup(new PopupViewDelegate(), true) },
            { UIPopupType.kSelectTeamBuff, () => Popups.DisplaySelectTeamBuffPopup(id => { }, 0) },
            { UIPopupType.kCollection, () => Popups.DisplayCollectionPopup(1) },
            { UIPopupType.kCollectionPetDetail, () => Popups.DisplayCollectionPetDetailPopup(petData, petData.base_grade) },
            { UIPopupType.kCollectionTreasureDetail, () => Popups.DisplayCollectionTreasureDetailPopup(data.TreasureDataStorage.TreasureDataDict[200001]) },
            { UIPopupType.kMission, () => Popups.DisplayMissionPopup(1) },
            { UIPopupType.kSetting, () => Popups.DisplaySettingPopup() },
            { UIPopupType.kPostBox, () => Popups.DisplayPostBoxPopup() },
            { UIPopupType.kAttendance, () => Popups.DisplayAttendancePopup(attendances, attendance) },
            { UIPopupType.kTutorial, () => Popups.DisplayTutorialPopup(new List<TutorialData> { data.TutorialDataStorage.TutorialDataDict.Values.First() }) },
            { UIPopupType.kPurchaseGameSpeed, () => Popups.DisplayPurchaseGameSpeedPopup() },
            { UIPopupType.kPurchaseAttackBuff, () => Popups.DisplayPurchaseAttackBuffPopup() },
            { UIPopupType.kPurchaseHealthBuff, () => Popups.DisplayPurchaseHealthBuffPopup() },
            { UIPopupType.kPurchasePetWarTicket, () => Popups.DisplayPurchasePetWarTicketPopup() },
            { UIPopupType.kInputCoupon, () => Popups.DisplayCouponPopup() },
            { UIPopupType.kInputChangeData, () => Popups.DisplayChangeDataPopup() },
            { UIPopupType.kInputNickname, () => Popups.DisplaySetNicknamePopup(new PopupViewDelegate()) },
            { UIPopupType.kTerms, () => Popups.DisplayTermsPopup(new PopupViewDelegate()) },
            { UIPopupType.kGameTip, () => Popups.DisplayGameTipPopup() },
            { UIPopupType.kSpecialDungeonPartyInfo, () => Popups.DisplaySpecialDungeonPartyInfoPopup(new PopupViewDelegate(), true, string.Empty) },
            { UIPopupType.kCheatingDetector, () => Popups.DisplayCheatingDetectorPopup() },
            { UIPopupType.kUserBanned, () => Popups.DisplayUserBannedPopup() },
            { UIPopupType.kRankingReward, () => Popups.DisplayRankingRewardPopup(1, CommonLogic.GetRankingReward(1, 10, ranks), new PopupViewDelegate()) },
            { UIPopupType.kRankingRewardDetail, () => Popups.DisplayRankingRewardDetailPopup(Strings.GetString("popup_title_rank_dayrewardget"), ranks) },
            { UIPopupType.kChangeLanguage, () => Popups.DisplayChangeLanguagePopup() },
            { UIPopupType.kPetModel, () => Popups.DisplayPetModelPopup(petData) },
        };
    }

    // Closes the popups the game opened at start (attendance etc.) with the back key.
    private static DungeonNormal StartGame(string name)
    {
        DungeonNormal dungeon = StartTests.StartNewGame(name + UnityEngine.Random.Range(1000, 9999));
        Assert.True(TestGame.RunUntil(() =>
        {
            if (Popups.GetCurrentEnablePopupCount() > 0) Input.PressKey(KeyCode.Escape);
            return Popups.GetCurrentEnablePopupCount() == 0;
        }, 10f));
        return dungeon;
    }

    [Fact]
    public void EveryPopupTypeOpensThroughThePopupControllerAndCloses()
    {
        StartGame("Popup");
        Dictionary<UIPopupType, Action> openers = Openers();
        var failures = new List<string>();
        foreach (UIPopupType type in Enum.GetValues(typeof(UIPopupType)))
        {
            int exceptions = Debug.ExceptionCount;
            try
            {
                openers[type]();
                PlayerLoop.RunFrames(2);
                var popup = Popups.GetCurrentPopup(type) as UIPopupBase;
                if (popup == null || Popups.GetCurrentEnablePopupCount() != 1) { failures.Add(type + ": not the one popup"); continue; }
                string missing = string.Join(",", popup.GetComponentsInChildren<Text>(true).Where(t => t.text.StartsWith("String Bag Key Not Found")).Select(t => t.name + "=" + t.text));
                if (missing.Length > 0) failures.Add(type + ": " + missing);
                popup.DestroyPopup();
                PlayerLoop.RunFrames(2);
                if (Popups.GetCurrentEnablePopupCount() != 0 || UnityEngine.Object.FindObjectsOfType<UIPopupBase>().Length != 0) failures.Add(type + ": not closed");
            }
            catch (Exception e)
            {
                failures.Add(type + ": " + e);
            }
            if (Debug.ExceptionCount != exceptions) failures.Add(type + ": logged " + (Debug.ExceptionCount - exceptions));
        }
        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }

    private static UIGame Game
    {
        get { return UIManager.Instance.GetUI(UIType.kGame) as UIGame; }
    }

    // A view's part that its prefab sets in a field (an object named after the field).
    private static T Child<T>(Component view, string field) where T : Component
    {
        return view.transform.Find(field).GetComponent<T>();
    }

    private static void PressBack()
    {
        Input.PressKey(KeyCode.Escape);
        PlayerLoop.RunFrames(2);
    }

    [Fact]
    public void AlertPopupShowsItsTitleAndBodyAndCallsItsDelegateWithTheButtonIndex()
    {
        StartGame("Alert");
        var pressed = new List<int>();
        var viewDelegate = new PopupViewDelegate();
        viewDelegate.ButtonClicked += pressed.Add;
        Popups.DisplayAlertPopup("Title", "Body", viewDelegate, true);
        var alert = (UIAlertPopup)Host.Find("UIAlertPopup");
        Assert.Equal("Title", alert.transform.Find("m_textTitle").GetComponent<Text>().text);
        Assert.Equal("Body", StartTests.Alert());
        Host.Execute("click UIAlertPopup.OkayButtonClicked", _ => { });
        Popups.DisplayAlertPopup("Title", "Body", viewDelegate, true);
        Host.Execute("click UIAlertPopup.CancelButtonClicked", _ => { });
        PlayerLoop.RunFrames(2);
        Assert.Equal(new[] { (int)ButtonType.kOk, (int)ButtonType.kCancel }, pressed);
        Assert.Equal(0, Popups.GetCurrentEnablePopupCount());
        Assert.Null(Host.Find("UIAlertPopup"));
    }

    [Fact]
    public void BackKeyClosesTheTopPopupThenAsksToQuitOnTheGameScreen()
    {
        StartGame("Back");
        Host.Execute("click UIGame.OnClickOpenSettingButton", _ => { });
        Host.Execute("click UISettingPopup.OnClickCouponButton", _ => { });
        PressBack();
        Assert.Null(Popups.GetCurrentPopup(UIPopupType.kInputCoupon));
        Assert.NotNull(Popups.GetCurrentPopup(UIPopupType.kSetting));
        PressBack();
        Assert.Equal(0, Popups.GetCurrentEnablePopupCount());

        PressBack();
        var alert = (UIAlertPopup)Popups.GetCurrentPopup(UIPopupType.kAlert);
        Assert.Equal(Strings.GetString("popup_title_quitgame"), alert.transform.Find("m_textTitle").GetComponent<Text>().text);
        PressBack();
        Assert.Equal(0, Popups.GetCurrentEnablePopupCount());
        Assert.False(Application.QuitRequested);
        PressBack();
        Host.Execute("click UIAlertPopup.OkayButtonClicked", _ => { });
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void BackKeyLeavesAPopupThatIgnoresIt()
    {
        StartGame("Ignore");
        Popups.DisplayCheatingDetectorPopup();
        PressBack();
        Assert.NotNull(Popups.GetCurrentPopup(UIPopupType.kCheatingDetector));
        Assert.Equal(1, Popups.GetCurrentEnablePopupCount());
    }

    [Fact]
    public void RankingScreenOpensThroughUIManagerAndTheBackKeyReturnsToTheGame()
    {
        StartGame("Rank");
        Host.Execute("click UIGame.OnClickOpenRankingButton", _ => { });
        Assert.True(TestGame.RunUntil(() => UIManager.Instance.GetCurrentUI() is UIRanking, 10f));
        var ranking = (UIRanking)UIManager.Instance.GetCurrentUI();
        Assert.True(ranking.IsActive() && Child<UIStageRanking>(ranking, "m_stageRanking").enabled);
        Host.Execute("click UIRanking.OnClickTab 1", _ => { });
        Assert.True(TestGame.RunUntil(() => Child<UIMonsterAttackRanking>(ranking, "m_monsterAttackRanking").enabled, 10f));
        Assert.False(Child<UIStageRanking>(ranking, "m_stageRanking").enabled);
        PressBack();
        Assert.False(ranking.IsActive());
        Assert.Same(Game, UIManager.Instance.GetCurrentUI());
        Assert.Equal(0, Popups.GetCurrentEnablePopupCount());
    }

    // The names of the currencies the HUD shows (its objects by (int)CostType - 1).
    private static List<string> HudCurrencies()
    {
        var shown = new List<string>();
        foreach (Transform child in Game.costView.transform)
        {
            if (child.name.StartsWith("m_objectListCurrencyType") && child.gameObject.activeSelf) shown.Add(((CostType)(int.Parse(child.name.Substring(24)) + 1)).ToString());
        }
        return shown;
    }

    [Fact]
    public void CurrencyHudShowsTheCurrenciesOfTheOpenView()
    {
        StartGame("Hud");
        Host.Execute("click UIGame.TabOnSound 3", _ => { });
        Assert.Equal(new[] { "kGold", "kCrystal", "kGoldenKey" }, HudCurrencies());
        Game.GetDungeonView().OpenListAction(LogicDataManager.Instance.BattleTotalListDataStorage.BattleTotalListDataList.Find(d => d.reward_type == (int)CostType.kWand));
        Assert.Equal(new[] { "kGold", "kCrystal", "kWand" }, HudCurrencies());
    }

    [Fact]
    public void CostButtonFadesWhileUnaffordableAndAShortCostShowsATooltip()
    {
        StartGame("Cost");
        Host.Execute("click UIGame.TabOnSound 0", _ => { });
        CostButton levelUp = UnityEngine.Object.FindObjectsOfType<CostButton>().First(b => b.name == "m_costButton_Weapon_1");
        UserManager.Instance.AddCost(CostType.kGold, -double.Parse(UserManager.Instance.Gold.ToString()));
        Assert.Equal(0.75f, levelUp.canvasGroup.alpha);
        levelUp.OnClickButton();
        PlayerLoop.RunFrames(2);
        Assert.Contains(Strings.GetString("tooltip.notenoughcost.kgold"), Host.Screen());
        UserManager.Instance.AddCost(CostType.kGold, 1e9);
        Assert.Equal(1f, levelUp.canvasGroup.alpha);

        // A crystal price never fades (a short payment opens the crystal store instead).
        Popups.DisplaySellPopup(Strings.GetString("popup_title_gem_use"), Strings.GetString("popup_desc_purchasestoreitem"), false, CostType.kGold, 0, true, CostType.kCrystal, 1e9, null);
        Assert.Equal(1f, Host.Find("UISellPopup").transform.Find("m_costButton").GetComponent<CostButton>().canvasGroup.alpha);
    }

    [Fact]
    public void GameScreenTickerShowsLoadingTips()
    {
        StartGame("Tips");
        var tips = LogicDataManager.Instance.LoadingTipDataStorage.LoadingTipDataList.Select(t => Strings.GetString(t.desc)).ToList();
        Assert.Contains(Child<Text>(Game, "m_textTooltip").text, tips);
    }

    [Fact]
    public void TabViewsSwitchTheirViewsAndNotEnoughCrystalLeadsToTheCrystalStore()
    {
        StartGame("Tab");
        Host.Execute("click UIGame.TabOnSound 1", _ => { });
        Assert.True(Game.GetPetView().gameObject.activeSelf);
        Assert.False(Game.GetEquipmentView().gameObject.activeSelf);
        Popups.DisplayNotEnoughCrystalPopup();
        Host.Execute("click UIAlertPopup.OkayButtonClicked", _ => { });
        PlayerLoop.RunFrames(2);
        Assert.Equal((int)UIGame.BottomTabType.MainStore, Child<TabView>(Game, "m_tabView").CurrentActiveTabIndex);
        Assert.False(Game.GetPetView().gameObject.activeSelf);
        Assert.True(Game.GetMainStoreView().transform.Find("m_crystal").gameObject.activeInHierarchy);
        Assert.False(Game.GetMainStoreView().transform.Find("m_normal").gameObject.activeSelf);
    }
}
