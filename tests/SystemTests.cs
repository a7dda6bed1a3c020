// Settings, saving and moving the user's data, coupons, language, ban, user info, tutorial, game tips,
// background and resume, and older save data, driven through the game's own handlers.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SystemTests
{
    static string S(string key)
    {
        return LogicDataManager.Instance.StringBagStorage.GetString(key);
    }

    static string Text(string type, string field)
    {
        return Host.Find(type).transform.Find(field).GetComponent<Text>().text;
    }

    static void Settings(string method)
    {
        if (Host.Find("UISettingPopup") == null) StartTests.When("UIGame", "click UIGame.OnClickOpenSettingButton");
        StartTests.When("UISettingPopup", "click UISettingPopup." + method);
    }

    // Runs until that scene has loaded (a dungeon of the scene before may still be running meanwhile).
    static void WaitForScene(SceneType scene)
    {
        Assert.True(TestGame.RunUntil(() => SceneManager.Instance.CurrentScene == scene && !SceneManager.Instance.IsLoading), "no " + scene);
    }

    // Runs until an alert with that text is shown.
    static void WaitForAlert(string body)
    {
        Assert.True(TestGame.RunUntil(() => Host.Find("UIAlertPopup") != null && StartTests.Alert() == body), "no alert: " + body);
    }

    // Moves the data out from the settings; returns the move key once the ChangeData scene shows it.
    static string MoveDataOut()
    {
        Settings("OnClickSaveButton");
        WaitForScene(SceneType.kChangeData);
        string key = Text("UIChangeData", "m_textKey");
        Assert.Equal(key, PlayerPrefs.GetString(UISettingPopup.dataSavingFlagKey));
        return key;
    }

    static void EnterMoveKey(string key)
    {
        Settings("OnClickLoadButton");
        StartTests.When("UIInputChangeDataPopup", "type UIInputChangeDataPopup " + key);
        Host.Execute("click UIInputChangeDataPopup.OnClickOkayButton", _ => { });
    }

    static void UseCoupon(string code)
    {
        if (Host.Find("UIInputCouponPopup") == null) Settings("OnClickCouponButton");
        StartTests.When("UIInputCouponPopup", "type UIInputCouponPopup " + code);
        Host.Execute("click UIInputCouponPopup.OnClickOkayButton", _ => { });
    }

    [Fact]
    public void SettingsTogglesSoundVibratePushAndCopiesTheUserId()
    {
        StartTests.StartNewGame("Set" + Random.Range(1000, 9999));
        Settings("OnClickBGMOption");
        Settings("OnClickSFXOption");
        Settings("OnClickVibrateOption");
        Settings("OnClickPushOption");
        Assert.True(SoundManager.Instance.BGMMute && SoundManager.Instance.SFXMute);
        Assert.False(SoundManager.Instance.Vibrate || LocalNotification.IsEnabled);
        Assert.Equal("True", PlayerPrefs.GetString("bgmmute"));

        Settings("OnClickCopyUserId");
        Assert.Equal(SPASUnity.SPASUnityManager.Instance.UserID, UniClipboard.GetText());
        Assert.Equal(S("popup_desc_copyclipboard"), StartTests.Alert());
        Settings("OnClickTermsButton");
        Settings("OnClickContactButton");
        Assert.Equal("http://blog.example/2017/01/terms-ko.html", Application.OpenedUrls[0]);
        Assert.StartsWith("mailto:", Application.OpenedUrls[1]);
    }

    [Fact]
    public void SaveToServerStoresTheUsersDataPacket()
    {
        StartTests.StartNewGame("Save" + Random.Range(1000, 9999));
        UserManager.Instance.AddCost(CostType.kGold, 4321);
        string gold = UserManager.Instance.Gold.ToString();
        Settings("OnClickSaveUserDataButton");
        StartTests.When("UIAlertPopup", "click UIAlertPopup.OkayButtonClicked");
        WaitForAlert(S("popup_desc_saveuserdata_success"));

        string saved = null;
        SPASUnity.SPASUnityManager.Instance.UserDataLoad(data => saved = data, error => { });
        Assert.True(TestGame.RunUntil(() => saved != null));
        ClientDataPacket packet = ClientSaveDataVersionManager.ConvertClientDataPacket(saved);
        Assert.Equal(5, packet.version);
        Assert.Equal(gold, ClientSaveDataVersionManager.ConvertClientData_5(packet.data).gold);
    }

    [Fact]
    public void MoveDataOutShowsTheKeyOnEveryLaunchUntilCancelled()
    {
        StartTests.StartNewGame("Move" + Random.Range(1000, 9999));
        UserManager.Instance.AddCost(CostType.kGold, 777);
        string key = MoveDataOut();
        StartTests.When("UIChangeData", "click UIChangeData.OnClickCopyKeyButton");
        Assert.Equal(key, UniClipboard.GetText());

        StoreTests.Relaunch();
        WaitForScene(SceneType.kChangeData);
        StartTests.When("UIChangeData", "click UIChangeData.OnClickCancelButton");
        StartTests.When("UIAlertPopup", "click UIAlertPopup.OkayButtonClicked");
        WaitForScene(SceneType.kGame);
        StartTests.WaitForNormalDungeon();
        Assert.False(PlayerPrefs.HasKey(UISettingPopup.dataSavingFlagKey));
        Assert.True(UserManager.Instance.Gold >= new PelbeLor.Library.BigInteger(777));
    }

    [Fact]
    public void LoadDataOnANewDeviceTakesOverGoldAndCrystalOpenedSkills()
    {
        StartTests.StartNewGame("From" + Random.Range(1000, 9999));
        UserManager.Instance.AddCost(CostType.kGold, 100000);
        UserManager.Instance.AddCost(CostType.kCrystal, 50);
        UIGame ui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
        ui.Tab(0);
        ui.GetEquipmentView().Tab(1);
        PlayerLoop.RunFrames(2);
        string skill = S(LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[700121].name);
        Object.FindObjectsOfType<UICharacterPassiveCell>().First(c => c.GetComponentsInChildren<Text>(false).Any(t => t.text == skill)).PurchaseForce();
        StartTests.When("UISellPopup", "click UISellPopup.OnClickOkayButton");
        Assert.True(ClientSaveData.CheckEnableCharacterSkill(700121));
        string key = MoveDataOut();

        StartTests.StartNewGame("To" + Random.Range(1000, 9999));
        EnterMoveKey(key);
        Assert.True(TestGame.RunUntil(() => UserManager.Instance.Gold >= new PelbeLor.Library.BigInteger(100000)));
        Assert.True(StartTests.WaitForNormalDungeon().Level >= 1);
        Assert.True(ClientSaveData.CheckEnableCharacterSkill(700121));
    }

    [Fact]
    public void MoveKeyWorksOnceAndAWrongKeyIsRefused()
    {
        StartTests.StartNewGame("Once" + Random.Range(1000, 9999));
        string key = MoveDataOut();
        string dataFolder = Application.persistentDataPath;

        StartTests.StartNewGame("Other" + Random.Range(1000, 9999));
        EnterMoveKey("WRONGKEY00");
        WaitForAlert(S("popup_desc_InvalidRquestForLoadMoveKeyUserData"));
        Host.Execute("click UIAlertPopup.OkayButtonClicked", _ => { });
        EnterMoveKey(key);
        Assert.True(TestGame.RunUntil(() => SceneManager.Instance.IsLoading));
        WaitForScene(SceneType.kGame);

        // The first device's key is used up: cancelling there is refused, its data is wiped and the game quits.
        StoreTests.Relaunch(dataFolder);
        WaitForScene(SceneType.kChangeData);
        StartTests.When("UIChangeData", "click UIChangeData.OnClickCancelButton");
        StartTests.When("UIAlertPopup", "click UIAlertPopup.OkayButtonClicked");
        WaitForAlert(S("popup_desc_InvalidRquestForLoadMoveKeyUserData"));
        Assert.False(PlayerPrefs.HasKey(UISettingPopup.dataSavingFlagKey));
        Host.Execute("click UIAlertPopup.OkayButtonClicked", _ => { });
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void CouponSendsItsPackageAsMails()
    {
        StartTests.StartNewGame("Cpn" + Random.Range(1000, 9999));
        int before = ClientSaveData.LoadPostInfoList().postInfoList.Count;
        UseCoupon("WELCOME");
        WaitForAlert(S("popup_desc_receivecouponreward"));
        var package = LogicDataManager.Instance.PackageTableDataStorage.PackageTableDataDict[1].packageTableTargetList;
        var posts = ClientSaveData.LoadPostInfoList().postInfoList.Skip(before).ToList();
        Assert.Equal(package.Select(p => p.id), posts.Select(p => p.rewardInfo.id));
        Assert.All(posts, p => Assert.Equal(LogicDataManager.Instance.MailDataStorage.MailDataDict[999].name, p.titleKey));
    }

    [Fact]
    public void CouponIsRefusedWhenUsedAgainOrItsGroupWasUsedOrItExpiredOrIsUnknown()
    {
        StartTests.StartNewGame("Used" + Random.Range(1000, 9999));
        UseCoupon("PREREGISTER");
        WaitForAlert(S("popup_desc_receivecouponreward"));
        int posts = ClientSaveData.LoadPostInfoList().postInfoList.Count;
        foreach (var refused in new[] { "PREREGISTER:kAlreadyReceivedCoupon", "PREREGISTER2:kCouponRewardAlreadyReceived", "OLDEVENT:kCouponExpired", "NOSUCHCODE:kCouponNotExisted" })
        {
            Host.Execute("click UIAlertPopup.OkayButtonClicked", _ => { });
            UseCoupon(refused.Split(':')[0]);
            WaitForAlert(S("popup_desc_" + refused.Split(':')[1]));
        }
        Assert.Equal(posts, ClientSaveData.LoadPostInfoList().postInfoList.Count);
    }

    [Fact]
    public void DeeplinkCouponIsUsedAndItsCodeDropped()
    {
        StartTests.StartNewGame("Link" + Random.Range(1000, 9999));
        int before = ClientSaveData.LoadPostInfoList().postInfoList.Count;
        StartTests.When("UnityDeeplinks", "click UnityDeeplinks.onDeeplink idlerpg://coupon?coupon=CRYSTAL100");
        WaitForAlert(S("popup_preregister_desc"));
        DSClientData.PostInfo post = ClientSaveData.LoadPostInfoList().postInfoList.Skip(before).Single();
        Assert.Equal((int)CostType.kCrystal, post.rewardInfo.costType);
        Assert.Equal(100, post.rewardInfo.amount);
        Assert.False(PlayerPrefs.HasKey("deeplinkcode"));

        StartTests.When("UnityDeeplinks", "click UnityDeeplinks.onDeeplink idlerpg://coupon?coupon=NOSUCHCODE");
        WaitForAlert(S("popup_preregister_error"));
        Assert.False(PlayerPrefs.HasKey("deeplinkcode"));
    }

    [Fact]
    public void ChangingTheLanguageRestartsTheGameInThatLanguage()
    {
        StartTests.StartNewGame("Lang" + Random.Range(1000, 9999));
        Settings("OnClickChangeLanguageButton");
        StartTests.When("UIChangeLanguagePopup", "click UIChangeLanguagePopup.OnClickEnglishButton");
        WaitForScene(SceneType.kRefreshGame);
        StartTests.When("RefreshGameScene", "click RefreshGameScene.PlayGame");
        WaitForScene(SceneType.kGame);
        StartTests.WaitForNormalDungeon();
        Assert.Equal(SupportLanguage.kEnglish, LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage);
        Assert.Equal("Daily Attendance", Text("UIAttendancePopup", "m_textTitle"));
    }

    [Fact]
    public void BannedUserGetsTheBannedPopupWhichQuits()
    {
        string state = Path.Combine(TestGame.NewFolder(), "state.json");
        File.WriteAllText(state, "{\"Accounts\":{\"u1\":{\"UserID\":\"u1\",\"DeviceID\":\"banned-device\",\"Banned\":true}}}");
        TestGame.Reset(TestGame.StartServer("--data", state));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "DeviceId.txt"), "banned-device");
        Host.Start();
        StartTests.When("UITermsPopup", "click UITermsPopup.OkayButtonClicked");
        StartTests.When("ApplicationMain", "click ApplicationMain.PlayGame");
        StartTests.When("UIUserBannedPopup", "click UIUserBannedPopup.OnClickButtonContectUs");
        Assert.StartsWith("mailto:", Application.OpenedUrls.Last());
        StartTests.When("UIUserBannedPopup", "click UIUserBannedPopup.OnClickButtonOkay");
        Assert.True(Application.QuitRequested);
        Assert.Null(Host.Find("UIInputNicknamePopup"));
    }

    [Fact]
    public void UserInformationShowsNicknameAndCharacter()
    {
        string nickname = "Info" + Random.Range(1000, 9999);
        StartTests.StartNewGame(nickname);
        StartTests.When("UIGame", "click UIGame.OnClickOpenCharacterButton");
        Assert.Equal(nickname, Text("UIUserInformationPopup", "m_textNickname"));
        Assert.Equal(S(UserManager.Instance.userPlayer.GetCharacter().Hero.data.name), Text("UIUserInformationPopup", "m_textCharacterName"));
    }

    [Fact]
    public void TutorialOpensOnStageClearPausesAndGivesItsRewardOnce()
    {
        StartTests.StartNewGame("Tuto" + Random.Range(1000, 9999));
        string crystal = UserManager.Instance.Crystal.ToString();
        Assert.True(TestGame.RunUntil(() => Host.Find("UITutorialPopup") != null, 120f));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(ClientSaveData.CheckTutorial(1));
        Assert.Equal(S("tutorial_title_1"), Text("UITutorialPopup", "m_textTitle"));
        StartTests.When("UITutorialPopup", "click UITutorialPopup.OkayButtonClicked");
        Assert.Equal(S("tutorial_title_2"), Text("UITutorialPopup", "m_textTitle"));
        StartTests.When("UITutorialPopup", "click UITutorialPopup.OkayButtonClicked");
        Assert.True(Time.timeScale > 0f);
        Assert.Equal(S("popup_desc_tutorialreward"), StartTests.Alert());
        Assert.Equal((int.Parse(crystal) + 20).ToString(), UserManager.Instance.Crystal.ToString());

        TutorialManager.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kNormalDungeonStageClear, 2);
        PlayerLoop.RunFrames(3);
        Assert.Null(Host.Find("UITutorialPopup"));

        TutorialManager.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kPurchaseFirstPet, 1);
        Assert.Equal(0f, Time.timeScale);
        StartTests.When("UITutorialPopup", "click UITutorialPopup.CancelButtonClicked");
        Assert.True(Time.timeScale > 0f);
    }

    [Fact]
    public void GameTipsPageThroughTheTipsOfATab()
    {
        StartTests.StartNewGame("Tip" + Random.Range(1000, 9999));
        Settings("OnClickGameTipButton");
        Assert.Equal(S("gametip_name_1"), Text("UIGameTipPopup", "m_textName"));
        StartTests.When("UIGameTipPopup", "click UIGameTipPopup.OnClickRightArrowButton");
        Assert.Equal(S("gametip_desc_2"), Text("UIGameTipPopup", "m_textDesc"));
        Assert.Equal("2", Text("UIGameTipPopup", "m_textPage"));
    }

    [Fact]
    public void BackgroundSavesTheRunTimeAndResumeGivesOfflineGold()
    {
        StartTests.StartNewGame("Away" + Random.Range(1000, 9999));
        PlayerLoop.SendApplicationPause(true);
        DSClientData.LastRunTime lastRunTime = ClientSaveData.LoadLastRunTime();
        Assert.True((ClientTimeManager.Instance.UtcTime - lastRunTime.time).TotalSeconds < 5);

        lastRunTime.time = lastRunTime.time.AddHours(-2);
        ClientSaveData.SaveLastRunTime(lastRunTime);
        PelbeLor.Library.BigInteger gold = UserManager.Instance.Gold;
        PlayerLoop.SendApplicationPause(false);
        Assert.True(TestGame.RunUntil(() => ClientSaveData.LoadLastRunTime() == null));
        PlayerLoop.RunFrames(2);
        Assert.Equal(S("popup_title_offlineplay_reward_2"), Text("UIAlertPopup", "m_textTitle"));
        Assert.True(UserManager.Instance.Gold > gold);
    }

    [Fact]
    public void StartWithASeasonOneSaveConvertsItAndMailsTheRewards()
    {
        TestGame.Reset();
        ClientSaveData.DataVersion = 3;
        ClientSaveData.SaveUserAgreeTermsFlag();
        ClientSaveData.SaveGold(new PelbeLor.Library.BigInteger(5000));
        DSClientData.PetInfoList pets = new DSClientData.PetInfoList();
        pets.petInfoList.Add(new DSClientData.PetInfo { instanceId = 1, dataId = 100001, grade = 1, petLevel = 100, count = 1 });
        ClientSaveData.SavePetInfoList(pets);
        DSClientData.TreasureInfoList treasures = new DSClientData.TreasureInfoList();
        treasures.treasureInfoList.Add(new DSClientData.TreasureInfo { dataId = 200001, passiveLevel = 2 });
        ClientSaveData.SaveTreasureInfoList(treasures);
        PlayerPrefs.SetInt("prologuedisplayed", 1);

        Host.Start();
        StartTests.When("ApplicationMain", "click ApplicationMain.PlayGame");
        Assert.Equal(5, ClientSaveData.DataVersion);
        StartTests.When("UIInputNicknamePopup", "type UIInputNicknamePopup Old" + Random.Range(1000, 9999));
        Host.Execute("click UIInputNicknamePopup.OnClickOkayButton", _ => { });
        StartTests.When("UIAlertPopup", "click UIAlertPopup.OkayButtonClicked");
        WaitForAlert(S("update_reward_popup_desc"));
        Host.Execute("click UIAlertPopup.OkayButtonClicked", _ => { });
        StartTests.When("UISelectFirstCharacterPopup", "click UISelectFirstCharacterPopup.OkayButtonClicked");
        StartTests.WaitForNormalDungeon();

        Assert.Equal(100001, ClientSaveData.LoadPetGrowthInfoList().petInfoList.Single().dataId);
        Assert.Empty(ClientSaveData.LoadTreasureInfoList().treasureInfoList);
        var rewards = ClientSaveData.LoadPostInfoList().postInfoList.Select(p => p.titleKey + "=" + p.rewardInfo.amount);
        Assert.Equal(new[] { "update_reward_mail2_name=30000", "update_reward_mail3_name=500", "update_reward_mail4_name=60000" }, rewards);
    }
}
