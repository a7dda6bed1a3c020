// The stores and paid products, driven from a started game through the handlers their buttons call.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

public class StoreTests
{
    private const string PaidReceipt = "{\"Paid\": true}";

    private static UIGame Game
    {
        get { return UIManager.Instance.GetUI(UIType.kGame) as UIGame; }
    }

    private static UserManager User
    {
        get { return UserManager.Instance; }
    }

    private static string Text(string key)
    {
        return LogicDataManager.Instance.StringBagStorage.GetString(key);
    }

    private static void Click(string handler)
    {
        Assert.StartsWith("clicked", Host.Click(handler));
        PlayerLoop.RunFrames(2);
    }

    // A new game with the main store open on that tab.
    private static void OpenStore(string nickname, UIMainStoreView.TabType tab)
    {
        StartTests.StartNewGame(nickname + Random.Range(1000, 9999));
        Game.TabOnSound((int)UIGame.BottomTabType.MainStore);
        Game.GetMainStoreView().Tab((int)tab);
        PlayerLoop.RunFrames(2);
    }

    // The visible cell of that type whose name text is the product's (or pet's) name.
    private static T Cell<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.transform.Find("m_textName").GetComponent<Text>().text == name);
    }

    private static T Product<T>(int productId) where T : Component
    {
        return Cell<T>(Text(LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[productId].name));
    }

    private static string CellText<T>(T cell, string child) where T : Component
    {
        return cell.GetComponentsInChildren<Text>(true).First(t => t.name == child).text;
    }

    // A real-money purchase: the app store and the server answer within some frames.
    private static void Purchase(Action click)
    {
        click();
        PlayerLoop.RunFrames(30);
    }

    // The next run of the game on this device, to the normal dungeon.
    private static void Restart()
    {
        Relaunch();
        StartTests.WaitForNormalDungeon();
    }

    // The next run of the game on the device whose data is in dataFolder (this one by default).
    internal static void Relaunch(string dataFolder = null)
    {
        dataFolder = dataFolder ?? Application.persistentDataPath;
        PlayerLoop.Reset();
        Application.persistentDataPath = dataFolder;
        Host.Start();
        StartTests.When("ApplicationMain", "click ApplicationMain.PlayGame");
    }

    private static int Posts()
    {
        return ClientSaveData.LoadPostInfoList().postInfoList.Count;
    }

    [Fact]
    public void NormalStoreSellsForGoldUpToTheDailyStock()
    {
        OpenStore("Normal", UIMainStoreView.TabType.Normal);
        User.AddCost(CostType.kGold, 2000);
        for (int i = 0; i < 3; i++)
        {
            Product<UINormalStoreCell>(1005).OnClickPurchaseButton();
        }
        Assert.Equal("500", User.Gold.ToString());
        Assert.Equal("30", User.SoulStone.ToString());
        Assert.EndsWith("(3/3)", CellText(Product<UINormalStoreCell>(1005).GetComponentsInChildren<CostButton>(true).First(), "m_textName"));

        Product<UINormalStoreCell>(1005).OnClickPurchaseButton();
        Assert.Equal("500", User.Gold.ToString());
        Assert.Equal("30", User.SoulStone.ToString());
        PlayerLoop.RunFrames(2);
        Assert.Equal(Text("popup_desc_cannotpurchasemore"), StartTests.Alert());
    }

    [Fact]
    public void PurchasesWithoutEnoughCurrencyAreRefused()
    {
        OpenStore("Poor", UIMainStoreView.TabType.Normal);
        Product<UINormalStoreCell>(1005).OnClickPurchaseButton();
        PlayerLoop.RunFrames(2);
        Assert.Contains(Text("tooltip.notenoughcost.kgold"), Host.Screen());
        Assert.Equal("0", User.SoulStone.ToString());

        Product<UIItemStoreCell>(2003).OnClickPurchaseButton();
        Click("UISellPopup.OnClickOkayButton");
        Assert.Equal(Text("popup_desc_gem_lack"), StartTests.Alert());
        Assert.Equal(0, User.ReviveTicket);
    }

    [Fact]
    public void CostButtonShowsThePriceAndFadesWhileUnaffordable()
    {
        OpenStore("Cost", UIMainStoreView.TabType.Normal);
        CostButton button = Product<UINormalStoreCell>(1005).GetComponentsInChildren<CostButton>(true).First();
        Assert.Equal("500", CellText(button, "m_textCost"));
        Assert.Equal(0.75f, button.canvasGroup.alpha);
        User.AddCost(CostType.kGold, 500);
        Assert.Equal(1f, button.canvasGroup.alpha);
    }

    [Fact]
    public void AdPricedProductIsGivenOnlyForASkipTicketSinceNoAdLoads()
    {
        OpenStore("Ads", UIMainStoreView.TabType.Normal);
        Product<UINormalStoreCell>(1001).OnClickPurchaseButton();
        PlayerLoop.RunFrames(2);
        Assert.False(UIIndicator.IsEnable());
        Assert.Null(Host.Find("UIAlertPopup"));
        Assert.Contains("(0/5)", CellText(Product<UINormalStoreCell>(1001), "m_textButton"));

        User.AddCost(CostType.kSkipADTicket, 1);
        PelbeLor.Library.BigInteger gold = User.Gold;
        Product<UINormalStoreCell>(1001).OnClickPurchaseButton();
        Assert.True(User.Gold >= gold + 100);
        Assert.Equal(0, User.ADSkipTicket);
        PlayerLoop.RunFrames(2);
        Assert.Equal(Text("popup_desc_adsbox_ticket"), StartTests.Alert());
        Assert.Contains("(1/5)", CellText(Product<UINormalStoreCell>(1001), "m_textButton"));
    }

    [Fact]
    public void ItemStoreSellsForCrystalsOnlyAfterConfirmation()
    {
        OpenStore("Item", UIMainStoreView.TabType.Normal);
        User.AddCost(CostType.kCrystal, 100);
        Product<UIItemStoreCell>(2003).OnClickPurchaseButton();
        Click("UISellPopup.CancelButtonClicked");
        Assert.Equal(0, User.ReviveTicket);

        Product<UIItemStoreCell>(2003).OnClickPurchaseButton();
        Click("UISellPopup.OnClickOkayButton");
        Assert.Equal(1, User.ReviveTicket);
        Assert.Equal("80", User.Crystal.ToString());
    }

    [Fact]
    public void BuffStorePassiveLevelsUpAndIsAppliedAgainAtStart()
    {
        OpenStore("Buff", UIMainStoreView.TabType.Buff);
        User.AddCost(CostType.kCrystal, 100);
        Product<UIBuffStoreCell>(3001).OnClickPurchaseButton();
        Click("UISellPopup.OnClickOkayButton");
        Func<int> level = () => User.userPlayer.userPassive.GetPassives(PassiveOwnerType.kBuffStore).Single(p => p.id == 730001).level;
        Assert.Equal(1, level());
        Assert.Equal("80", User.Crystal.ToString());

        Restart();
        Assert.Equal(1, level());
    }

    [Fact]
    public void CrystalPurchaseIsDeclinedUnpaidAndMailedOnceWhenPaid()
    {
        OpenStore("Crystal", UIMainStoreView.TabType.Crystal);
        UICrystalStoreCell cell = UnityEngine.Object.FindObjectsOfType<UICrystalStoreCell>().First(c => CellText(c, "m_textAmount") == "110");
        // The store has no catalogue: the cell shows the price of the game's table.
        Assert.Equal(LogicDataManager.Instance.StoreIAPDataStorage.StoreIAPDataDict[LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[4001].cost_value].price_kr, CellText(cell, "m_textButton"));
        Purchase(cell.OnClickPurchaseButton);
        Assert.Equal(0, Posts());
        Assert.False(UIIndicator.IsEnable());
        Assert.Null(IAPManager.Instance.GetValidationRequestMessage());

        StandardPurchasingModule.TestPayNextPurchase("{\"Paid\": false}");
        Purchase(cell.OnClickPurchaseButton);
        Assert.Equal(0, Posts());

        StandardPurchasingModule.TestPayNextPurchase(PaidReceipt);
        Purchase(cell.OnClickPurchaseButton);
        Assert.Equal(new[] { 100.0, 10.0 }, ClientSaveData.LoadPostInfoList().postInfoList.Select(p => p.rewardInfo.amount));
        Assert.Null(IAPManager.Instance.GetValidationRequestMessage());
        Assert.Equal("0", User.Crystal.ToString());

        Purchase(cell.OnClickPurchaseButton);
        Assert.Equal(2, Posts());
    }

    [Fact]
    public void PackageIsSoldOnceAndItsDailyContentIsMailedEachDay()
    {
        OpenStore("Package", UIMainStoreView.TabType.Package);
        string name = Text(LogicDataManager.Instance.StorePackageDataStorage.StorePackageDataDict[2].name);
        StandardPurchasingModule.TestPayNextPurchase(PaidReceipt);
        Purchase(Cell<UIPackageStoreCell>(name).OnClickPurchaseButton);
        Assert.Equal(new[] { 300.0, 50.0 }, ClientSaveData.LoadPostInfoList().postInfoList.Select(p => p.rewardInfo.amount));

        Purchase(Cell<UIPackageStoreCell>(name).OnClickPurchaseButton);
        Assert.Equal(Text("popup_desc_cannotpurchasemore"), StartTests.Alert());
        Assert.Equal(2, Posts());

        // A day later the next start mails the second day's content.
        var daily = ClientSaveData.LoadDailyPackageContentList();
        daily.dailyPacakgeContentList[0].resetTimeOfPurchaseDay = daily.dailyPacakgeContentList[0].resetTimeOfPurchaseDay.AddDays(-1);
        daily.dailyPacakgeContentList[0].lastReceivedTime = daily.dailyPacakgeContentList[0].lastReceivedTime.AddDays(-1);
        ClientSaveData.SaveDailyPackageContentList(daily);
        Restart();
        Assert.True(TestGame.RunUntil(() => Posts() == 3));
        Assert.Equal(2, ClientSaveData.LoadDailyPackageContentList().dailyPacakgeContentList[0].receivedCount);
    }

    [Fact]
    public void PetStoreSellsARolledPetAndRerollsForCrystals()
    {
        OpenStore("PetShop", UIMainStoreView.TabType.Pet);
        User.AddCost(CostType.kSoulStone, 1000);
        User.AddCost(CostType.kCrystal, 100);
        StoreProductData product = LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[ClientSaveData.LoadPetStoreInfo().products[0].storeProductDataId];
        Cell<UIPetStoreCell>(Text(LogicDataManager.Instance.PetDataStorage.PetDataDict[product.type_id].name)).Select();
        Assert.Equal(product.type_id, User.userPet.pets.Single().data.id);
        Assert.Equal((1000 - product.cost_value).ToString(), User.SoulStone.ToString());
        Assert.Equal(3, ClientSaveData.LoadPetStoreInfo().products.Count);

        Click("UIPetStore.OnClickRefreshStoreButton");
        Click("UISellPopup.OnClickOkayButton");
        Assert.Equal((100 - LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.pet_buylist_autoreset_price).ToString(), User.Crystal.ToString());
        Assert.Equal(4, ClientSaveData.LoadPetStoreInfo().products.Count);
    }

    [Fact]
    public void PetSummonsArePaidOrFreeWithAnAdTicketThenCoolDown()
    {
        OpenStore("Summon", UIMainStoreView.TabType.Pet);
        User.AddCost(CostType.kSoulStone, 100);
        Func<int, UIPetStoreCell> summon = id => Cell<UIPetStoreCell>(Text(LogicDataManager.Instance.StoreSummonDataStorage.StoreSummonDataDict[id].name));
        summon(2).Select();
        PlayerLoop.RunFrames(2);
        Assert.NotNull(Host.Find("UIGachaResultPopup"));
        Assert.Single(User.userPet.pets);
        Assert.Equal("0", User.SoulStone.ToString());

        summon(1).OnClickFreeButton();
        PlayerLoop.RunFrames(2);
        Assert.Single(User.userPet.pets);

        User.AddCost(CostType.kSkipADTicket, 1);
        summon(1).OnClickFreeButton();
        PlayerLoop.RunFrames(2);
        Assert.Equal(Text("popup_desc_petgacha_ticket"), StartTests.Alert());
        Click("UIAlertPopup.OkayButtonClicked");
        Assert.Equal(2, User.userPet.pets.Count);

        summon(1).OnClickFreeButton();
        PlayerLoop.RunFrames(2);
        Assert.Equal(Text("popup_desc_petgachacooltime"), StartTests.Alert());
        Assert.Equal(2, User.userPet.pets.Count);
    }

    [Fact]
    public void TreasureStoreChargesTheShownPriceAndRefusesAnOwnedTreasure()
    {
        StartTests.StartNewGame("Relic" + Random.Range(1000, 9999));
        User.AddCost(CostType.kSoulStone, 1000);
        User.userPlayer.adjustPurchaseTreasureConsumptionValue = 10;
        Game.TabOnSound((int)UIGame.BottomTabType.Treasure);
        Game.GetTreasureView().Tab(UITreasureView.TabType.Store);
        PlayerLoop.RunFrames(2);
        var products = ClientSaveData.LoadTreasureStoreInfo().products.Select(p => LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[p.storeProductDataId]).ToList();
        Func<int, UITreasureStoreCell> cell = i => Cell<UITreasureStoreCell>(Text(LogicDataManager.Instance.TreasureDataStorage.TreasureDataDict[products[i].type_id].name));
        Assert.Equal("90", CellText(cell(0), "m_textCost"));
        cell(0).Select();
        PlayerLoop.RunFrames(2);
        Assert.Equal("910", User.SoulStone.ToString());
        Assert.True(User.userTreasure.ContainTreasureId(products[0].type_id));

        User.AddReward(new RandomTableTargetData { target = (int)CostType.kTreasure, option = products[1].type_id, count = 1 });
        cell(1).Select();
        PlayerLoop.RunFrames(2);
        Assert.Equal(Text("popup_desc_gettreasure_fail1"), StartTests.Alert());
        Assert.Equal("910", User.SoulStone.ToString());
    }

    [Fact]
    public void GameSpeedIsBoughtWithAnAdTicketAndReplacedForCrystals()
    {
        StartTests.StartNewGame("Speed" + Random.Range(1000, 9999));
        User.AddCost(CostType.kSkipADTicket, 1);
        User.AddCost(CostType.kCrystal, 100);
        Click("UIGame.OnClickGameSpeedButton");
        Click("UIPurchaseGameSpeedPopup.OnClickButton1");
        Assert.Null(Host.Find("UIPurchaseGameSpeedPopup"));
        Assert.Equal(1.5f, ClientTimeManager.Instance.TimeScale);
        Click("UIAlertPopup.OkayButtonClicked");

        Click("UIGame.OnClickGameSpeedButton");
        Click("UIPurchaseGameSpeedPopup.OnClickButton2");
        Assert.Equal(Text("popup_desc_gamespeed_buy"), StartTests.Alert());
        Click("UIAlertPopup.OkayButtonClicked");
        Click("UISellPopup.OnClickOkayButton");
        Assert.Equal(2f, ClientTimeManager.Instance.TimeScale);
        Assert.Equal("50", User.Crystal.ToString());
        var speed = User.rewardPassiveInfoList.rewardPassiveInfoList.Single();
        Assert.InRange((speed.expiredTime - ClientTimeManager.Instance.UtcTime).TotalMinutes, 29, 30);
    }

    [Fact]
    public void AttackAndHealthBuffsAreBoughtWithAdTicketsAndCoolDown()
    {
        StartTests.StartNewGame("Buffs" + Random.Range(1000, 9999));
        User.AddCost(CostType.kSkipADTicket, 2);
        Click("UIGame.OnClickAttackBuffButton");
        Click("UIPurchaseAttackBuffPopup.OnClickButton1");
        Click("UIAlertPopup.OkayButtonClicked");
        Click("UIGame.OnClickHealthBuffButton");
        Click("UIPurchaseHealthBuffPopup.OnClickButton1");
        Click("UIAlertPopup.OkayButtonClicked");
        var global = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData;
        var buffs = new[] { global.popup_atkup_button_1, global.popup_hpup_button_1 }.Select(id => LogicDataManager.Instance.StoreProductDataStorage.StoreProductDataDict[(int)id].type_id);
        Assert.Equal(buffs, User.userPlayer.userPassive.GetPassives(PassiveOwnerType.kReward).Select(p => p.id));
        Assert.Equal(0, User.ADSkipTicket);

        Click("UIGame.OnClickAttackBuffButton");
        Assert.False(Host.Find("UIPurchaseAttackBuffPopup").transform.Find("m_button1").GetComponent<Button>().enabled);
    }

    [Fact]
    public void PetWarTicketIsBoughtForCrystalsOrAnAdTicketOncePerDelay()
    {
        StartTests.StartNewGame("Ticket" + Random.Range(1000, 9999));
        User.AddCost(CostType.kCrystal, 100);
        User.AddCost(CostType.kSkipADTicket, 2);
        Func<int> tickets = () => User.GetDungeonTicketInfo(DungeonType.kPet).current;
        int before = tickets();
        Game.TabOnSound((int)UIGame.BottomTabType.PvP);
        Click("UICompetitionView.PurchasePetWarTicketButton");
        Click("UIPurchasePetWarTicketPopup.OnClickButton2");
        Click("UISellPopup.OnClickOkayButton");
        Assert.Equal(before + 1, tickets());
        Assert.Equal((100 - LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.pvp_energy_recharge_cost).ToString(), User.Crystal.ToString());

        Click("UICompetitionView.PurchasePetWarTicketButton");
        Click("UIPurchasePetWarTicketPopup.OnClickButton1");
        Click("UIAlertPopup.OkayButtonClicked");
        Assert.Equal(before + 2, tickets());
        Click("UICompetitionView.PurchasePetWarTicketButton");
        Click("UIPurchasePetWarTicketPopup.OnClickButton1");
        Assert.Equal(before + 2, tickets());
        Assert.Equal(1, User.ADSkipTicket);
    }
}
