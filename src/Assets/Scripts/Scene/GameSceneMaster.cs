/*
 * Runs the game scene's startup and its return from the background. A chain of loader steps, each
 * taking a callback of (done, progress), reads logic data, checks server time, loads sounds and
 * the saved currencies, pets, treasures and heroes, builds the user player and the normal dungeon,
 * settles pending posts, purchases and offline gold, and applies passives before opening the game
 * UI. Later steps depend on earlier ones: the user player must exist before the dungeon is built,
 * and the dungeon must exist before team buffs and the intro state. SceneLoaded then publishes
 * ranking data and checks the stage, monster-attack and pet-war ranking rewards in turn, ending in
 * playStartGameRoutine. Pausing saves the last run time once; resuming rechecks the server, grants
 * offline gold and rechecks ranking rewards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using DSClientData;
using PelbeLor.Library;
using SPASUnity;
using UnityEngine.Purchasing;
using SPASProtocol;
using PostInfo = DSClientData.PostInfo;
using Fabric.Crashlytics;

/// <summary> 게임 씬에서 실행되는 클래스. </summary>
public class GameSceneMaster : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector. LoadSounds passes its own callback to this box, so the box reports
    /// when clip loading is complete.
    /// </summary>
    [SerializeField]
    DSAudioClipBox m_dsAudioClipBox;
    /// <summary>
    /// Handed to the normal dungeon's renderer in generateNormalDungeonRoutine as the parent
    /// transform for spawned creatures.
    /// </summary>
    [SerializeField]
    Transform m_creatureParent;

    // 기회는 한번.
    bool canReceiveOfflineReward = false;
    /// <summary>
    /// Set true by readLogicData and cleared only at the end of playStartGameRoutine. While it is
    /// true, a resume from the background does only a server time check instead of the full
    /// bgTofgRoutine.
    /// </summary>
    bool isSceneLoading = false;
    /// <summary>
    /// Set only when a server time check after resuming reports a network or time-difference
    /// problem, and never cleared in this class. Once it is set, later post, purchase,
    /// offline-reward and ranking-reward checks are skipped.
    /// </summary>
    bool m_serverError = false;

    /// <summary>
    /// Keeps ranking reward checks to one at a time. It is set when a check starts. It is cleared
    /// when no request is needed, when a request fails, or when the player closes the reward popup.
    /// </summary>
    bool m_rankingRewardChecking = false;

    /// <summary>
    /// The ban event is a static event, so each subscription here is paired with an unsubscription
    /// in OnDisable. Without that pairing, a disabled or destroyed scene object would still receive
    /// the event.
    /// </summary>
    void OnEnable()
    {
        SPASUnityManager.UserBannedEvent += displayUserBannedPopup;
    }

    void OnDisable()
    {
        SPASUnityManager.UserBannedEvent -= displayUserBannedPopup;
    }

    void displayUserBannedPopup()
    {
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayUserBannedPopup();
    }

    /// <summary>
    /// First loader step. It marks the scene as loading before logic data is read, so that a pause
    /// during loading takes the lighter path in OnApplicationPause. It passes taskDone straight to
    /// the coroutine, which reports completion itself.
    /// </summary>
    void readLogicData(Action<bool, float> taskDone)
    {
        isSceneLoading = true;
        StartCoroutine(TMonoSingleton<LogicDataManager>.Instance.CheckReadLogicData(taskDone));
    }

    /// <summary>
    /// Loads the client save data and tags crash reports with the user id, then checks server time.
    /// Only the Success result calls taskDone. On a network or time-difference result, loading
    /// stays at this step while a popup is shown, and that popup's button quits the app.
    /// </summary>
    void checkServerTime(Action<bool, float> taskDone)
    {
        /// 유저가 에딧이나 속일 수 없는 데이터를 불러옵니다.
        TMonoSingleton<UserManager>.Instance.LoadClientSaveData();

        ///크래시 리포트
        Crashlytics.SetUserIdentifier(SPASUnityManager.Instance.UserID);

        var passiveDataDict = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict;

        StartCoroutine(TMonoSingleton<ClientTimeManager>.Instance.CheckServerTime(result =>
            {
                if (result == ClientTimeManager.ServerCheckResultType.Success)
                {
                    taskDone(true, 1f);
                }

                else if (result == ClientTimeManager.ServerCheckResultType.Network)
                {
                    // The trailing false and true arguments are the same in every blocking alert
                    // in this class. The only way out of the popup is the quit handler.
                    var popupViewDelegate = new PopupViewDelegate();
                    popupViewDelegate.ButtonClicked += delegate (int index)
                    {
                        CommonLogic.ApplicationQuit();
                    };

                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_networknotconnected"),
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_networknotconnected"),
                    popupViewDelegate, false, true);
                }

                else if (result == ClientTimeManager.ServerCheckResultType.TimeDifference)
                {
                    var popupViewDelegate = new PopupViewDelegate();
                    popupViewDelegate.ButtonClicked += delegate (int index)
                    {
                        CommonLogic.ApplicationQuit();
                    };
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_timedifference"),
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_timedifference"),
                    popupViewDelegate, false, true);
                }
            }
            ));
    }

    /// <summary>
    /// Creates the effects before starting audio loading. The audio clip box, not this method,
    /// calls taskDone.
    /// </summary>
    void LoadSounds(Action<bool, float> taskDone)
    {
        TMonoSingleton<EffectManager>.Instance.GenerateEffect();
        m_dsAudioClipBox.LoadAudioClips(taskDone);
    }

    /// <summary>
    /// Skipped entirely once m_serverError is set. Otherwise it refreshes posts, and after the
    /// refresh it grants the due daily package content. It then asks IAPManager for a stored
    /// validation request and, if the store confirms it, delivers that purchase.
    /// </summary>
    void CheckAndGiveDailyPackageContentReward(Action<bool, float> taskDone)
    {
        if (true == m_serverError)
        {

        }
        else
        {
            ///포스트업데이트. 선물사서등록된거.
            TMonoSingleton<UserManager>.Instance.userPost.CheckNewPosts(delegate ()
            {
                TMonoSingleton<UserManager>.Instance.CheckAndGiveDailyPackageContentReward();
            });

            // A null result means there is no pending validation request, so nothing is delivered.
            IAPManager.ValidationRequestInfo validationRequestInfo = TMonoSingleton<IAPManager>.Instance.GetValidationRequestMessage();
            if (null != validationRequestInfo)
            {
                TMonoSingleton<IAPManager>.Instance.CheckValidationRequestInfo(validationRequestInfo, delegate (bool result)
                {
                    // The purchase is paid out only when validation returns true; a false result
                    // leaves nothing delivered here.
                    if(true == result)
                    {
                        payValidationRequestInfoPurchased(validationRequestInfo);
                    }
                });
            }
        }

        // Called right away and with full progress, without waiting for the post refresh or the
        // validation callback. Those callbacks can finish after loading has moved on.
        taskDone(true, 1f);
    }

    /// <summary>
    /// Turns a validated purchase into saved posts and updates the store's purchase counters. When
    /// isProduct is true the purchase is a crystal store product, and otherwise it is a package.
    /// The ids must exist in the data tables, because indexing a dictionary throws on a missing
    /// key.
    /// </summary>
    void payValidationRequestInfoPurchased(IAPManager.ValidationRequestInfo info)
    {
        if (true == info.isProduct)
        {
            ///프로덕트갯수업데이트.
            CrystalStoreInfo crystalStoreInfo = ClientSaveData.LoadCrystalStoreInfo();
            // May be null if the store info has no entry for this product. In that case posts are
            // still created but no purchase count is updated.
            var productInfo = crystalStoreInfo.products.Find(x => x.storeProductDataId == info.id);

            ///메일주기.
            StoreProductData buyingProduct = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[info.id];
            // The IAP entry is looked up only to find the mail template, which supplies the title,
            // description, expiry and confirmation popup.
            StoreIAPData buyingIAP = TMonoSingleton<LogicDataManager>.Instance.StoreIAPDataStorage.StoreIAPDataDict[info.iapId];

            PostInfoList postList = ClientSaveData.LoadPostInfoList();
            MailData mailData = TMonoSingleton<LogicDataManager>.Instance.MailDataStorage.MailDataDict[buyingIAP.mail];

            PostInfo newPostInfo = new PostInfo();
            // Expiry is the current server-based UTC time plus the mail's time_limit in seconds.
            // For example, a time_limit of 86400 expires one day after delivery.
            newPostInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(mailData.time_limit);
            newPostInfo.titleKey = mailData.name;
            newPostInfo.messageKey = mailData.desc;
            newPostInfo.rewardInfo = new PostRewardInfo();
            newPostInfo.rewardInfo.id = buyingProduct.type_id;
            newPostInfo.rewardInfo.costType = buyingProduct.type;
            newPostInfo.rewardInfo.amount = buyingProduct.count;
            postList.postInfoList.Add(newPostInfo);

            ///추가보상이 있을때
            if (0 < buyingProduct.bonus_count)
            {
                // Bonus rewards go in a separate post with the same mail template, so a product
                // with a bonus adds two posts.
                PostInfo addPostInfo = new PostInfo();
                addPostInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(mailData.time_limit);
                addPostInfo.titleKey = mailData.name;
                addPostInfo.messageKey = mailData.desc;
                addPostInfo.rewardInfo = new PostRewardInfo();
                addPostInfo.rewardInfo.id = buyingProduct.bonus_type_id;
                addPostInfo.rewardInfo.costType = buyingProduct.bonus_type;
                addPostInfo.rewardInfo.amount = buyingProduct.bonus_count;
                postList.postInfoList.Add(addPostInfo);
            }
            
            ///저장
            ClientSaveData.SavePostInfoList(postList);

            ///알림창
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(mailData.popup));

            // The counter is saved only after the posts are saved and the popup is shown, so the
            // purchase time recorded is the time of delivery.
            if (null != productInfo)
            { 
                productInfo.soldCount++;
                productInfo.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                ClientSaveData.SaveCrystalStoreInfo(crystalStoreInfo);
            }
        }
        else
        {
            ///패키지갯수업데이트.
            PackageStoreInfo packageStoreInfo = ClientSaveData.LoadPackageStoreInfo();
            // Null when the package store has no record for this package, in which case soldCount
            // and lastPurchaseTime stay unchanged.
            var buyingInfo = packageStoreInfo.products.Find(x => x.storeProductDataId == info.id);

            ///메일주기.
            StorePackageData buyingProduct = TMonoSingleton<LogicDataManager>.Instance.StorePackageDataStorage.StorePackageDataDict[info.id];

            PostInfoList postList = ClientSaveData.LoadPostInfoList();
            // Loaded together with the post list so that daily-repeat contents from this purchase
            // are added to one list and saved once after the loop.
            DailyPackageContentList dailyContentList = ClientSaveData.LoadDailyPackageContentList();

            // Each content row is handled in one of two ways. A row with mail 0 is granted at once
            // through AddReward. Any other row becomes a post built from its mail template.
            for (int index = 0; index < buyingProduct.contents.Count; index++)
            {
                // Because this continues before the popup check, a package whose first content has
                // mail 0 shows no confirmation popup at all.
                if (0 == buyingProduct.contents[index].mail)
                {
                    RandomTableTargetData randomTableTargetData = new RandomTableTargetData();
                    randomTableTargetData.target = buyingProduct.contents[index].reward_type;
                    randomTableTargetData.option = buyingProduct.contents[index].reward_product;
                    randomTableTargetData.count = buyingProduct.contents[index].reward_count;
                    TMonoSingleton<UserManager>.Instance.AddReward(randomTableTargetData, "매일지급상품(우편x)");

                    continue;
                }

                // Looked up per content row, so different contents of one package can use
                // different mail templates.
                MailData mailData = TMonoSingleton<LogicDataManager>.Instance.MailDataStorage.MailDataDict[buyingProduct.contents[index].mail];

                PostInfo newPostInfo = new PostInfo();
                newPostInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(mailData.time_limit);
                newPostInfo.titleKey = mailData.name;
                newPostInfo.messageKey = mailData.desc;
                newPostInfo.rewardInfo = new PostRewardInfo();
                newPostInfo.rewardInfo.id = buyingProduct.contents[index].reward_product;
                newPostInfo.rewardInfo.costType = buyingProduct.contents[index].reward_type;
                newPostInfo.rewardInfo.amount = buyingProduct.contents[index].reward_count;

                /// 첫번째 보상은 팝업. 나머지는 우편
                if (0 == index)
                {
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(mailData.popup));
                }

                // A give_type of 2 marks content delivered over several days. A record is added so
                // later daily checks can keep granting it. For example, a give_value of 30 starts
                // a record at 1 of 30, with today's share delivered by this post.
                if (2 == buyingProduct.contents[index].give_type)
                {
                    DailyPackageContent dailyPackageContent = new DailyPackageContent();
                    dailyPackageContent.resetTimeOfPurchaseDay = TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
                    dailyPackageContent.lastReceivedTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                    dailyPackageContent.rewardId = buyingProduct.contents[index].reward_product;
                    dailyPackageContent.costType = buyingProduct.contents[index].reward_type;
                    dailyPackageContent.amount = (int)buyingProduct.contents[index].reward_count;
                    // Counts today's delivery, which is this post. lastReceivedTime is now and the
                    // reset time is today's, so the same day is not granted again.
                    dailyPackageContent.receivedCount = 1;
                    dailyPackageContent.totalReceiveCount = buyingProduct.contents[index].give_value;
                    dailyPackageContent.mailId = buyingProduct.contents[index].mail;

                    dailyContentList.dailyPacakgeContentList.Add(dailyPackageContent);

                    // The title is already formatted text with the day number 1 filled in, so the
                    // post must not treat it as a string key.
                    newPostInfo.titleUseStringKey = false;
                    newPostInfo.titleKey = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(mailData.name), 1);
                }

                postList.postInfoList.Add(newPostInfo);
            }

            ///저장
            ClientSaveData.SaveDailyPackageContentList(dailyContentList);
            // Daily content is saved before the posts, then the game UI's new-post marker is
            // switched on. This assumes the game UI exists when a package is delivered.
            ClientSaveData.SavePostInfoList(postList);

            ((TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame)).EnableNewPostImage(true);


            // Counts the purchase against the package store record when one exists, stamping it
            // with the current UTC time.
            if (null != buyingInfo)
            {
                buyingInfo.soldCount++;
                buyingInfo.lastPurchaseTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                ClientSaveData.SavePackageStoreInfo(packageStoreInfo);
            }
        }
    }

    /// <summary>
    /// Copies the saved currencies and tickets into UserManager, then rebuilds pets, treasures and
    /// heroes from their saved growth lists. A null saved list is skipped, so that collection stays
    /// empty.
    /// </summary>
    void GenerateUser(Action<bool, float> taskDone)
    {
        TMonoSingleton<UserManager>.Instance.Gold = ClientSaveData.LoadGold();
        TMonoSingleton<UserManager>.Instance.Crystal = ClientSaveData.LoadCrystal();
        TMonoSingleton<UserManager>.Instance.GoldenKey = ClientSaveData.LoadGoldenKey();
        TMonoSingleton<UserManager>.Instance.SoulStone = ClientSaveData.LoadSoulStone();
        TMonoSingleton<UserManager>.Instance.Hammer = ClientSaveData.LoadHammer();
        TMonoSingleton<UserManager>.Instance.Sword = ClientSaveData.LoadSword();
        TMonoSingleton<UserManager>.Instance.Bow = ClientSaveData.LoadBow();
        TMonoSingleton<UserManager>.Instance.Wand = ClientSaveData.LoadWand();
        TMonoSingleton<UserManager>.Instance.ReviveTicket = ClientSaveData.LoadReviveTicket();
        TMonoSingleton<UserManager>.Instance.ADSkipTicket = ClientSaveData.LoadADSkipTicket();

        // Each saved growth record is wrapped in a Pet and added in one batch; the list order is
        // kept.
        var petGrowthInfoList = ClientSaveData.LoadPetGrowthInfoList(true);
        if (null != petGrowthInfoList)
        {
            List<Pet> pets = new List<Pet>();
            for (int index = 0; index < petGrowthInfoList.petInfoList.Count; index++)
            {
                var petGrowthInfo = petGrowthInfoList.petInfoList[index];
                pets.Add(new Pet(petGrowthInfo));
            }

            TMonoSingleton<UserManager>.Instance.userPet.AddPetList(pets);
        }

        var treasureInfoList = ClientSaveData.LoadTreasureInfoList(true);
        if (null != treasureInfoList)
        {
            List<Treasure> treasures = new List<Treasure>();
            for (int index = 0; index < treasureInfoList.treasureInfoList.Count; index++)
            {
                treasures.Add(new Treasure(treasureInfoList.treasureInfoList[index]));
            }

            TMonoSingleton<UserManager>.Instance.userTreasure.AddTreasureList(treasures);
        }

        var characterGrowthInfoList = ClientSaveData.LoadCharacterGrowthInfoList();
        if (null != characterGrowthInfoList)
        {
            List<Hero> heros = new List<Hero>();
            for (int index = 0; index < characterGrowthInfoList.characterGrowthInfoList.Count; index++)
            {
                heros.Add(new Hero(characterGrowthInfoList.characterGrowthInfoList[index]));
            }

            TMonoSingleton<UserManager>.Instance.userHero.AddHeroList(heros);
        }

        // Called directly rather than as its own loader step, because the user player needs the
        // heroes loaded just above.
        setUserPlayer(taskDone);
    }

    /// <summary>
    /// Builds the user player from the normal-dungeon party, replaces any earlier player, adds the
    /// party creatures and equips the leading hero's weapon and armor. It then completes the step
    /// synchronously.
    /// </summary>
    void setUserPlayer(Action<bool, float> taskDone)
    {
        // Indexing by DungeonType.kNormal assumes the party data always has a normal-dungeon
        // entry.
        PartyMemberData partyMemberData = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kNormal];
        PlayerInfo playerInfo = new PlayerInfo();
        playerInfo.type = PlayerType.kUser;
        playerInfo.creatureInfos = partyMemberData.GetPartyMemeberPlayerInfo();

        UserPlayer userPlayer = PlayerFactory.CreatePlayer(playerInfo) as UserPlayer;
        // An earlier user player, for example one left over from a previous load, is disposed
        // before the reference is replaced.
        if (null != TMonoSingleton<UserManager>.Instance.userPlayer)
        {
            TMonoSingleton<UserManager>.Instance.userPlayer.Dispose();
        }
        TMonoSingleton<UserManager>.Instance.userPlayer = userPlayer;

        userPlayer.GetCreatureGroup().AddCreature(userPlayer.GetPlayerInfo().creatureInfos, true);

        // Slot 0 of a party is the hero: it is looked up with FindHero, while the ranking code
        // skips slot 0 and treats the rest as pets. The hero is assumed to be found.
        var heroInfo = TMonoSingleton<UserManager>.Instance.userHero.FindHero(partyMemberData.creatureIds[0]);
        // A level of 0 means nothing is equipped, so no equipment is created. The armor check
        // below follows the same rule.
        if (0 < heroInfo.weaponLevel)
        {
            userPlayer.ChangeEquipment(EquipmentType.kWeapon, new Equipment(EquipmentType.kWeapon, heroInfo.data.symbol, heroInfo.weaponLevel));
        }
        if (0 < heroInfo.armorLevel)
        {
            userPlayer.ChangeEquipment(EquipmentType.kArmor, new Equipment(EquipmentType.kArmor, heroInfo.data.symbol, heroInfo.armorLevel));
        }

        taskDone(true, 1f);
    }

    /// <summary>
    /// Grants offline gold unless a server error was recorded. The step always completes at once,
    /// even when a reward popup is shown.
    /// </summary>
    void CheckOfflineReward(Action<bool, float> taskDone)
    {
        if (true == m_serverError)
        {
        }
        else
        {
            checkOfflineReward(false);
        }

        taskDone(true, 1f);
    }

    void GenerateNormalDungeon(Action<bool, float> taskDone)
    {
        StartCoroutine(generateNormalDungeonRoutine(taskDone));
    }

    /// <summary>
    /// Spreads dungeon setup over three frames and reports progress of 0.2, then 0.7, then 1. The
    /// user player from GenerateUser must already exist, because it is handed to the dungeon here.
    /// </summary>
    IEnumerator generateNormalDungeonRoutine(Action<bool, float> taskDone)
    {
        DungeonNormal normalDungeon = DungeonFactory.CreateDungeon(DungeonType.kNormal) as DungeonNormal;

        taskDone(false, 0.2f);
        yield return null;

        normalDungeon.GetRenderer().SetCreatureParent(m_creatureParent);
        // The level comes from the save, so the offline reward granted in the earlier step is
        // already reflected.
        normalDungeon.Level = ClientSaveData.LoadCurrentNormalDungeonLevel();
        normalDungeon.SetUser(TMonoSingleton<UserManager>.Instance.userPlayer);

        // The dungeon is registered as both the normal dungeon and the current one.
        // ApplyFirstPassives and startNormalDungeon later reach it through GetNormalDungeon.
        TMonoSingleton<DungeonManager>.Instance.SetNormalDungeon(normalDungeon);
        TMonoSingleton<DungeonManager>.Instance.SetCurrentDungeon(normalDungeon);
        taskDone(false, 0.7f);
        yield return null;

        // Background, random box data and monsters all depend on the Level set in the previous
        // frame.
        normalDungeon.SetCurrentDungeonLevelBackground();
        normalDungeon.SetCurrenctBattleStoryRandomBoxData();
        normalDungeon.GenerateCurrentLevelMonster();

        taskDone(true, 1f);
    }

    /// <summary>
    /// Registers every passive source on the user player, refreshes the team buff, and then opens
    /// and prepares the game UI. It needs the user player and the normal dungeon from the earlier
    /// steps.
    /// </summary>
    void ApplyFirstPassives(Action<bool, float> taskDone)
    {
        // The count is kept within 0 to the highest reincarnation data id, so a count of 12 with a
        // maximum of 10 uses the data for 10.
        int reincarnationCount = Mathf.Clamp(TMonoSingleton<UserManager>.Instance.reincarnationCount,
        0, TMonoSingleton<LogicDataManager>.Instance.ReincarnationDataStorage.maximumReincarnationDataId);

        TMonoSingleton<UserManager>.Instance.userPlayer.GetCharacter().RegisterPassive();

        // A count of 0 has no reincarnation data and adds no reincarnation passives.
        if (0 != reincarnationCount)
        {
            ReincarnationData reincarnationData = TMonoSingleton<LogicDataManager>.Instance.ReincarnationDataStorage.ReincarnationDataDict[reincarnationCount];
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.ChangeReincarnationPassives(TMonoSingleton<LogicDataManager>.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[reincarnationData.passive_group], reincarnationCount);
        }

        // Pet, treasure, hero and reward passives are added after the character's own passives and
        // the reincarnation passives. The team buff is updated only after all of them are in
        // place.
        TMonoSingleton<UserManager>.Instance.userPet.AddPetPassives();
        TMonoSingleton<UserManager>.Instance.userTreasure.AddTreasurePassives();
        TMonoSingleton<UserManager>.Instance.userHero.AddHeroPassives();
        TMonoSingleton<UserManager>.Instance.PlayRewardPassiveInfoList();
        TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().UpdateTeamBuff();

        // The UI is opened before it is fetched and initialized, because GetUI is used right
        // after.
        TMonoSingleton<UIManager>.Instance.Open(UIType.kGame);

        UIGame uiGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;

        uiGame.CheckTopMenuBuffIconTimer();
        uiGame.DrawCurrentPartyMemeberDiedCreature();
        uiGame.InitializeViews();
        uiGame.GetMainStoreView().GetBuffStore().AddPassives();

        // The hero for the active-skill UI is the same slot-0 hero used for equipment in
        // setUserPlayer.
        PartyMemberData partyMemberData = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kNormal];
        Hero heroInfo = TMonoSingleton<UserManager>.Instance.userHero.FindHero(partyMemberData.creatureIds[0]);
        uiGame.SetHeroActiveSkillUIs(heroInfo);

        taskDone(true, 1f);
    }

    /// <summary>
    /// Runs once loading has finished. It starts battle music, sends the lobby first-time event,
    /// checks mission rewards and updates the collection red dot. It then publishes ranking data
    /// and checks ranking rewards, and only after that runs the game start routine.
    /// </summary>
    void SceneLoaded()
    {
        TMonoSingleton<SoundManager>.Instance.PlayBGM(DSAudioClipBox.GetAudioClip(AudioClipType.bgm_normalBattle));

        SPASIgaworksSupport.FirstTimeExperience("lobby");
        TMonoSingleton<DailyMissionManager>.Instance.CheckCanReceiveMissionReward();

        checkEnableCollectionUIRedDot();

        checkUserPublicDataAndRankingSaved(playStartGameRoutine);
    }

    /// <summary>
    /// Publishes the player's ranking data, then checks the stage, monster-attack and pet-war
    /// ranking rewards one after another. Each check runs in the completion callback of the one
    /// before. taskDone runs only at the end of the chain, and the chain is skipped when
    /// m_serverError is set.
    /// </summary>
    void checkUserPublicDataAndRankingSaved(Action taskDone)
    {
        checkUserPublicDataAndRankingSaved();

        if (true == m_serverError)
        {

        }
        else
        {
            checkRankingReward(ContentsType.kStage, delegate ()
            {
                checkRankingReward(ContentsType.kMonsterAttack, delegate ()
                {
                    checkRankingReward(ContentsType.kPetWar, delegate ()
                    {
                        if (null != taskDone)
                        {
                            taskDone();
                        }
                    });
                });
            });
        }
    }

    /// <summary>
    /// Makes sure the player has a stage ranking entry and saves the encoded normal and
    /// monster-attack parties as public data. It also publishes the pet-war party and match data
    /// when any pet slot is filled. The requests are sent without waiting for one another.
    /// </summary>
    void checkUserPublicDataAndRankingSaved()
    {
        ///스테이지 1위 랭커로 아닌지 알기위해 /// 유입자에 대해 방어.
        TMonoSingleton<UserManager>.Instance.userRanking.RequestMyRanking("weeklyscore_season2", false, delegate (bool success, List<RankingInfo> userRankingList, RequestErrorType error)
        {
            if (true == success)
            {
                // A successful reply with no entry means the player is not ranked yet, so the
                // current normal dungeon level is submitted as the score. A failed request submits
                // nothing.
                if (null == userRankingList || 0 >= userRankingList.Count)
                {
                    ///스테이지 등록
                    TMonoSingleton<UserManager>.Instance.userRanking.RequestRankingSetScore("weeklyscore_season2", ClientSaveData.LoadCurrentNormalDungeonLevel());
                }
            }
        });

        // Although the variable is named after pets, this is the whole normal party, and
        // generateDefaultRankingTypeData skips its hero slot.
        var petIds = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kNormal].creatureIds;
        UserDefaultRankingTypeData defaultRankingTypeData = generateDefaultRankingTypeData(petIds);
        string strPetUserPublicData = OtherUserServerDataInfo.EncodeUserData(defaultRankingTypeData);
        TMonoSingleton<UserManager>.Instance.userRanking.RequestUserPublicDataSave("defaultrankingtype_season2", strPetUserPublicData);

        var attackPetIds = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kMonsterAttack].creatureIds;
        UserDefaultRankingTypeData attackDefaultRankingTypeData = generateDefaultRankingTypeData(attackPetIds);
        string strMonsterAttackUserPublicData = OtherUserServerDataInfo.EncodeUserData(attackDefaultRankingTypeData);
        TMonoSingleton<UserManager>.Instance.userRanking.RequestUserPublicDataSave("monsterattackrankingtype_season2", strMonsterAttackUserPublicData);

        var petWarPetIds = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[DungeonType.kPet].creatureIds;

        ///펫대전을 등록했다면
        bool isPetWarRegist = false;
        // Pet war counts as registered when any slot after the hero slot holds a non-zero id. For
        // example, ids [5, 0, 12] are registered because of the 12, while [5, 0, 0] are not.
        for (int index = 0; index < petWarPetIds.Count; index++)
        {
            if (0 == index)
                continue;

            if (0 != petWarPetIds[index])
            {
                isPetWarRegist = true;
                break;
            }
        }

        if (true == isPetWarRegist)
        {
            UserDefaultRankingTypeData petWarRankingTypeData = generateDefaultRankingTypeData(petWarPetIds);
            string strPetWarUserPublicData = OtherUserServerDataInfo.EncodeUserData(petWarRankingTypeData);
            TMonoSingleton<UserManager>.Instance.userRanking.RequestUserPublicDataSave("petwarrankingtype_season2", strPetWarUserPublicData);

            registPetWarMatchData(petWarPetIds);
        }
    }

    /// <summary>
    /// Builds the public ranking record from the nickname and the level, grade and data id of each
    /// pet in the party. Slot 0 and empty slots (id 0) are left out, so an empty party gives a
    /// record with no pets.
    /// </summary>
    UserDefaultRankingTypeData generateDefaultRankingTypeData(List<ulong> petIdList)
    {
        UserDefaultRankingTypeData defaultRankingTypeData = new UserDefaultRankingTypeData();
        defaultRankingTypeData.nickname = SPASUnityManager.Instance.Nickname;
        for (int index = 0; index < petIdList.Count; index++)
        {
            if (0 == index)
                continue;

            if (0 != petIdList[index])
            {
                RankingUserPetInfo petInfo = new RankingUserPetInfo();

                // Each non-zero id is assumed to be a pet the user owns.
                var petData = TMonoSingleton<UserManager>.Instance.userPet.FindPet(petIdList[index]);
                petInfo.dataId = petData.id;
                petInfo.level = petData.level;
                petInfo.grade = petData.grade;

                defaultRankingTypeData.petInfos.Add(petInfo);
            }
        }
        return defaultRankingTypeData;
    }

    /// <summary>
    /// Builds the pet-war match record from each party pet's level, grade and non-zero passives,
    /// then saves it under the pet-war key. Slot 0 and empty slots are skipped.
    /// </summary>
    void registPetWarMatchData(List<ulong> creatureIds)
    {
        PetWarUserData userData = new PetWarUserData();
        userData.nickname = SPASUnityManager.Instance.Nickname;

        for (int index = 0; index < creatureIds.Count; index++)
        {
            if (0 == index)
                continue;

            if (0 != creatureIds[index])
            {
                PetWarPetInfo petInfo = new PetWarPetInfo();

                var userPetData = TMonoSingleton<UserManager>.Instance.userPet.FindPet(creatureIds[index]);
                petInfo.dataId = userPetData.id;
                petInfo.level = userPetData.level;
                petInfo.grade = userPetData.grade;
                petInfo.passiveIds = new List<int>();
                petInfo.passiveLevels = new List<int>();
                // passiveIds and passiveLevels are parallel lists, so an id and its level share
                // the same position. A passive with id 0 is left out of both lists.
                for (int passiveIndex = 0; passiveIndex < userPetData.passives.Count; passiveIndex++)
                {
                    if (0 != userPetData.passives[passiveIndex].id)
                    {
                        petInfo.passiveIds.Add(userPetData.passives[passiveIndex].id);
                        petInfo.passiveLevels.Add(userPetData.passives[passiveIndex].level);
                    }
                }

                userData.petInfos.Add(petInfo);
            }
        }

        // The save happens only after the player's ranking lookup succeeds. A first entry is given
        // the default PvP score from the global values, while an existing entry is sent 0.
        TMonoSingleton<UserManager>.Instance.userRanking.RequestMyRanking("petwar_season2", false, delegate (bool success, List<RankingInfo> rankingInfoList, RequestErrorType error)
        {
            if (true == success)
            {
                if (null == rankingInfoList || 0 >= rankingInfoList.Count)
                {
                    double defaultPoint = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_default;
                    TMonoSingleton<UserManager>.Instance.userRanking.RequestRankingMatchDataSave("petwar_season2", DSClientData.UserPetWarMatchData.EncodeData(userData), defaultPoint);
                }
                else
                {
                    TMonoSingleton<UserManager>.Instance.userRanking.RequestRankingMatchDataSave("petwar_season2", DSClientData.UserPetWarMatchData.EncodeData(userData), 0d);
                }
            }
        });
    }

    /// <summary>
    /// Checks whether the previous ranking period's reward for this content is unclaimed, and
    /// grants it. If a check is already in progress, the call returns immediately. All content
    /// types share one saved list, and each type is found in it by its integer contents type.
    /// </summary>
    void checkRankingReward(ContentsType type, Action taskDone)
    {
        if (m_rankingRewardChecking)
            return;

        m_rankingRewardChecking = true;

        int stageRankingContentsTypeIndex = (int)type;
        // A missing save is treated as an empty list, so a first check starts with no received
        // records.
        RankingRewardInfoList rankingRewardInfoList = ClientSaveData.LoadStageRankingRewardInfoList();
        if (null == rankingRewardInfoList)
        {
            rankingRewardInfoList = new RankingRewardInfoList();
        }

        RankingRewardInfo stageRankingRewardInfo = rankingRewardInfoList.stageRankingRewardInfoList.Find(x => x.contentsType == stageRankingContentsTypeIndex);
        // A content type with no record gets a new one with isReceived false, so it always
        // qualifies for a request.
        if (null == stageRankingRewardInfo)
        {
            stageRankingRewardInfo = new RankingRewardInfo();
            stageRankingRewardInfo.contentsType = stageRankingContentsTypeIndex;
        }


        //// 품사냥,펫대전 몬스터대전 정산이 느리게 주말에서 이틀을 넘겨서 지급한다는 소리가 나왔기에
        //// 지급이 안됐다면 지급할수 있도록 오픈 
        if (false == stageRankingRewardInfo.isReceived || stageRankingRewardInfo.lastRewardReceivedTime < TMonoSingleton<ClientTimeManager>.Instance.GetBeforeRankingResetTime(type))
        {
            // A request is made when the reward was never received, or was last received before
            // the previous ranking reset. For example, a reward taken two weeks ago with the last
            // reset yesterday qualifies again.
            OtherUserServerData userServerData = TMonoSingleton<UserManager>.Instance.userRanking;
            userServerData.RequestBeforeRankingReward(OtherUserServerData.ConverContentsTypeToKey(type), delegate (bool success, RequestErrorType error, long myRanking, long totalUsers)
            {
                if (true == success)
                {
                    giveBeforeRankingReward(type, rankingRewardInfoList, stageRankingRewardInfo, myRanking, totalUsers, taskDone);
                }
                else
                {
                    // A failure that reports kSuccess shows no popup. Any other error shows the
                    // message whose key is popup_desc_ followed by the error name.
                    if (RequestErrorType.kSuccess != error)
                    {
                        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())));
                    }
                    // On failure the record is not changed, so the same reward is tried again on
                    // the next check.
                    m_rankingRewardChecking = false;

                    if (null != taskDone)
                    {
                        taskDone();
                    }
                }
            });
        }
        else
        {
            // No reward is due, so the flag is released and the chain continues at once.
            m_rankingRewardChecking = false;

            if (null != taskDone)
            {
                taskDone();
            }
        }
    }

    /// <summary>
    /// Picks the reward from the player's rank among all users, marks the record received and saves
    /// it, then mails every item of the reward package. A popup blocks the chain until the player
    /// closes it.
    /// </summary>
    void giveBeforeRankingReward(ContentsType type, RankingRewardInfoList rankingRewardInfoList, RankingRewardInfo stageRankingRewardInfo, long myRank, long totalUsers, Action taskDone)
    {
        int stageRankingContentsTypeIndex = (int)type;
        // CommonLogic chooses the rank data from the rank, the total number of users and this
        // content's rank table. That data names the reward package and the mail template.
        ContentsRankData rankingReward = CommonLogic.GetRankingReward(myRank, totalUsers, TMonoSingleton<LogicDataManager>.Instance.ContentsRankDataStorage.ContentsRankDataDict[(int)type]);
        var rewards = TMonoSingleton<LogicDataManager>.Instance.PackageTableDataStorage.PackageTableDataDict[rankingReward.rank_reward].packageTableTargetList;

        // The record is saved as received before the posts are created, so the reward is marked
        // taken even if mail creation fails later.
        stageRankingRewardInfo.lastRewardReceivedTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        stageRankingRewardInfo.isReceived = true;

        //선물 보내기
        rankingRewardInfoList.stageRankingRewardInfoList.RemoveAll(x => x.contentsType == stageRankingContentsTypeIndex);
        // Removing by type and then re-adding keeps exactly one record per content type. This
        // holds whether the record was loaded from the list or newly created.
        rankingRewardInfoList.stageRankingRewardInfoList.Add(stageRankingRewardInfo);
        ClientSaveData.SaveStageRankingRewardInfoList(rankingRewardInfoList);

        PostInfoList postList = ClientSaveData.LoadPostInfoList();
        MailData mailData = TMonoSingleton<LogicDataManager>.Instance.MailDataStorage.MailDataDict[rankingReward.mail];
        // One post per package entry, each using the same mail template and expiry.
        for (int index = 0; index < rewards.Count; index++)
        {
            PostInfo newPostInfo = new PostInfo();
            newPostInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(mailData.time_limit);
            newPostInfo.titleKey = mailData.name;
            newPostInfo.messageKey = mailData.desc;
            newPostInfo.rewardInfo = new PostRewardInfo();
            newPostInfo.rewardInfo.id = rewards[index].id;
            newPostInfo.rewardInfo.costType = rewards[index].type;
            newPostInfo.rewardInfo.amount = rewards[index].count;
            postList.postInfoList.Add(newPostInfo);
        }
        ClientSaveData.SavePostInfoList(postList);
        (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage(true);

        {
            // The flag is released and the next ranking check continues only when the popup's
            // button is pressed. The return after the popup ends the method there.
            var popupViewDelegate = new PopupViewDelegate();
            popupViewDelegate.ButtonClicked += delegate (int index)
            {
                m_rankingRewardChecking = false;

                if (null != taskDone)
                    taskDone();
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayRankingRewardPopup(myRank, rankingReward, popupViewDelegate);
            return;
        }
    }

    /// <summary>
    /// Runs last in startup. It shows the lobby LiveOps popup, checks the season 1 purchase log,
    /// shows attendance, redeems a pending deeplink coupon and starts the dungeon. Clearing
    /// isSceneLoading last lets later resumes take the full server recheck.
    /// </summary>
    void playStartGameRoutine()
    {
        // Korean uses the lobby placement, and every other language uses the lobby_en one.
        if (SupportLanguage.kKorean == TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage)
        {
            TMonoSingleton<SystemManager>.Instance.ShowLiveOpsPopup("lobby");
        }
        else
        {
            TMonoSingleton<SystemManager>.Instance.ShowLiveOpsPopup("lobby_en");
        }

        checkSeason1PurchaseLog();

        displayAttendanceUI();

        CheckDeeplink();

        startNormalDungeon();
        isSceneLoading = false;
    }

    /// <summary>
    /// The purchase log is requested only while the season 1 flag is unset, and the flag is saved
    /// only when the request succeeds. A failed request is therefore retried on the next start.
    /// </summary>
    void checkSeason1PurchaseLog()
    {
        if( false == ClientSaveData.CheckSeason1Reward())
        {
            TMonoSingleton<UserManager>.Instance.CheckPurchaseLog(delegate (bool success, List<PurchaseLogInfo> purchaseLogList, RequestErrorType error)
            {
                if(true == success)
                {
                    ClientSaveData.SaveSeason1RewardFlag();
                }
            });
        }
    }

    /// <summary>
    /// Updates the saved attendance list for events running now and shows a popup for each that is
    /// still due. The list is saved at the end, whether or not any popup was shown.
    /// </summary>
    void displayAttendanceUI()
    {
        AttendanceInfoList infoList = ClientSaveData.LoadAttendanceInfoList();
        var attendanceDataDict = TMonoSingleton<LogicDataManager>.Instance.AttendanceDataStorage.AttendanceDataDict;

        System.DateTime lastCheckTime = DateTime.MinValue;
        // Finds a type-1 attendance whose rewards have all been received. This must happen before
        // the RemoveAll below deletes such entries, or its last check time would be lost.
        AttendanceInfo currentAttendanceInfo = infoList.attendanceInfoList.Find(x => attendanceDataDict.ContainsKey(x.id) && 1 == attendanceDataDict[x.id].type && attendanceDataDict[x.id].attendance_reward.Count == x.receivedCount);
        if (null != currentAttendanceInfo)
        {
            lastCheckTime = currentAttendanceInfo.lastCheckTime;
        }

        // Drops entries whose id is no longer in the data, and type-1 entries whose rewards have
        // all been received.
        infoList.attendanceInfoList.RemoveAll(x => false == attendanceDataDict.ContainsKey(x.id) || (1 == attendanceDataDict[x.id].type && attendanceDataDict[x.id].attendance_reward.Count == x.receivedCount));

        List<int> currentAttendance = new List<int>();

        var utcTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
        var resetTime = TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;

        /// 현재 날짜에 해당하는 출석 데이터를 찾는다.
        foreach (var item in attendanceDataDict)
        {
            // An event counts as current when it has started and not yet ended; the start time is
            // inclusive and the end time exclusive.
            if (item.Value.start_time <= utcTime && item.Value.end_time > utcTime)
            {
                currentAttendance.Add(item.Key);
            }
        }

        // A new entry starts with 0 received and always reaches the popup. An existing entry is
        // skipped when all its rewards are received or it was already checked since today's reset.
        for (int index = 0; index < currentAttendance.Count; ++index)
        {
            var attendanceInfo = infoList.attendanceInfoList.Find(x => x.id == currentAttendance[index]);
            if (null == attendanceInfo)
            {
                attendanceInfo = new AttendanceInfo();
                attendanceInfo.id = currentAttendance[index];
                attendanceInfo.receivedCount = 0;
                // The new entry takes the last check time of the completed type-1 attendance. With
                // none, it uses two days ago, which is always before today's reset.
                attendanceInfo.lastCheckTime = (lastCheckTime != System.DateTime.MinValue) ? lastCheckTime : utcTime.AddDays(-2);
                infoList.attendanceInfoList.Add(attendanceInfo);
            }
            else if (attendanceInfo.receivedCount >= TMonoSingleton<LogicDataManager>.Instance.AttendanceDataStorage.AttendanceDataDict[attendanceInfo.id].attendance_reward.Count
                || attendanceInfo.lastCheckTime >= resetTime)
            {
                continue;
            }

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAttendancePopup(infoList, attendanceInfo);
        }

        /// 리셋 후 출석체크를 하지 않았다면 화면을 보여줍니다.
        /// 리셋 후 출석체크를 하였다면 보여주지 않습니다.
        ClientSaveData.SaveAttendanceInfoList(infoList);
    }

    /// <summary>
    /// The collection red dot is shown when there are kPet-type pets and the last pet reward was
    /// gained before today's reset, or the same holds for treasures.
    /// </summary>
    void checkEnableCollectionUIRedDot()
    {
        var resetTime = TMonoSingleton<ClientTimeManager>.Instance.TodayResetTime;
        LastCollectionRewardGainedTime lastCollectionRewardGainedTime = ClientSaveData.LoadLastCollectionRewardGainedTime();

        List<Pet> petList = TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll(x => x.petType == PetType.kPet);
        int petCount = (null == petList) ? 0 : petList.Count;
        int treasureCount = TMonoSingleton<UserManager>.Instance.userTreasure.treasures.Count;

        // For example, with 3 pets and a pet reward last gained yesterday before the reset, the
        // dot is on. With no pets and no treasures it is off, whatever the times.
        var isGainable = (lastCollectionRewardGainedTime.pet < resetTime && petCount > 0) || (lastCollectionRewardGainedTime.treasure < resetTime && treasureCount > 0);

        UIGame uiGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        if (null != uiGame)
        {
            uiGame.EnableNewCollectionImage(isGainable);
        }
    }

    /// <summary>
    /// Switching to the intro state starts play in the normal dungeon registered during loading.
    /// </summary>
    void startNormalDungeon()
    {
        TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().ChangeState(DungeonState.kIntro);
    }

    /// <summary> 딥링크 체크를 합니다. </summary>
    public void CheckDeeplink()
    {
        // The code is kept in PlayerPrefs until redemption ends in success or in certain errors. A
        // stored code with no coupon parameter is left as it is.
        string deeplink = PlayerPrefs.GetString("deeplinkcode", string.Empty);
        if (false == string.IsNullOrEmpty(deeplink))
        {
            string preregisterCode = CommonLogic.GetDeeplinkDataValue(deeplink, "coupon");
            if (false == string.IsNullOrEmpty(preregisterCode))
            {
                // The indicator is hidden in both the success and the error callbacks.
                UIIndicator.Display(true);

                // On success, every rewarded item becomes a post with the preregistration title
                // and message. The posts are saved and the stored code is deleted, so the coupon
                // is not used again.
                SPASUnityManager.Instance.CouponUse(preregisterCode, delegate (RewardResultInfo reward)
                {
                    var postInfoList = ClientSaveData.LoadPostInfoList();
                    string titleKey = "mail_preregister_title";
                    string messageKey = "mail_preregister_desc";
                    for (int index = 0; index < reward.RewardList.Count; index++)
                    {
                        // A reward type of 0 names a reward package, which is expanded into one
                        // post per package entry. Any other type becomes a single post.
                        if (0 == reward.RewardList[index].RewardType)
                        {
                            var packageTableTargetDatas = TMonoSingleton<LogicDataManager>.Instance.PackageTableDataStorage.PackageTableDataDict[reward.RewardList[index].TypeID].packageTableTargetList;
                            for (int packageIndex = 0; packageIndex < packageTableTargetDatas.Count; packageIndex++)
                            {
                                PostInfo newPostInfo = new PostInfo();
                                // Coupon posts expire 2592000 seconds, which is thirty days, after
                                // delivery.
                                newPostInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(2592000);
                                newPostInfo.titleKey = titleKey;
                                newPostInfo.messageKey = messageKey;
                                newPostInfo.rewardInfo = new PostRewardInfo();
                                newPostInfo.rewardInfo.id = packageTableTargetDatas[packageIndex].id;
                                newPostInfo.rewardInfo.costType = packageTableTargetDatas[packageIndex].type;
                                newPostInfo.rewardInfo.amount = packageTableTargetDatas[packageIndex].count;
                                postInfoList.postInfoList.Add(newPostInfo);
                            }
                        }
                        else
                        {
                            PostInfo newPostInfo = new PostInfo();
                            newPostInfo.expiredTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(2592000);
                            newPostInfo.titleKey = titleKey;
                            newPostInfo.messageKey = messageKey;
                            newPostInfo.rewardInfo = new PostRewardInfo();
                            newPostInfo.rewardInfo.id = reward.RewardList[index].TypeID;
                            newPostInfo.rewardInfo.costType = reward.RewardList[index].RewardType;
                            // When Param holds a unit string, the amount is multiplied by its
                            // converted value. When Param is null or empty, the amount is used as
                            // it is.
                            newPostInfo.rewardInfo.amount = (false == string.IsNullOrEmpty(reward.RewardList[index].Param)) ? (reward.RewardList[index].Amount * CommonLogic.ConvertAlphabetUnitStringToDoubleValue(reward.RewardList[index].Param)) : reward.RewardList[index].Amount;
                            postInfoList.postInfoList.Add(newPostInfo);
                        }

                    }
                    ClientSaveData.SavePostInfoList(postInfoList);
                    PlayerPrefs.DeleteKey("deeplinkcode");

                    (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage(true);

                    UIIndicator.Display(false);
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_preregister_title"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_preregister_desc"));
                    
                },delegate(RequestErrorType error) {

                    // Already-received errors and expired or missing coupons delete the stored
                    // code. Any other error keeps it, so redemption is tried again on the next
                    // start.
                    UIIndicator.Display(false);
                    string errorResult = "popup_desc_kCouponGroupUsedInsertFailed";

                    // Already-received errors still show the default failure text, while expired
                    // or missing coupons switch to the preregistration error text.
                    if(RequestErrorType.kCouponRewardAlreadyReceived == error || RequestErrorType.kAlreadyReceivedCoupon == error)
                    {
                        PlayerPrefs.DeleteKey("deeplinkcode");
                    }
                    else if(RequestErrorType.kCouponExpired == error || RequestErrorType.kCouponNotExisted == error)
                    {
                        PlayerPrefs.DeleteKey("deeplinkcode");
                        errorResult = "popup_preregister_error";
                    }

                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_ads_end"),
                        TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(errorResult));

                });

            }
        }
    }

    /// <summary>
    /// Asks UserManager for offline progress since the saved last run time. If any is due, it shows
    /// the gold popup, saves any stage advance and adds and logs the gold. It returns whether a
    /// reward was granted.
    /// </summary>
    bool checkOfflineReward(bool restartDungeon)
    {
        int updatedNormalDungeonLevel;
        double offlineReward;
        int neededSeconds;

        int prevNormalDungeonLevel = ClientSaveData.LoadCurrentNormalDungeonLevel();
        // The level that CheckOfflineReward reaches and the seconds value shown in the popup come
        // back through the out parameters, starting from the saved level.
        bool result = TMonoSingleton<UserManager>.Instance.CheckOfflineReward(prevNormalDungeonLevel, out updatedNormalDungeonLevel, out offlineReward, out neededSeconds);

        if (true == result)
        {
            // For example, a saved level of 100 that returns 103 shows the stage-advanced message
            // with 103. A result of 100 shows the other message with neededSeconds.
            bool isStageAdvanced = 0 < (updatedNormalDungeonLevel - prevNormalDungeonLevel);
            string message = (true == isStageAdvanced)
                ? string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_offlineplay_reward_1"), updatedNormalDungeonLevel)
                : string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_offlineplay_reward_2"), neededSeconds);
            string title = (true == isStageAdvanced)
                ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_offlineplay_reward_1")
                : TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_offlineplay_reward_2");
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(title, message, CostType.kGold, offlineReward, 0);
            // The new level is saved only when it is higher. A reward without an advance leaves
            // the saved level as it was.
            if (true == isStageAdvanced)
            {
                ClientSaveData.SaveCurrentNormalDungeonLevel(updatedNormalDungeonLevel);
            }
            TMonoSingleton<UserManager>.Instance.AddCost(CostType.kGold, offlineReward);
            DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(CostType.kGold), AnalyticsAction.OfflineReward, string.Empty, offlineReward);
            // Removing the last run time means the same offline period cannot be rewarded twice.
            ClientSaveData.RemoveLastRunTime();

            // The gold is also recorded as a cost change, tagged with a fixed description.
            ConsumeCostData costInfo = new ConsumeCostData();
            costInfo.type = CostType.kGold;
            costInfo.cost = offlineReward;
            costInfo.description = "오프라인보상";
            costInfo.option = string.Empty;
            TMonoSingleton<UserManager>.Instance.ChangeCost(costInfo);
        }

        return result;
    }

    /// <summary>
    /// Saves the quit time so offline reward can be worked out later, and schedules the limit-stage
    /// notification. The canReceiveOfflineReward guard keeps an earlier saved time from being
    /// overwritten.
    /// </summary>
    void OnApplicationQuit()
    {
        // The flag stays true until CheckServer handles the offline reward after a resume, so
        // repeated pauses or a quit after a pause keep the first saved time.
        if (false == canReceiveOfflineReward)
        {
            //시간체크 상관없게
            TMonoSingleton<ClientTimeManager>.Instance.UpdateBeforeUtcTime();

            LastRunTime lastRunTime = new LastRunTime();
            lastRunTime.time = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

            ClientSaveData.SaveLastRunTime(lastRunTime);

            canReceiveOfflineReward = true;

            registerArrivedLimitStageLocalNotification();
        }
    }

    /// <summary>
    /// When the app goes to the background, the run time is saved as on quit. When it comes back,
    /// pending notifications are cancelled and the server is rechecked.
    /// </summary>
    void OnApplicationPause(bool isBackground)
    {
        if(true == isBackground)
        {
            if (false == canReceiveOfflineReward)
            {
                //시간체크 상관없게
                TMonoSingleton<ClientTimeManager>.Instance.UpdateBeforeUtcTime();

                LastRunTime lastRunTime = new LastRunTime();
                lastRunTime.time = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;

                ClientSaveData.SaveLastRunTime(lastRunTime);

                canReceiveOfflineReward = true;

                registerArrivedLimitStageLocalNotification();
            }
        }
        else
        {
            // Notifications scheduled on pause are cancelled as soon as the app returns, so they
            // only fire while it is away.
            LocalNotification.CancelAllNotifications();

            // The full recheck, with offline reward and ranking rewards, runs only when no scene
            // or startup load is in progress. Otherwise only server time is checked, so it cannot
            // interfere with the loader steps.
            if (false == TMonoSingleton<SceneManager>.Instance.IsLoading && false == isSceneLoading)
            {
                StartCoroutine(bgTofgRoutine());
            }
            else
            {
                // A failure here sets m_serverError, which makes the later loader steps skip their
                // post, purchase, offline and ranking checks.
                StartCoroutine(TMonoSingleton<ClientTimeManager>.Instance.CheckServerTime(result =>
                    {
                        if (result == ClientTimeManager.ServerCheckResultType.TimeDifference)
                        {
                            m_serverError = true;
                            var popupViewDelegate = new PopupViewDelegate();
                            popupViewDelegate.ButtonClicked += delegate (int index)
                            {
                                CommonLogic.ApplicationQuit();
                            };

                            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_timedifference"),
                            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_timedifference"),
                            popupViewDelegate, false, true);
                        }    
                        else if (result == ClientTimeManager.ServerCheckResultType.Network)
                        {
                            m_serverError = true;
                            var popupViewDelegate = new PopupViewDelegate();
                            popupViewDelegate.ButtonClicked += delegate (int index)
                            {
                                CommonLogic.ApplicationQuit();
                            };

                            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_networknotconnected"),
                            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_networknotconnected"),
                            popupViewDelegate, false, true);
                        }
                    }
                ));
            }
        }
    }

    /// <summary>
    /// Waits for the full server and time check. Then, unless it recorded an error, it runs the
    /// three ranking reward checks in the same order as at startup, with an empty final callback.
    /// </summary>
    IEnumerator bgTofgRoutine()
    {
        yield return StartCoroutine(CheckServer());

        if (false == m_serverError)
        {
            checkRankingReward(ContentsType.kStage, delegate ()
            {
                checkRankingReward(ContentsType.kMonsterAttack, delegate ()
               {
                   checkRankingReward(ContentsType.kPetWar, delegate ()
                   {
                   });
               });
            });
        }

        yield return null;
    }

    /// <summary>
    /// Schedules one notification for when offline play would reach the limit stage. The limit
    /// stage is the last reached level minus a fraction of it. Nothing is scheduled when the saved
    /// level is already at or past that limit.
    /// </summary>
    void registerArrivedLimitStageLocalNotification()
    {
        GlobalValueData globalValueData = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData;

        int latestStage = ClientSaveData.LoadLastNormalDungeonLevel();
        // For example, a last level of 200 and a fraction of 0.1 give 200 minus 20, which is 180.
        // The cast drops any fractional part of the subtraction.
        int limitStage = latestStage - (int)(latestStage * globalValueData.offline_limitstage_value);

        var prevStage = ClientSaveData.LoadCurrentNormalDungeonLevel();

        // 하루제한보다 낮을 경우
        int intervalStage = limitStage - prevStage;

        // Continuing the example, a saved current level of 170 leaves an interval of 10 stages,
        // which is at least 1, so a notification is sent.
        if (intervalStage >= 1)
        {
            // The per-stage minutes value is cast to int before multiplying. With 10 stages at 3
            // minutes the notice fires after 30 minutes, or 1800 seconds, under notification id 1.
            int minute = intervalStage * (int)globalValueData.offline_stagetime_value;
            LocalNotification.SendNotification(1, (minute * 60), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("localnotification_arrivedlimitstage"));
        }
    }

    /// <summary>
    /// Runs the server status check, then the server time check, and waits for both. On success it
    /// refreshes posts and grants offline reward. On failure it sets m_serverError and shows a
    /// popup that quits.
    /// </summary>
    IEnumerator CheckServer()
    {
        // The status checker component is reused when present and added only once, on the first
        // resume.
        ServerStatusChecker serverStatusChecker = gameObject.GetComponent<ServerStatusChecker>();
        if (null == serverStatusChecker)
        {
            serverStatusChecker = gameObject.AddComponent<ServerStatusChecker>();
        }
        // The status coroutine signals completion only through its callback, so a local flag set
        // in the callback is polled once per frame.
        bool serverCheckDone = false;
        StartCoroutine(serverStatusChecker.CheckServerStatus(false, false, false, false, () =>
        {
            serverCheckDone = true;
        }));
        while (false == serverCheckDone)
        {
            yield return null;
        }

        yield return StartCoroutine(TMonoSingleton<ClientTimeManager>.Instance.CheckServerTime(result =>
            {
                if (result == ClientTimeManager.ServerCheckResultType.TimeDifference)
                {
                    m_serverError = true;
                    var popupViewDelegate = new PopupViewDelegate();
                    popupViewDelegate.ButtonClicked += delegate (int index)
                    {
                        CommonLogic.ApplicationQuit();
                    };

                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_timedifference"),
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_timedifference"),
                    popupViewDelegate, false, true);
                }
                else if (result == ClientTimeManager.ServerCheckResultType.Network)
                {
                    m_serverError = true;
                    var popupViewDelegate = new PopupViewDelegate();
                    popupViewDelegate.ButtonClicked += delegate (int index)
                    {
                        CommonLogic.ApplicationQuit();
                    };

                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_networknotconnected"),
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_networknotconnected"),
                    popupViewDelegate, false, true);
                }
                else
                {
                    ///포스트업데이트. 선물사서등록된거.
                    TMonoSingleton<UserManager>.Instance.userPost.CheckNewPosts(delegate ()
                    {
                        TMonoSingleton<UserManager>.Instance.CheckAndGiveDailyPackageContentReward();
                    });

                    // Offline reward is given only if a run time was saved when the app was
                    // paused.
                    if (true == canReceiveOfflineReward)
                    {
                        // When a reward was granted and play is in the normal dungeon,
                        // ShouldReset(false) is called so that dungeon reflects the saved level.
                        if (true == checkOfflineReward(true))
                        {
                            if (TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kNormal)
                            {
                                TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().ShouldReset(false);
                            }
                        }

                        // Cleared whether or not a reward was due, so the next pause can save a
                        // new run time.
                        canReceiveOfflineReward = false;
                    }
                }
            }
        ));
    }
}
