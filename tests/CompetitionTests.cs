// Rankings, the pet war menus, missions, attendance and mail, driven from a started game as a user would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SPASProtocol;
using SPASUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

public class CompetitionTests
{
    private static UIGame game => (UIGame)UIManager.Instance.GetUI(UIType.kGame);

    private static string str(string key) => LogicDataManager.Instance.StringBagStorage.GetString(key);

    private static double cost(CostType type) => double.Parse(UserManager.Instance.GetCurrentCost(type).ToString());

    private static void click(string command, int frames = 30)
    {
        Host.Execute(command, _ => { });
        PlayerLoop.RunFrames(frames);
    }

    private static T find<T>(Component root, Func<T, bool> match = null) where T : Component
    {
        return root.GetComponentsInChildren<T>(false).FirstOrDefault(x => match == null || match(x));
    }

    private static string text(Component root, string name) => find<Text>(root, t => t.name == name).text;

    private static Component wait(string type)
    {
        Assert.True(TestGame.RunUntil(() => Host.Find(type) != null), "no " + type);
        PlayerLoop.RunFrames(2);
        return Host.Find(type);
    }

    // A new game on the shared server, its first attendance popup closed.
    private static DungeonNormal start(string name)
    {
        DungeonNormal dungeon = StartTests.StartNewGame(name + Random.Range(1000, 9999));
        wait("UIAttendancePopup");
        click("click UIAttendancePopup.CancelButtonClicked", 2);
        return dungeon;
    }

    // A first run, up to the first character, against a server of its own whose state the test wrote
    // (the device "device-1" may have an account there); the start goes on from there.
    private static void startOn(object state)
    {
        string file = Path.Combine(TestGame.NewFolder(), "state.json");
        File.WriteAllText(file, JsonSerializer.Serialize(state));
        TestGame.Reset(TestGame.StartServer("--data", file));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "DeviceId.txt"), "device-1");
        Host.Start();
        StartTests.When("UITermsPopup", "click UITermsPopup.OkayButtonClicked");
        StartTests.When("ApplicationMain", "click ApplicationMain.PlayGame");
        StartTests.When("UIInputNicknamePopup", "type UIInputNicknamePopup Own" + Random.Range(1000, 9999));
        Host.Execute("click UIInputNicknamePopup.OnClickOkayButton", _ => { });
        StartTests.When("UIAlertPopup", "click UIAlertPopup.OkayButtonClicked");
        StartTests.When("UISelectFirstCharacterPopup", "click UISelectFirstCharacterPopup.OkayButtonClicked");
    }

    private static object account => new Dictionary<string, object> { { "me", new { UserID = "me", DeviceID = "device-1" } } };

    // Two pets (by the game's reward) in the pet war party, saved on the competition tab's party view; the pet war view opens.
    private static UICompetitionPetWarView petWarWithParty()
    {
        foreach (int pet in new[] { 100003, 100005 })
        {
            UserManager.Instance.AddReward(new RandomTableTargetData { target = (int)CostType.kPet, option = pet, count = 1 });
        }
        click("click UIGame.TabOnSound 4", 2);
        click("click UICompetitionView.OnClickPetWarPartyButton", 2);
        UIPetParty party = find<UIPetParty>(game.GetCompetitionView());
        find<UIPetSimpleListCell>(party).OnClickPetCell();
        party.SaveButton();
        click("click UIAlertPopup.OkayButtonClicked", 2);
        Assert.True(TestGame.RunUntil(() => Host.Find("UICompetitionPetWarView") != null && text(Host.Find("UICompetitionPetWarView"), "m_textListNickname0") != "-"
            && text(Host.Find("UICompetitionPetWarView"), "m_textMyScore") != "-"));
        return (UICompetitionPetWarView)Host.Find("UICompetitionPetWarView");
    }

    private static string[] opponents(Component view) => Enumerable.Range(0, 3).Select(i => text(view, "m_textListNickname" + i)).ToArray();

    [Fact]
    public void StartUpRanksTheStageAndSavesThePublicData()
    {
        DungeonNormal dungeon = start("Sync");
        OtherUserServerData ranking = UserManager.Instance.userRanking;
        bool done = false;
        ranking.RequestTotalRankingInfo("weeklyscore_season2", "defaultrankingtype_season2", "monsterattackrankingtype_season2", (ok, error) => done = ok, 1, 1000);
        Assert.True(TestGame.RunUntil(() => done));
        string me = SPASUnityManager.Instance.UserID;
        Assert.InRange(ranking.ServerRankingInfoDict["weeklyscore_season2"].Find(x => x.UserID == me).Score, 1, dungeon.Level);
        Assert.Equal(SPASUnityManager.Instance.Nickname, ranking.FindUserDataInfo("defaultrankingtype_season2", me).decodedData.nickname);
        Assert.NotNull(ranking.FindUserDataInfo("monsterattackrankingtype_season2", me));
    }

    [Fact]
    public void LastPeriodsRankGivesItsRewardByMailOnceAtStart()
    {
        var entries = new Dictionary<string, object> { { "a", new { UserID = "a", Score = 900 } }, { "me", new { UserID = "me", Score = 500 } } };
        var rankings = new Dictionary<string, object> { { "monsterattack_season2", new { PeriodStart = DateTime.UtcNow.Date.AddDays(-1), Entries = entries } } };
        startOn(new { Accounts = account, Rankings = rankings });

        Component popup = wait("UIRankingRewardPopup");
        Assert.Equal("2" + str("unit_rank"), text(popup, "m_textTitle"));
        click("click UIRankingRewardPopup.OkayButtonClicked", 2);
        List<DSClientData.PostInfo> posts = ClientSaveData.LoadPostInfoList().postInfoList;
        Assert.Equal(new[] { "2:200", "1:2000" }, posts.Where(x => x.titleKey == "mail_name_4").Select(x => x.rewardInfo.costType + ":" + x.rewardInfo.amount));
        wait("UIAttendancePopup");
        StartTests.WaitForNormalDungeon();

        StoreTests.Relaunch();
        StartTests.WaitForNormalDungeon();
        Assert.Null(Host.Find("UIRankingRewardPopup"));
        Assert.Equal(2, ClientSaveData.LoadPostInfoList().postInfoList.Count(x => x.titleKey == "mail_name_4"));
    }

    [Fact]
    public void RankingOpensWithMyRowAndSwitchesTabs()
    {
        start("Rank");
        click("click UIGame.OnClickOpenRankingButton");
        Assert.Same(UIManager.Instance.GetUI(UIType.kRanking), UIManager.Instance.GetCurrentUI());
        Component stage = Host.Find("UIStageRanking");
        List<RankingInfo> top = UserManager.Instance.userRanking.ServerRankingInfoDict["weeklyscore_season2"];
        Assert.Equal(top.Count, stage.GetComponentsInChildren<UIStageRankingCell>(false).Length);
        RankingInfo mine = null;
        UserManager.Instance.userRanking.GetMyRankingInfo("weeklyscore_season2", x => mine = x);
        Assert.True(TestGame.RunUntil(() => mine != null));
        Assert.Equal(str("ui_desc_rank") + " : " + mine.Rank, text(stage, "m_textMyRanking"));

        click("click UIRanking.OnClickTab 1");
        Assert.Null(Host.Find("UIStageRanking"));
        Assert.Equal(str("ui_desc_rank_killmonster"), text(Host.Find("UIMonsterAttackRanking"), "m_textScoreName"));
        click("click UIRanking.OnClickTab 2");
        Assert.NotNull(Host.Find("UIPetWarRanking"));
        Assert.Null(Host.Find("UIMonsterAttackRanking"));
    }

    [Fact]
    public void MonsterAttackMenuShowsMyRowTodaysBuffAndItsRanking()
    {
        start("Raid");
        click("click UIGame.TabOnSound 4", 2);
        click("click UICompetitionView.OnClickMonsterAttackButton");
        Component view = Host.Find("UICompetitionMonsterAttackView");
        int buff = UserManager.Instance.userRanking.GetMonsterAttackTodayPassiveID(ClientTimeManager.Instance.TodayResetTime);
        Assert.Equal(str(LogicDataManager.Instance.PassiveDataStorage.PassiveDataDict[buff].desc), text(view, "m_textTodayBuffDescription"));
        Assert.Equal(SPASUnityManager.Instance.Nickname, text(view, "m_textRankingNickname_me"));

        click("click UICompetitionMonsterAttackView.OnClickRankingButton");
        Assert.Same(UIManager.Instance.GetUI(UIType.kRanking), UIManager.Instance.GetCurrentUI());
        Assert.NotNull(Host.Find("UIMonsterAttackRanking"));
    }

    [Fact]
    public void PetWarFindsBotsWhenTooFewPlayersAndResearchCostsCrystals()
    {
        startOn(new { });
        wait("UIAttendancePopup");
        click("click UIAttendancePopup.CancelButtonClicked", 2);
        UICompetitionPetWarView view = petWarWithParty();
        var bots = LogicDataManager.Instance.PetWarBotDataStorage.PetWarBotDataDict.Values.Select(x => x.nickname).ToList();
        Assert.All(opponents(view), x => Assert.Contains(x, bots));
        Assert.True(ClientSaveData.LoadPetWarOpponentListData().isBot);
        Assert.Equal("1,000", text(view, "m_textMyScore"));

        double price = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.pvp_match_search_cost;
        click("click CostButton.OnClickButton", 2);
        click("click UISellPopup.OnClickOkayButton", 2);
        Assert.Equal(str("popup_desc_gem_lack"), StartTests.Alert());
        click("click UIAlertPopup.CancelButtonClicked", 2);
        DateTime before = ClientSaveData.LoadPetWarOpponentListData().matchingTime;

        UserManager.Instance.AddCost(CostType.kCrystal, price + 5);
        click("click CostButton.OnClickButton", 2);
        click("click UISellPopup.OnClickOkayButton");
        Assert.Equal(5, cost(CostType.kCrystal));
        Assert.True(ClientSaveData.LoadPetWarOpponentListData().matchingTime > before);

        click("click UICompetitionPetWarView.OnClickRankingButton");
        Assert.NotNull(Host.Find("UIPetWarRanking"));
    }

    [Fact]
    public void PetWarOpponentsAreThePlayersWithinTheScoreRange()
    {
        var today = DateTime.UtcNow.Date;
        var entries = new Dictionary<string, object>();
        foreach (var (id, score) in new[] { ("p1", 1000), ("p2", 1100), ("p3", 850), ("far", 2000) })
        {
            var data = new DSClientData.PetWarUserData { nickname = "Rival_" + id };
            data.petInfos.Add(new DSClientData.PetWarPetInfo { dataId = 100001, grade = 1, level = 1, passiveIds = new List<int>(), passiveLevels = new List<int>() });
            entries[id] = new { UserID = id, Score = score, EncodedData = DSClientData.UserPetWarMatchData.EncodeData(data), Updated = today };
        }
        startOn(new { Rankings = new Dictionary<string, object> { { "petwar_season2", new { PeriodStart = today, Entries = entries } } } });
        wait("UIAttendancePopup");
        click("click UIAttendancePopup.CancelButtonClicked", 2);

        UICompetitionPetWarView view = petWarWithParty();
        Assert.Equal(new[] { "Rival_p1", "Rival_p2", "Rival_p3" }, opponents(view).OrderBy(x => x));
        Assert.False(ClientSaveData.LoadPetWarOpponentListData().isBot);
    }

    [Fact]
    public void ChoosingAnOpponentStartsThePetWarWithATicket()
    {
        start("War");
        petWarWithParty();
        int tickets = UserManager.Instance.GetDungeonTicketInfo(DungeonType.kPet).current;
        click("click UICompetitionPetWarView.OnClickSelectButton 0");
        Assert.True(TestGame.RunUntil(() => DungeonManager.Instance.GetCurrentDungeon() is DungeonPet));
        Assert.Equal(tickets - 1, UserManager.Instance.GetDungeonTicketInfo(DungeonType.kPet).current);
    }

    [Fact]
    public void DailyMissionAndAchievementRewardsAreClaimedOnce()
    {
        DungeonNormal dungeon = start("Quest");
        Assert.True(TestGame.RunUntil(() =>
        {
            if (Host.Find("UITutorialPopup") != null) Host.Execute("click UITutorialPopup.OkayButtonClicked", _ => { });
            return dungeon.Level > 10;
        }, 600f));
        click("click UIGame.OnClickOpenMissionButton", 2);
        Component popup = Host.Find("UIMissionPopup");
        Func<UIMissionCell> claimable = () => find<UIMissionCell>(popup, c => c.transform.Find("m_buttonEnable").gameObject.activeSelf);
        Assert.Equal(str("mission_desc_1"), text(claimable(), "m_textDescription"));

        double crystals = cost(CostType.kCrystal);
        claimable().OnClickGetRewardButton();
        Assert.Equal(crystals + 10, cost(CostType.kCrystal));
        click("click UIAlertPopup.OkayButtonClicked", 2);
        Assert.Null(claimable());

        find<TabView>(popup).Tab(1);
        Assert.Equal(str("mission_desc_101"), text(claimable(), "m_textDescription"));
        claimable().OnClickGetRewardButton();
        Assert.Equal(crystals + 30, cost(CostType.kCrystal));
        click("click UIAlertPopup.OkayButtonClicked", 2);
        Assert.Null(claimable());
        Assert.Contains(popup.GetComponentsInChildren<UIMissionCell>(false), c => text(c, "m_textDescription") == str("mission_desc_102"));
    }

    [Fact]
    public void AttendanceGivesTheDaysRewardByMailOnceADay()
    {
        StartTests.StartNewGame("Daily" + Random.Range(1000, 9999));
        Component popup = wait("UIAttendancePopup");
        Func<UIAttendanceCell> open = () => find<UIAttendanceCell>(popup, c => find<Button>(c, b => b.enabled) != null);
        Assert.Equal("1 " + str("ui_attendancedayunit"), text(open(), "m_textNumber"));
        open().OnClickGetRewardButton();
        click("click UIAlertPopup.OkayButtonClicked", 2);
        DSClientData.PostInfo post = ClientSaveData.LoadPostInfoList().postInfoList.Single();
        Assert.Equal(("mail_name_2", 1, 1000.0), (post.titleKey, post.rewardInfo.costType, post.rewardInfo.amount));
        Assert.Null(open());
        click("click UIAttendancePopup.CancelButtonClicked", 2);

        click("click UIGame.OnClickOpenSettingButton", 2);
        click("click UISettingPopup.OnClickAttendanceButton", 2);
        popup = wait("UIAttendancePopup");
        Assert.Equal(7, popup.GetComponentsInChildren<UIAttendanceCell>(false).Length);
        Assert.Null(open());
    }

    [Fact]
    public void MailClaimsOneThenAllAndDropsExpiredPosts()
    {
        start("Post");
        DSClientData.PostInfoList saved = ClientSaveData.LoadPostInfoList();
        foreach (var (type, id, hours) in new[] { (1, 0, 24), (4, 0, -1), (10, 100003, 24) })
        {
            saved.postInfoList.Add(new DSClientData.PostInfo { titleKey = "mail_name_999", messageKey = "mail_desc_999", expiredTime = DateTime.UtcNow.AddHours(hours), rewardInfo = new DSClientData.PostRewardInfo { costType = type, id = id, amount = 500 } });
        }
        ClientSaveData.SavePostInfoList(saved);

        click("click UIGame.OnClickOpenPostBoxButton");
        Component popup = wait("UIPostBoxPopup");
        Assert.Equal(new[] { "<color=#FF4B4BFF>[GM] </color>Welcome", str("mail_name_999"), str("mail_name_999") },
            popup.GetComponentsInChildren<UIPostCell>(false).Select(c => text(c, "m_textTitle")));
        Assert.Equal(2, ClientSaveData.LoadPostInfoList().postInfoList.Count);

        double crystals = cost(CostType.kCrystal), gold = cost(CostType.kGold);
        find<UIPostCell>(popup).OnClickGetRewardButton();
        Assert.True(TestGame.RunUntil(() => cost(CostType.kCrystal) == crystals + 100));
        Assert.Equal(2, popup.GetComponentsInChildren<UIPostCell>(false).Length);

        click("click UIPostBoxPopup.OnClickGetAllButton");
        Assert.Equal(gold + 500, cost(CostType.kGold));
        Assert.Equal(10, ClientSaveData.LoadPostInfoList().postInfoList.Single().rewardInfo.costType);
    }

    [Fact]
    public void RankingRewardIsTheFirstBracketTheRankFits()
    {
        var rows = new List<ContentsRankData>
        {
            new ContentsRankData { rank_type = 1, rank_max = 1, rank_reward = 1 },
            new ContentsRankData { rank_type = 1, rank_max = 10, rank_reward = 2 },
            new ContentsRankData { rank_type = 2, rank_max = 50, rank_reward = 3 },
            new ContentsRankData { rank_type = 2, rank_max = 100, rank_reward = 4 },
        };
        Func<long, long, int> reward = (rank, total) => CommonLogic.GetRankingReward(rank, total, rows)?.rank_reward ?? 0;
        Assert.Equal(1, reward(1, 1000));
        Assert.Equal(2, reward(10, 1000));
        Assert.Equal(3, reward(11, 100));
        Assert.Equal(3, reward(500, 1000));
        Assert.Equal(4, reward(501, 1000));
        Assert.Equal(0, reward(0, 1000));
    }
}
