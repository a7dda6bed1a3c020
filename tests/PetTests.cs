// Characters, skills, equipment, pets, treasures, collection and reincarnation, driven through the
// game's own handlers from a started game (pets, treasures and currencies come as rewards, as mail gives them).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PetTests
{
    private static UserManager User => UserManager.Instance;
    private static Hero hero => User.userHero.FindHero(User.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds[0]);

    private static int s_games = 1000;

    // A new game; the nickname is unique in the run (the server refuses a taken one).
    private static DungeonNormal start()
    {
        return StartTests.StartNewGame("Pet" + s_games++);
    }

    private static void reward(CostType type, double count, int option = 0)
    {
        User.AddReward(new RandomTableTargetData { target = (int)type, option = option, count = count });
    }

    private static double cost(CostType type)
    {
        return double.Parse(User.GetCurrentCost(type).ToString());
    }

    private static void click(string target)
    {
        Host.Execute("click " + target, _ => { });
        PlayerLoop.RunFrames(2);
    }

    private static void press(Action handler)
    {
        handler();
        PlayerLoop.RunFrames(2);
    }

    // The active components of a type, in the order their lists made them.
    private static T[] all<T>() where T : Component
    {
        PlayerLoop.RunFrames(1);
        return Object.FindObjectsOfType<T>();
    }

    private static T[] under<T>(string path) where T : Component
    {
        PlayerLoop.RunFrames(1);
        return GameObject.Find(path).GetComponentsInChildren<T>(false);
    }

    private static string text(string key)
    {
        return LogicDataManager.Instance.StringBagStorage.GetString(key);
    }

    // The pet list cell of a pet (the list shows userPet.pets in order).
    private static UIPetLevelCell petCell(Pet pet)
    {
        return all<UIPetLevelCell>()[User.userPet.pets.IndexOf(pet)];
    }

    // The pet tab, then the pet's detail view.
    private static void openDetail(Pet pet)
    {
        click("UIGame.TabOnSound 1");
        press(petCell(pet).SelectInformationButton);
    }

    private static Pet givePet(int id)
    {
        reward(CostType.kPet, 1, id);
        return User.userPet.pets.Last();
    }

    private static DSClientData.PetGrowthInfo savedPet(Pet pet)
    {
        return ClientSaveData.LoadPetGrowthInfoList().petInfoList.Find(x => x.instanceId == pet.instanceId);
    }

    private static DSClientData.CharacterGrowthInfo savedHero()
    {
        return ClientSaveData.LoadCharacterGrowthInfoList().characterGrowthInfoList.Find(x => x.dataId == hero.id);
    }

    private static PassiveGroupData skill(int order)
    {
        return LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[hero.data.passive_group][order];
    }

    #region Character

    [Fact]
    public void LevelUpCharacterRaisesTheHeroAndSavesIt()
    {
        start();
        reward(CostType.kGold, 1e6);
        click("UIGame.TabOnSound 0");
        double gold = cost(CostType.kGold);
        click("UICharacterView.levelUp_Character_1");
        click("UICharacterView.levelUp_Character_10");
        Assert.Equal(12, hero.level);
        Assert.True(cost(CostType.kGold) < gold);
        Assert.Equal(12, savedHero().level);
        Assert.Contains("Lv.12", Host.Screen());
    }

    [Fact]
    public void CharacterSkillLevelsUpWithGoldAndIsSaved()
    {
        start();
        reward(CostType.kGold, 1e6);
        click("UIGame.TabOnSound 0");
        click("UICharacterView.levelUp_Character_10");
        click("UICharacterView.Tab 1");
        double gold = cost(CostType.kGold);
        press(all<UICharacterPassiveCell>()[0].Purchase);
        press(all<UICharacterPassiveCell>()[0].Purchase_10);
        int id = skill(0).passive_id;
        Assert.Equal(11, hero.GetPassive(id).level);
        Assert.True(cost(CostType.kGold) < gold);
        Assert.Equal(11, savedHero().passiveInfos.Find(x => x.id == id).level);
    }

    [Fact]
    public void LockedSkillOpensForCrystalsAndTheBackupKeepsIt()
    {
        start();
        reward(CostType.kCrystal, 100);
        reward(CostType.kGold, 1e6);
        click("UIGame.TabOnSound 0");
        click("UICharacterView.Tab 1");
        PassiveGroupData locked = skill(2);
        Assert.Equal(OpenType.kCrystal, (OpenType)locked.open_type);
        double crystal = cost(CostType.kCrystal);
        press(all<UICharacterPassiveCell>()[2].PurchaseForce);
        click("UISellPopup.OnClickOkayButton");
        Assert.Equal(crystal - locked.open_cost, cost(CostType.kCrystal));
        Assert.True(ClientSaveData.CheckEnableCharacterSkill(locked.passive_id));
        press(all<UICharacterPassiveCell>()[2].Purchase);
        Assert.Equal(1, hero.GetPassive(locked.passive_id).level);

        string packet = ClientSaveDataVersionManager.ConvertClientDataPacket(ClientSaveDataVersionManager.GenerateClientDataPacket()).data;
        Assert.Contains(locked.passive_id, ClientSaveDataVersionManager.ConvertClientData_4(packet).forceEnableCharacterPassiveIds);
    }

    [Fact]
    public void EquipmentLevelsUpAndUpgradesToTheNextTier()
    {
        start();
        reward(CostType.kGold, 1e7);
        click("UIGame.TabOnSound 0");
        click("UICharacterView.levelUp_Character_10");
        click("UICharacterEquipmentView.LevelUp_Weapon_1");
        click("UICharacterEquipmentView.LevelUp_Weapon_10");
        Assert.Equal(10, hero.weaponLevel);
        click("UICharacterEquipmentView.Upgrade_Weapon");
        click("UICharacterEquipmentView.LevelUp_Armor_10");
        Assert.Equal(11, hero.weaponLevel);
        Assert.Equal(10, hero.armorLevel);
        Assert.Equal(11, User.userPlayer.userEquipment.equipments[EquipmentType.kWeapon].level);
        Assert.Equal(11, savedHero().weaponLevel);
        Assert.Contains(text(LogicDataManager.Instance.EquipmentDataStorage.GetCurrentEquipmentData(hero.data.symbol, 11).weapon_name), Host.Screen());
    }

    [Fact]
    public void CharacterIsBoughtForCrystalsAndLeadsTheParty()
    {
        start();
        reward(CostType.kCrystal, 100);
        reward(CostType.kGold, 1e6);
        click("UIGame.TabOnSound 0");
        click("UICharacterEquipmentView.LevelUp_Weapon_1");
        click("UIGame.OnClickOpenCharacterButton");
        click("UIUserInformationPopup.OnClickChangeButton");
        click("UIChangeCharacterPopup.OnClickCharacterPortraitButton 1");
        double crystal = cost(CostType.kCrystal);
        click("UIChangeCharacterPopup.purchaseCharacterEvent");
        click("UISellPopup.OnClickOkayButton");
        Assert.NotNull(User.userHero.FindHero(300002));
        Assert.Equal(crystal - 100, cost(CostType.kCrystal));
        click("UIChangeCharacterPopup.OkayButtonClicked");
        Assert.Equal(300002UL, User.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds[0]);
        Assert.Equal(300002UL, ClientSaveData.LoadPlayerPartyData().PartyMembers[DungeonType.kPet].creatureIds[0]);
        Assert.Equal(300002, ClientSaveData.LoadCurrentCharacter(0));
        // The new character has no equipment of its own: its attack is the table's, not the first one's weapon's.
        Assert.Equal(LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict[300002].attack.ToString(), User.userPlayer.GetCharacter().Stat.GetCurrentStat(CreatureStatType.Attack).ToString());
        Assert.Null(Host.Find("UIChangeCharacterPopup"));
    }

    [Fact]
    public void FirstCharacterIsTheOneChosen()
    {
        TestGame.Reset();
        Host.Start();
        StartTests.When("UITermsPopup", "click UITermsPopup.OkayButtonClicked");
        StartTests.When("ApplicationMain", "click ApplicationMain.PlayGame");
        StartTests.When("UIInputNicknamePopup", "type UIInputNicknamePopup Pet" + s_games++);
        click("UIInputNicknamePopup.OnClickOkayButton");
        StartTests.When("UIAlertPopup", "click UIAlertPopup.OkayButtonClicked");
        StartTests.When("UISelectFirstCharacterPopup", "click UISelectFirstCharacterPopup.OnClickCharacterPortraitButton 2");
        click("UISelectFirstCharacterPopup.OkayButtonClicked");
        StartTests.WaitForNormalDungeon();
        Assert.Equal(300003, hero.id);
        Assert.Single(User.userHero.heros);
        Assert.Equal(300003, ClientSaveData.LoadCharacterGrowthInfoList().characterGrowthInfoList.Single().dataId);
    }

    #endregion

    #region Pets

    [Fact]
    public void PetPartyIsSavedFromTheChosenPets()
    {
        start();
        Pet first = givePet(100001), second = givePet(100003);
        click("UIGame.TabOnSound 1");
        click("UIPetView.TabOnSound 1");
        UIPetSimpleListCell[] cells = under<UIPetSimpleListCell>("UI Root/UIGame/m_petView/m_partyView/m_scrollRect");
        click("UIPetParty.selected_SelectedPets 0");
        press(cells[User.userPet.pets.IndexOf(first)].OnClickPetCell);
        click("UIPetParty.selected_SelectedPets 1");
        press(cells[User.userPet.pets.IndexOf(second)].OnClickPetCell);
        click("UIPetParty.SaveButton");
        var expected = new List<ulong> { (ulong)hero.id, first.instanceId, second.instanceId, 0, 0 };
        Assert.Equal(expected, User.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds);
        Assert.Equal(expected, ClientSaveData.LoadPlayerPartyData().PartyMembers[DungeonType.kNormal].creatureIds);
        Assert.Equal(text("popup_desc_party_complete"), StartTests.Alert());
    }

    [Fact]
    public void TeamBuffOfACollectedSetIsChosenForTheParty()
    {
        start();
        givePet(100001);
        givePet(100003);
        click("UIGame.TabOnSound 1");
        click("UIPetView.TabOnSound 1");
        Assert.Null(User.userPlayer.userPassive.GetPassive(LogicDataManager.Instance.CollectionDataStorage.CollectionDataDict[1].passive_id));
        click("UIPetParty.OnClickTeamBuffButton");
        press(all<UISelectTeamBuffCell>()[0].OnClickSelectButton);
        click("UISelectTeamBuffPopup.OnClickSaveButton");
        Assert.Equal(1, User.playerPartyData.PartyMembers[DungeonType.kNormal].collectionDataId);
        Assert.Equal(1, ClientSaveData.LoadPlayerPartyData().PartyMembers[DungeonType.kNormal].collectionDataId);
        Assert.NotNull(User.userPlayer.userPassive.GetPassive(LogicDataManager.Instance.CollectionDataStorage.CollectionDataDict[1].passive_id));
    }

    [Fact]
    public void PetLevelsUpWithGoldenKeysAndIsSaved()
    {
        start();
        reward(CostType.kGoldenKey, 1000);
        Pet pet = givePet(100001);
        double keys = cost(CostType.kGoldenKey);
        openDetail(pet);
        click("UIPetDetailView.levelUpSelected");
        double beforeTen = cost(CostType.kGoldenKey);
        click("UIPetDetailView.levelUpSelected_10");
        Assert.Equal(12, pet.level);
        Assert.True(cost(CostType.kGoldenKey) < keys);
        // +Lv.10 from level 2 charges the ten +Lv.1 prices of levels 2 to 11: levelup_cost x (levelup_cost_add/100)^(level-1).
        PetGradeData grade = pet.data.gradeData[pet.grade];
        Assert.Equal(Math.Round(Enumerable.Range(2, 10).Sum(level => grade.levelup_cost * Math.Pow(grade.levelup_cost_add * 0.01, level - 1)), MidpointRounding.AwayFromZero), beforeTen - cost(CostType.kGoldenKey));
        Assert.Equal(12, savedPet(pet).petLevel);
    }

    [Fact]
    public void PetStatsGoUpWithSoulStones()
    {
        start();
        reward(CostType.kSoulStone, 1000);
        Pet pet = givePet(100001);
        double attack = pet.TotalAttack;
        click("UIGame.TabOnSound 1");
        double soulStones = cost(CostType.kSoulStone);
        press(petCell(pet).LevelUpSelect);
        Assert.Equal(1, pet.statLevel);
        Assert.Equal(soulStones - pet.statusData.levelup_cost, cost(CostType.kSoulStone));
        press(petCell(pet).LevelUpSelect_10);
        Assert.Equal(pet.GetStatMaxLevel(), pet.statLevel);
        Assert.True(pet.TotalAttack > attack);
        Assert.Equal(pet.statLevel, savedPet(pet).statLevel);
    }

    [Fact]
    public void PetPassiveLevelsUpFromTheDetailView()
    {
        start();
        reward(CostType.kGoldenKey, 1000);
        Pet pet = givePet(100001);
        openDetail(pet);
        click("UIPetDetailView.levelUpSelected_10");
        press(all<UIPassiveCell>()[0].transform.Find("m_costButton").GetComponent<CostButton>().OnClickButton);
        Assert.Equal(1, pet.passives[0].level);
        Assert.Equal(1, savedPet(pet).passiveInfos.Find(x => x.id == pet.passives[0].id).level);
    }

    [Fact]
    public void PetGradesUpWithAMaterialPetAndHammers()
    {
        start();
        reward(CostType.kHammer, 100);
        Pet pet = givePet(100001), material = givePet(100001);
        double hammers = cost(CostType.kHammer);
        openDetail(pet);
        click("UIPetDetailView.OnClickGradeUpButton");
        click("UIPetUpgradeView.OnClickSelectMaterialButton");
        press(under<UIPetSimpleListCell>("UI Root/UIGame/m_petView/m_selectMaterialView/m_scrollRect")[0].OnClickPetCell);
        click("UIPetSelectMaterial.SaveButton");
        click("UIPetUpgradeView.upgradeButtonSelected");
        Assert.Equal(2, pet.grade);
        Assert.Null(User.userPet.FindPet(material.instanceId));
        Assert.Equal(hammers - pet.data.gradeData[1].gradeup_cost, cost(CostType.kHammer));
        Assert.Equal(2, savedPet(pet).grade);
    }

    [Fact]
    public void PetsAreSoldForSoulStones()
    {
        start();
        Pet pet = givePet(100002);
        double soulStones = cost(CostType.kSoulStone);
        click("UIGame.TabOnSound 1");
        click("UIPetLevel.OnClickChangeSellModeButton");
        press(all<UIPetLevelCell>().Single().OnCheckButton);
        click("UIPetLevel.OnClickSellButton");
        click("UIAlertPopup.OkayButtonClicked");
        Assert.Empty(User.userPet.pets);
        Assert.Equal(soulStones + pet.data.gradeData[2].sell_reward, cost(CostType.kSoulStone));
        Assert.Null(savedPet(pet));
    }

    [Fact]
    public void DeadPetIsRevivedForCrystals()
    {
        start();
        reward(CostType.kCrystal, 100);
        Pet pet = givePet(100001);
        pet.Die();
        double crystal = cost(CostType.kCrystal);
        click("UIGame.TabOnSound 1");
        press(petCell(pet).ReviveSelect);
        click("UISellPopup.OnClickOkayButton");
        Assert.True(pet.CanRevive());
        Assert.True(cost(CostType.kCrystal) < crystal);
    }

    [Fact]
    public void EggHatchesIntoAPetOfItsTable()
    {
        start();
        reward(CostType.kPet, 2, 100101);
        Pet egg = User.userPet.pets.Single();
        click("UIGame.TabOnSound 1");
        press(petCell(egg).IncubationSelect);
        Assert.Equal(1, egg.count);
        Pet hatched = User.userPet.pets.Single(x => x.petType == PetType.kPet);
        Assert.Contains(LogicDataManager.Instance.RandomTableDataStorage.RandomTableDataDict[egg.data.random_table].probList, x => x.Item2.option == hatched.id);
        Assert.NotNull(Host.Find("UIGachaResultPopup"));
        Assert.NotNull(savedPet(hatched));
    }

    [Fact]
    public void PetSlotsAreBoughtForCrystals()
    {
        start();
        reward(CostType.kCrystal, 100);
        int slots = User.PetInventorySlotCount;
        double crystal = cost(CostType.kCrystal);
        click("UIGame.TabOnSound 1");
        click("UIPetView.OnClickAddPetInventoryButton");
        click("UISellPopup.OnClickOkayButton");
        Assert.Equal(slots + (int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.pet_inventory_add_count, User.PetInventorySlotCount);
        Assert.Equal(crystal - LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.pet_inventory_add_price, cost(CostType.kCrystal));
        Assert.Contains("0 / " + User.PetInventorySlotCount, Host.Screen());
    }

    #endregion

    #region Treasures and collection

    [Fact]
    public void TreasureLevelsUpWithSoulStonesAndIsSaved()
    {
        start();
        reward(CostType.kSoulStone, 1000);
        reward(CostType.kTreasure, 1, 200001);
        double soulStones = cost(CostType.kSoulStone);
        click("UIGame.TabOnSound 2");
        press(all<UITreasureLevelCell>()[0].Select);
        press(all<UITreasureLevelCell>()[0].Select_10);
        Treasure treasure = User.userTreasure.treasures.Single();
        Assert.Equal(12, treasure.passive.level);
        Assert.True(cost(CostType.kSoulStone) < soulStones);
        Assert.Equal(12, ClientSaveData.LoadTreasureInfoList().treasureInfoList.Single().passiveLevel);
    }

    [Fact]
    public void TreasureDetailSellsTheTreasure()
    {
        start();
        reward(CostType.kTreasure, 1, 200002);
        double soulStones = cost(CostType.kSoulStone);
        click("UIGame.TabOnSound 2");
        press(all<UITreasureLevelCell>()[0].SelectCell);
        Assert.Contains(text("treasure_name_200002"), Host.Screen());
        click("UITreasureDetailView.OnClickSellButton");
        click("UISellPopup.OnClickOkayButton");
        Assert.Empty(User.userTreasure.treasures);
        Assert.Empty(ClientSaveData.LoadTreasureInfoList().treasureInfoList);
        Assert.Equal(soulStones + 50, cost(CostType.kSoulStone));
        Assert.Null(Host.Find("UITreasureDetailView"));
    }

    [Fact]
    public void TreasureSlotsAreBoughtForCrystals()
    {
        start();
        reward(CostType.kCrystal, 100);
        int slots = User.TreasureInventorySlotCount;
        double crystal = cost(CostType.kCrystal);
        click("UIGame.TabOnSound 2");
        click("UITreasureView.OnClickAddTreasureInventoryButton");
        click("UISellPopup.OnClickOkayButton");
        Assert.True(User.TreasureInventorySlotCount > slots);
        Assert.Equal(crystal - LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.treasure_inventory_add_price, cost(CostType.kCrystal));
    }

    [Fact]
    public void CollectedPetSetGivesItsRewardOnce()
    {
        start();
        givePet(100001);
        givePet(100003);
        click("UIGame.OnClickOpenCollectionButton");
        double crystal = cost(CostType.kCrystal);
        press(all<UIPetCollectionCell>()[0].OnClickCollectButton);
        Assert.Equal(crystal + 50, cost(CostType.kCrystal));
        Assert.True(ClientSaveData.CheckPetCollectionRewarded(1));
        click("UIAlertPopup.OkayButtonClicked");
        press(all<UIPetCollectionCell>()[0].OnClickCollectButton);
        press(all<UIPetCollectionCell>()[1].OnClickCollectButton);
        Assert.Equal(crystal + 50, cost(CostType.kCrystal));
    }

    [Fact]
    public void CollectionDailyRewardsComeOncePerDay()
    {
        start();
        givePet(100001);
        reward(CostType.kTreasure, 1, 200001);
        click("UIGame.OnClickOpenCollectionButton");
        double keys = cost(CostType.kGoldenKey);
        click("UICollectionPopup.getPetReward");
        click("UIAlertPopup.OkayButtonClicked");
        Assert.True(cost(CostType.kGoldenKey) > keys);
        keys = cost(CostType.kGoldenKey);
        click("UICollectionPopup.getPetReward");
        Assert.Equal(text("popup_desc_getcollectionreward_fail1"), StartTests.Alert());
        click("UIAlertPopup.OkayButtonClicked");
        Assert.Equal(keys, cost(CostType.kGoldenKey));

        double soulStones = cost(CostType.kSoulStone);
        click("UICollectionPopup.getTreasureReward");
        click("UIAlertPopup.OkayButtonClicked");
        Assert.True(cost(CostType.kSoulStone) > soulStones);
    }

    [Fact]
    public void CollectionShowsPetAndTreasureDetails()
    {
        start();
        click("UIGame.OnClickOpenCollectionButton");
        press(() => all<UIPetCollectionCell>()[0].OnClickPetPortrait(0));
        Assert.NotNull(Host.Find("UICollectionPopupPetDetailPopup"));
        Assert.Contains(text("pet_name_100001"), Host.Screen());
        click("UICollectionPopupPetDetailPopup.OnClickCloseButton");
        Assert.Null(Host.Find("UICollectionPopupPetDetailPopup"));
        press(all<UICollectionCell>()[0].OnClickPetCell);
        Assert.NotNull(Host.Find("UICollectionPopupTreasureDetailPopup"));
        Assert.Contains(text("treasure_name_200001"), Host.Screen());
    }

    #endregion

    #region Reincarnation

    // A strong hero clears the first stages quickly (tutorial popups are answered on the way).
    private static DungeonNormal reachReincarnationStage()
    {
        DungeonNormal dungeon = start();
        reward(CostType.kGold, 1e7);
        click("UIGame.TabOnSound 0");
        for (int i = 0; i < 3; i++) click("UICharacterView.levelUp_Character_10");
        click("UICharacterEquipmentView.LevelUp_Weapon_10");
        int stage = (int)LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_min_stage + 1;
        Assert.True(TestGame.RunUntil(() =>
        {
            if (Host.Find("UITutorialPopup") != null) click("UITutorialPopup.OkayButtonClicked");
            return dungeon.Level >= stage;
        }, 300f));
        return dungeon;
    }

    [Fact]
    public void ReincarnationStartsOverForGoldenKeys()
    {
        DungeonNormal dungeon = reachReincarnationStage();
        Pet pet = givePet(100001);
        reward(CostType.kSoulStone, 100);
        click("UIGame.TabOnSound 1");
        press(petCell(pet).LevelUpSelect);
        int level = dungeon.Level;
        double keys = cost(CostType.kGoldenKey);
        click("UIGame.OnClickOpenReincarnationButton");
        click("UIReincarnation.OnClickReincarnationButton");
        Assert.True(TestGame.RunUntil(() => User.reincarnationCount == 1, 30f));
        Assert.Equal(1, dungeon.Level);
        Assert.Equal(0, cost(CostType.kGold));
        Assert.Equal(0, hero.weaponLevel);
        Assert.Equal(0, pet.statLevel);
        Assert.Equal(keys + level - 1, cost(CostType.kGoldenKey));
        Assert.Equal(1, ClientSaveData.LoadReincarnationCount());
        Assert.Equal(text("popup_desc_reincarnationresult"), StartTests.Alert());
    }

    [Fact]
    public void PremiumReincarnationDoublesTheKeysForCrystals()
    {
        DungeonNormal dungeon = reachReincarnationStage();
        reward(CostType.kCrystal, 100);
        int level = dungeon.Level;
        double keys = cost(CostType.kGoldenKey), crystal = cost(CostType.kCrystal);
        click("UIGame.OnClickOpenReincarnationButton");
        click("UIReincarnation.OnClickPremiumReincarnationButton");
        click("UISellPopup.OnClickOkayButton");
        Assert.True(TestGame.RunUntil(() => User.reincarnationCount == 1, 30f));
        Assert.Equal(1, dungeon.Level);
        Assert.Equal(keys + 2 * (level - 1), cost(CostType.kGoldenKey));
        Assert.True(cost(CostType.kCrystal) < crystal);
    }

    #endregion

    #region Rules

    [Fact]
    public void NotEnoughCostIsRefusedAndNothingChanges()
    {
        start();
        Pet pet = givePet(100001);
        click("UIGame.TabOnSound 0");
        click("UICharacterView.levelUp_Character_100");
        Assert.Equal(1, hero.level);
        Assert.Contains(text("tooltip.notenoughcost.kgold"), Host.Screen());
        click("UIGame.TabOnSound 1");
        press(petCell(pet).LevelUpSelect);
        press(petCell(pet).SelectInformationButton);
        click("UIPetDetailView.levelUpSelected");
        Assert.Equal(0, pet.statLevel);
        Assert.Equal(1, pet.level);
        click("UIPetView.OnClickAddPetInventoryButton");
        click("UISellPopup.OnClickOkayButton");
        Assert.Equal(20, User.PetInventorySlotCount);
        Assert.Equal(text("popup_desc_gem_lack"), StartTests.Alert());
    }

    [Fact]
    public void LevelsStopAtTheirCaps()
    {
        start();
        reward(CostType.kGold, 1e7);
        reward(CostType.kGoldenKey, 1e6);
        Pet pet = givePet(100001);
        click("UIGame.TabOnSound 0");
        click("UICharacterEquipmentView.LevelUp_Weapon_10");
        Assert.Equal(3, hero.weaponLevel);
        click("UICharacterView.Tab 1");
        press(all<UICharacterPassiveCell>()[0].Purchase);
        press(all<UICharacterPassiveCell>()[0].Purchase_10);
        Assert.Equal(1, hero.GetPassive(skill(0).passive_id).level);
        click("UICharacterView.levelUp_Character_100");
        click("UICharacterView.levelUp_Character_100");
        Assert.Equal(LogicDataManager.Instance.CharacterLevelDataStorage.CharacterMaxLevel, hero.level);
        openDetail(pet);
        click("UIPetDetailView.levelUpSelected_100");
        click("UIPetDetailView.levelUpSelected_100");
        Assert.Equal(pet.data.gradeData[1].max_level, pet.level);
        Assert.True(pet.IsMaxLevel());
    }

    [Fact]
    public void GradeUpNeedsItsMaterialPets()
    {
        start();
        reward(CostType.kHammer, 100);
        Pet pet = givePet(100001);
        double hammers = cost(CostType.kHammer);
        openDetail(pet);
        click("UIPetDetailView.OnClickGradeUpButton");
        click("UIPetUpgradeView.upgradeButtonSelected");
        Assert.Equal(1, pet.grade);
        Assert.Equal(hammers, cost(CostType.kHammer));
        Assert.Contains(text("ui_desc_petupgraderequirematerials"), Host.Screen());
    }

    [Fact]
    public void PetsInAPartyAndEggsCannotBeSold()
    {
        start();
        Pet member = givePet(100001), free = givePet(100003);
        reward(CostType.kPet, 1, 100101);
        User.ChangeUserParty(DungeonType.kNormal, DungeonType.kNormal, new List<ulong> { (ulong)hero.id, member.instanceId, 0, 0, 0 });
        click("UIGame.TabOnSound 1");
        click("UIPetLevel.OnClickChangeSellModeButton");
        UIPetLevelCell cell = all<UIPetLevelCell>().Single();
        press(cell.OnCheckButton);
        click("UIPetLevel.OnClickSellButton");
        click("UIAlertPopup.OkayButtonClicked");
        Assert.Null(User.userPet.FindPet(free.instanceId));
        Assert.NotNull(User.userPet.FindPet(member.instanceId));
        Assert.Equal(2, User.userPet.pets.Count);
    }

    [Fact]
    public void HatchingNeedsAFreePetSlot()
    {
        start();
        for (int i = 0; i < User.PetInventorySlotCount; i++) givePet(100001);
        reward(CostType.kPet, 1, 100101);
        Pet egg = User.userPet.pets.Last();
        click("UIGame.TabOnSound 1");
        press(petCell(egg).IncubationSelect);
        Assert.Equal(text("popup_desc_notenoughpetslot"), StartTests.Alert());
        Assert.Contains(egg, User.userPet.pets);
    }

    [Fact]
    public void ReincarnationNeedsItsStage()
    {
        start();
        click("UIGame.OnClickOpenReincarnationButton");
        click("UIReincarnation.OnClickReincarnationButton");
        Assert.Equal(0, User.reincarnationCount);
        double stage = LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.resurrection_min_stage;
        Assert.Equal(string.Format(text("popup_desc_reincarnation_fail1"), stage.ToString("n0")), StartTests.Alert());
    }

    #endregion
}
