/*
 * Saves and restores the player's local save data as one versioned Base64 string.
 * GenerateClientDataPacket gathers the stored values through ClientSaveData into a ClientData4 and
 * binary-serializes it. It wraps that Base64 text in a ClientDataPacket tagged with
 * ClientSaveData.DataVersion and serializes the packet again. OverlayClientDataPacket undoes both
 * layers, picks a deserializer and an overlay step by the packet's version, writes the common
 * fields back with saveClientDataVersion, and lets the overlay write the rest. Overlays for
 * versions 1 to 3, and the local upgrade step convert_3To4 run by ConvertDataVersion, call
 * ChangeSeason1DataToSeason2Data, which clears season 1 progress, remaps reward passives, rebuilds
 * pets at level 1 and mails golden key and crystal compensation from the reward tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


using UnityEngine;

using PelbeLor.Library;
using Random = UnityEngine.Random;

/// <summary>
/// Outer envelope of an export: version selects the entry of the converter and overlay arrays in
/// OverlayClientDataPacket, and data holds the Base64 text of the separately serialized body.
/// Keeping the body as a string lets the envelope be deserialized and its version read before a
/// body converter is chosen.
/// </summary>
[Serializable]
public class ClientDataPacket
{

    /// <summary>
    /// 버전정보
    /// </summary>
    public int version;

    /// <summary>
    /// 데이터정보
    /// </summary>
    public string data;
}
/// <summary>
/// 1차 실제 데이터
/// </summary>
[Serializable]
public class ClientData1 : ClientData
{

}

/// <summary>
/// 2차 실제 데이터
/// </summary>
[Serializable]
public class ClientData2 : ClientData
{
    /// <summary>
    /// Version 2 adds only the stage ranking reward list to the base ClientData fields;
    /// overlayClientDataPacket_2 to _5 write it back after saveClientDataVersion has restored the
    /// common fields.
    /// </summary>
    public DSClientData.RankingRewardInfoList rankingRewardInfoList;
    
}

/// <summary>
/// 3차 실제 데이터
/// </summary>
[Serializable]
public class ClientData3 : ClientData2
{
    /// <summary>
    /// Restored only when true: overlays 4 and 5 call SaveSeason1RewardFlag for true and do nothing
    /// for false, so a restore never clears a flag already set locally.
    /// </summary>
    public bool checkSeason1Reward;
    /// <summary>
    /// generateClientData3 and generateClientData4 fill this growth list instead of petInfoList,
    /// and only overlays 4 and 5 save it back.
    /// </summary>
    public DSClientData.PetGrowthInfoList petGrowthInfoList;
    /// <summary>
    /// Filled by generateClientData3 and generateClientData4 in place of characterInfoList and
    /// written back only by overlays 4 and 5.
    /// </summary>
    public DSClientData.CharacterGrowthInfoList characterGrowthInfoList;

}

/// <summary>
/// 4차 실제 데이터
/// </summary>
[Serializable]
public class ClientData4 : ClientData3
{
    /// <summary>
    /// The pet collection exists only in the version 4 body shape; overlayClientDataPacket_5, used
    /// for packets whose version is 5, is the only step that saves it.
    /// </summary>
    public DSClientData.PetCollectionInfoList petCollectionInfoList;


}
/// <summary>
/// Every member is static. The delegate arrays must stay aligned with version numbers: entry k of
/// the converter and overlay arrays serves packet version k + 1, and entry k of
/// m_dataVersionConverters upgrades local data from version k + 1 to k + 2.
/// </summary>
public class ClientSaveDataVersionManager
{
    /// <summary>
    /// Highest version handled here; the converter and overlay arrays each hold five entries, one
    /// per version from 1 to 5. The version written into a packet comes from
    /// ClientSaveData.DataVersion in GenerateClientDataPacket.
    /// </summary>
    public const int CurrentVersion = 5;

    /// <summary>
    /// One formatter shared by every serialize and deserialize call in this class, built by
    /// PlayerPrefsSerializer.CreateFormatter from the packet type and ClientData through
    /// ClientData4, the types written or read here.
    /// </summary>
    static BinaryFormatter bf = PlayerPrefsSerializer.CreateFormatter(typeof(ClientDataPacket), typeof(ClientData), typeof(ClientData1), typeof(ClientData2), typeof(ClientData3), typeof(ClientData4));

    /// <summary>
    /// Body deserializer per packet version, indexed by version minus one: version 1 uses
    /// ConvertClientData_1 and versions 2 to 5 use converters that filter through ClientData2. A
    /// packet version outside 1 to 5 has no entry, so the index in OverlayClientDataPacket falls
    /// outside the array and throws.
    /// </summary>
    private static Func<string, ClientData>[] m_dataVersionconverter =
    {
        ConvertClientData_1,
        ConvertClientData_2,
        ConvertClientData_3,
        ConvertClientData_4,
        ConvertClientData_5
    };




    /// <summary>
    /// 데이터 버전별 컨버터
    /// </summary>
    private static Action<ClientData>[] m_dataVersionOverlay =
    {
        // 해당버전에서의 데이터 ==> 바뀌는 시즌 데이터
        overlayClientDataPacket_1, // 시즌1의 데이터들을 시즌2의 데이터로 컨버팅
        overlayClientDataPacket_2, // 시즌1의 데이터들을 시즌2의 데이터로 컨버팅
        overlayClientDataPacket_3, // 시즌1의 데이터들을 시즌2의 데이터로 컨버팅
        overlayClientDataPacket_4, // 4버전의 데이터를 5버전 데이터로 변경
        overlayClientDataPacket_5, // 5버전의 데이터를 6버전 데이터로 변경
    };

    /// <summary>
    /// 데이터 버전별 컨버터
    /// </summary>
    private static Action[] m_dataVersionConverters =
    {
        // 시즌1의 데이터들을 시즌2의 데이터로 컨버팅
        convert_1To2,
        convert_2To3,
        convert_3To4, // 바뀌는 시즌의 데이터 변환 작업은 이 버전에서 진행
        convert_4To5,
    };

    // 레벨별 획득 골든 키
    private static long goldenKeyRewardFromPetLevel_75 = 150;
    /// <summary>
    /// Golden key multipliers for the season change, chosen by a pet's old level in 75-level bands
    /// from up to 75 through up to 900. ChangeSeason1DataToSeason2Data multiplies the whole level
    /// by its band's value: a level 100 pet falls in the up-to-150 band and yields 100 * 300 =
    /// 30000, a level 226 pet falls in the up-to-300 band and yields 226 * 6200 = 1401200.
    /// </summary>
    private static long goldenKeyRewardFromPetLevel_150 = 300;
    private static long goldenKeyRewardFromPetLevel_225 = 3100;
    private static long goldenKeyRewardFromPetLevel_300 = 6200;
    private static long goldenKeyRewardFromPetLevel_375 = 70000;
    private static long goldenKeyRewardFromPetLevel_450 = 140000;
    private static long goldenKeyRewardFromPetLevel_525 = 1200000;
    /// <summary>
    /// Values grow fast enough that level times multiplier leaves the int range. At level 600 the
    /// product is 600 * 2500000 = 1500000000, and the higher bands go far beyond that, which these
    /// long fields hold.
    /// </summary>
    private static long goldenKeyRewardFromPetLevel_600 = 2500000;
    private static long goldenKeyRewardFromPetLevel_675 = 17000000;
    private static long goldenKeyRewardFromPetLevel_750 = 34000000;
    private static long goldenKeyRewardFromPetLevel_825 = 270000000;
    /// <summary>
    /// Last band: level 900 gives 900 * 540000000 = 486000000000, and pets above level 900 match no
    /// branch and add nothing.
    /// </summary>
    private static long goldenKeyRewardFromPetLevel_900 = 540000000;

    // 트레저 레벨당 수정 보상
    private static int crystalRewardTreasure = 500;

    // 트레저 레벨에 따른 골든키 보상
    private static long[] goldenKeyRewardTreasureLevel = 
    {
        13000,
        60000,
        300000,
        1400000,
        6600000,
        32000000,
        155000000,
        734000000,
        3600000000,
        17000000000
    };

    /// <summary>
    /// Season 1 reward passive ids that survive the season change. Any stored reward passive whose
    /// id is not in this array is dropped, and the one at index j is replaced by
    /// rewardSeason2PassiveIds[j].
    /// </summary>
    private static int[] rewardTargetPassiveIds = { 741201, 741202, 741203, 741204, 741205, 741206, 741207, 741208 };
    /// <summary>
    /// Season 2 replacement ids, matched to rewardTargetPassiveIds by position, so both arrays need
    /// the same length and order. For example a stored 741203 (index 2) becomes 790007.
    /// </summary>
    private static int[] rewardSeason2PassiveIds = { 790005, 790006, 790007, 790008, 790009, 790010, 790011, 790012 };
    /// <summary>
    /// Durations in seconds, one per index of the season 2 passives: 60 * 60 * 24 is 86400 seconds,
    /// so the entries are 1, 1, 7, 7, 30, 30, 1 and 7 days, eight values like the eight ids above.
    /// </summary>
    private static int[] rewardSeason2PassiveDuration = { 60 * 60 * 24 * 1, 60 * 60 * 24 * 1, 60 * 60 * 24 * 7, 60 * 60 * 24 * 7, 60 * 60 * 24 * 30, 60 * 60 * 24 * 30, 60 * 60 * 24 * 1, 60 * 60 * 24 * 7};



    /// <summary>
    /// The result is Base64 of the serialized packet, the exact form OverlayClientDataPacket and
    /// ConvertClientDataPacket read. Reading all values from ClientSaveData first means the export
    /// reflects local storage at the moment of the call.
    /// </summary>
    public static string GenerateClientDataPacket()
    {
        ClientDataPacket clientDataPacket = new ClientDataPacket();

        //배포 버전에 해당하는 데이터 버전 Json Data 관련 버전
        clientDataPacket.version = ClientSaveData.DataVersion;


        // The body is always the version 4 shape, whatever number DataVersion holds; on restore
        // the converter and overlay are chosen only from that number.
        ClientData4 serializeData = generateClientData4();


        // Each layer gets its own stream so the body bytes and the packet bytes never mix.
        MemoryStream serializeStream = new MemoryStream();

        // First layer: the body is serialized alone so its bytes can travel as text inside the
        // packet.
        bf.Serialize(serializeStream, serializeData);

        // Base64 turns the binary body into a string that fits ClientDataPacket.data; the
        // ConvertClientData methods reverse it with Convert.FromBase64String.
        clientDataPacket.data = Convert.ToBase64String(serializeStream.ToArray());

        // ToArray has already copied the bytes, so closing the stream here does not affect the
        // stored string.
        serializeStream.Close();


        MemoryStream serializeStream2 = new MemoryStream();

        // Second layer: the packet, now holding version and body text, is serialized with the same
        // formatter.
        bf.Serialize(serializeStream2, clientDataPacket);

        // Base64 of the second layer, so the whole export can be stored or sent as plain text and
        // decoded by ConvertClientDataPacket.
        string returnString = Convert.ToBase64String(serializeStream2.ToArray());

        serializeStream2.Close();



        return returnString;

    }

    /// <summary>
    /// ClientData2(2차 버전)타입  Json
    /// </summary>
    /// <returns></returns>
    private static ClientData2 generateClientData()
    {
        // Builds the version 2 shape: the old-style petInfoList and characterInfoList plus the
        // ranking reward list. Currencies are stored as decimal strings via ToString so
        // saveClientDataVersion can parse them back with BigInteger(string, 10).
        ClientData2 serializeData = new ClientData2();

        // 유저약관 체크
        serializeData.useragreeterms = ClientSaveData.CheckUserAgreeTerms();

        // 캐릭터 소지 정보
        serializeData.partyData = ClientSaveData.LoadPlayerPartyData();

        // 펫 정보
        serializeData.petInfoList = ClientSaveData.LoadPetInfoList(true);

        // 펫 고유 ID
        serializeData.lastPetInstanceId = ClientSaveData.GetLastPetInstanceId();

        // 캐릭터 고유 ID
        serializeData.lastHeroInstanceId = ClientSaveData.GetNextHeroInstanceId();

        // 캐릭터 정보
        serializeData.characterInfoList = ClientSaveData.LoadCharacterInfoList();

        // 트레져 정보
        serializeData.treasureInfoList = ClientSaveData.LoadTreasureInfoList(true);

        // 사용중인 캐릭터 아이디
        serializeData.currentCharacter = ClientSaveData.LoadCurrentCharacter(GameConstant.CharacterStartId);

        // 현재 일반 단계(스테이지)
        serializeData.currentNormalDungeonLevel = ClientSaveData.LoadCurrentNormalDungeonLevel();

        // 마지막으로 도달한 일반 라운드(스테이지)
        serializeData.lastNormalDungeonLevel = ClientSaveData.LoadLastNormalDungeonLevel();

        // 토탈 코인
        serializeData.gold = ClientSaveData.LoadGold().ToString();

        // 토탈 젬
        serializeData.crystal = ClientSaveData.LoadCrystal().ToString();

        // 골든 트로피
        serializeData.goldenKey = ClientSaveData.LoadGoldenKey().ToString();

        // 광물(마력진 에너지)
        serializeData.soulStone = ClientSaveData.LoadSoulStone().ToString();

        // 대장장이
        serializeData.hammer = ClientSaveData.LoadHammer().ToString();
        // Sword, bow and wand follow the hammer as decimal strings; the three weapon dungeons
        // match these currencies and are excluded from the ticket map below.
        serializeData.sword = ClientSaveData.LoadSword().ToString();
        serializeData.bow = ClientSaveData.LoadBow().ToString();
        serializeData.wand = ClientSaveData.LoadWand().ToString();

        // 부활권(행운의 탈출구)
        serializeData.reviveTicket = ClientSaveData.LoadReviveTicket();

        // 광고스킵관련
        serializeData.ADSkipTicket = ClientSaveData.LoadADSkipTicket();

        // 환생 횟수
        serializeData.reincarnationCount = ClientSaveData.LoadReincarnationCount();

        // 펫 인벤종류
        serializeData.petInventorySlotPurchasedCount = ClientSaveData.PetInventorySlotPurchasedCount();

        // 트레져 인벤종류
        serializeData.treasureInventorySlotPurchasedCount = ClientSaveData.TreasureInventorySlotPurchasedCount();

        // 자유보상아이템(무료보상 dailyitem?)
        serializeData.lastCollectionRewardGainedTime = ClientSaveData.LoadLastCollectionRewardGainedTime();

        // 미션갱신 정보
        serializeData.dailyMissionInfoList = ClientSaveData.LoadDailyMissionInfoList();

        // 마지막 플레이 시간
        serializeData.lastRunTime = ClientSaveData.LoadLastRunTime();

        // 펫 상점정보
        serializeData.petStoreInfo = ClientSaveData.LoadPetStoreInfo();

        // 트레져 상점 정보
        serializeData.treasureStoreInfo = ClientSaveData.LoadTreasureStoreInfo();

        // 젬 -> 코인 상점정보 (golddata)
        serializeData.normalStoreInfo = ClientSaveData.LoadNormalStoreInfo();

        // 젬 -> 부활권 정보 (ticketdata)
        serializeData.itemStoreInfo = ClientSaveData.LoadItemStoreInfo();

        // 버프상점 정보
        serializeData.buffStoreInfo = ClientSaveData.LoadBuffStoreInfo();

        // 크리스탈 상점정보 (젬으로 구매하는 상품) -> 캐시진열장
        serializeData.crystalStoreInfo = ClientSaveData.LoadCrystalStoreInfo();

        // 패키지상점 정보
        serializeData.packageStoreInfo = ClientSaveData.LoadPackageStoreInfo();

        // 보상 패시브 정보
        serializeData.rewardPassiveInfoList = ClientSaveData.LoadRewardPassiveInfoList();

        // 우편 정보
        serializeData.postInfoList = ClientSaveData.LoadPostInfoList();

        // 출석 정보
        serializeData.attendanceInfoList = ClientSaveData.LoadAttendanceInfoList();

        // 일일 패키지
        serializeData.dailyPackageContentList = ClientSaveData.LoadDailyPackageContentList();

        // 특수 던전 층수
        serializeData.specialDungeonclearStage = new Dictionary<DungeonType, int>();
        // One clear stage per DungeonType value except kInvalid; Add would throw if the same key
        // came twice, so the dictionary is created fresh just above.
        foreach(DungeonType each in Enum.GetValues(typeof(DungeonType)))
        {
            if(each == DungeonType.kInvalid)
                continue;

            serializeData.specialDungeonclearStage.Add(each, ClientSaveData.LoadSpecialDungeonClearStage(each));
        }



        // 던전 입장권
        serializeData.dungeonTicketInfo = new Dictionary<DungeonType, DSClientData.DungeonTicketInfo>();
        foreach(DungeonType each in Enum.GetValues(typeof(DungeonType)))
        {
            // Tickets are kept for every type except kInvalid and the weapon dungeons kSword, kBow
            // and kWand. The same exclusion set appears in generateClientData3,
            // generateClientData4 and ChangeSeason1DataToSeason2Data, so changing it means
            // changing every copy.
            if(each == DungeonType.kInvalid
                || each == DungeonType.kSword
                || each == DungeonType.kBow
                || each == DungeonType.kWand)
            {
                continue;
            }

            // The ticket maximum from UserManager is cast to int and passed with the type to
            // LoadDungeonTicketInfo.
            serializeData.dungeonTicketInfo.Add(each, ClientSaveData.LoadDungeonTicketInfo(each, (int)UserManager.Instance.GetTicketMaxCount(each)));
        }

        // 튜토리얼 정보(clear한 id중 list)
        serializeData.clearTutorialIds = new List<int>();

        // Only ids present in the tutorial table are checked, so a cleared tutorial whose id is
        // not in the table is not exported.
        foreach(int eachId in LogicDataManager.Instance.TutorialDataStorage.TutorialDataDict.Keys)
        {
            if(ClientSaveData.CheckTutorial(eachId) == true)
            {
                serializeData.clearTutorialIds.Add(eachId);
            }
        }

        // 미션카운트(업적관련 카운트종류)
        serializeData.missionCount = new Dictionary<MissionGoalType, string>();
        // Every MissionGoalType value gets an entry with no exclusions; counts are kept as decimal
        // strings because saveClientDataVersion parses them back as BigInteger.
        foreach(MissionGoalType each in Enum.GetValues(typeof(MissionGoalType)))
        {
            serializeData.missionCount.Add(each, ClientSaveData.LoadMissionCount(each).ToString());
        }

        // 구입한 미션ID
        serializeData.receiveRewardAchievementIds = new List<int>();

        // Only ids in the mission table are checked, the same filter as tutorials.
        foreach(int eachId in LogicDataManager.Instance.MissionDataStorage.MissionDataDict.Keys)
        {
            if(ClientSaveData.CheckMissionRewardReceived(eachId) == true)
            {
                serializeData.receiveRewardAchievementIds.Add(eachId);
            }
        }

        // 풀려있는 특성정보
        serializeData.forceEnableCharacterPassiveIds = new List<int>();

        // Each character's passive group is looked up with the dictionary indexer, which throws
        // KeyNotFoundException if passive_group is not a key of PassiveGroupDataDict. Every
        // passive in the group that ClientSaveData reports enabled is added, so a passive shared
        // by two groups would be listed twice.
        foreach(CharacterData eachChar in LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict.Values)
        {
            List<PassiveGroupData> passiveGroupList = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[eachChar.passive_group];

            for(int i = 0; i < passiveGroupList.Count; ++i)
            {
                if(ClientSaveData.CheckEnableCharacterSkill(passiveGroupList[i].passive_id) == true)
                {
                    serializeData.forceEnableCharacterPassiveIds.Add(passiveGroupList[i].passive_id);
                }
            }
        }

        // 랭킹 보상
        serializeData.rankingRewardInfoList = ClientSaveData.LoadStageRankingRewardInfoList();

        return serializeData;
    }

    /// <summary>
    /// ClientData3(3차 버전)타입 Json
    /// </summary>
    /// <returns></returns>
    private static ClientData3 generateClientData3()
    {
        // Version 3 shape: the same gathering as generateClientData, plus the season 1 reward flag
        // and the growth-based pet and character lists; petInfoList and characterInfoList are not
        // assigned here.
        ClientData3 serializeData = new ClientData3();

        // 유저약관 체크
        serializeData.useragreeterms = ClientSaveData.CheckUserAgreeTerms();

        // 시즌1 보상 체크
        serializeData.checkSeason1Reward = ClientSaveData.CheckSeason1Reward();

        // 캐릭터 소지 정보
        serializeData.partyData = ClientSaveData.LoadPlayerPartyData();

        // 펫 정보
        serializeData.petGrowthInfoList = ClientSaveData.LoadPetGrowthInfoList(true);

        // 펫 고유 ID
        serializeData.lastPetInstanceId = ClientSaveData.GetLastPetInstanceId();

        // 캐릭터 고유 ID
        serializeData.lastHeroInstanceId = ClientSaveData.GetNextHeroInstanceId();

        // 캐릭터 정보
        serializeData.characterGrowthInfoList = ClientSaveData.LoadCharacterGrowthInfoList();

        // 트레져 정보
        serializeData.treasureInfoList = ClientSaveData.LoadTreasureInfoList(true);

        // 사용중인 캐릭터 아이디
        serializeData.currentCharacter = ClientSaveData.LoadCurrentCharacter(GameConstant.CharacterStartId);

        // 현재 일반 단계(스테이지)
        serializeData.currentNormalDungeonLevel = ClientSaveData.LoadCurrentNormalDungeonLevel();

        // 마지막으로 도달한 일반 라운드(스테이지)
        serializeData.lastNormalDungeonLevel = ClientSaveData.LoadLastNormalDungeonLevel();

        // 토탈 코인
        serializeData.gold = ClientSaveData.LoadGold().ToString();

        // 토탈 젬
        serializeData.crystal = ClientSaveData.LoadCrystal().ToString();

        // 골든 트로피
        serializeData.goldenKey = ClientSaveData.LoadGoldenKey().ToString();

        // 광물(마력진 에너지)
        serializeData.soulStone = ClientSaveData.LoadSoulStone().ToString();

        // 대장장이
        serializeData.hammer = ClientSaveData.LoadHammer().ToString();
        serializeData.sword = ClientSaveData.LoadSword().ToString();
        serializeData.bow = ClientSaveData.LoadBow().ToString();
        serializeData.wand = ClientSaveData.LoadWand().ToString();

        // 부활권(행운의 탈출구)
        serializeData.reviveTicket = ClientSaveData.LoadReviveTicket();

        // 광고스킵관련
        serializeData.ADSkipTicket = ClientSaveData.LoadADSkipTicket();

        // 환생 횟수
        serializeData.reincarnationCount = ClientSaveData.LoadReincarnationCount();

        // 펫 인벤종류
        serializeData.petInventorySlotPurchasedCount = ClientSaveData.PetInventorySlotPurchasedCount();

        // 트레져 인벤종류
        serializeData.treasureInventorySlotPurchasedCount = ClientSaveData.TreasureInventorySlotPurchasedCount();

        // 자유보상아이템(무료보상 dailyitem?)
        serializeData.lastCollectionRewardGainedTime = ClientSaveData.LoadLastCollectionRewardGainedTime();

        // 미션갱신 정보
        serializeData.dailyMissionInfoList = ClientSaveData.LoadDailyMissionInfoList();

        // 마지막 플레이 시간
        serializeData.lastRunTime = ClientSaveData.LoadLastRunTime();

        // 펫 상점정보
        serializeData.petStoreInfo = ClientSaveData.LoadPetStoreInfo();

        // 트레져 상점 정보
        serializeData.treasureStoreInfo = ClientSaveData.LoadTreasureStoreInfo();

        // 젬 -> 코인 상점정보 (golddata)
        serializeData.normalStoreInfo = ClientSaveData.LoadNormalStoreInfo();

        // 젬 -> 부활권 정보 (ticketdata)
        serializeData.itemStoreInfo = ClientSaveData.LoadItemStoreInfo();

        // 버프상점 정보
        serializeData.buffStoreInfo = ClientSaveData.LoadBuffStoreInfo();

        // 크리스탈 상점정보 (젬으로 구매하는 상품) -> 캐시진열장
        serializeData.crystalStoreInfo = ClientSaveData.LoadCrystalStoreInfo();

        // 패키지상점 정보
        serializeData.packageStoreInfo = ClientSaveData.LoadPackageStoreInfo();

        // 보상 패시브 정보
        serializeData.rewardPassiveInfoList = ClientSaveData.LoadRewardPassiveInfoList();

        // 우편 정보
        serializeData.postInfoList = ClientSaveData.LoadPostInfoList();

        // 출석 정보
        serializeData.attendanceInfoList = ClientSaveData.LoadAttendanceInfoList();

        // 일일 패키지
        serializeData.dailyPackageContentList = ClientSaveData.LoadDailyPackageContentList();

        // 특수 던전 층수
        serializeData.specialDungeonclearStage = new Dictionary<DungeonType, int>();
        // The dungeon, tutorial, mission and passive loops here are the same as in
        // generateClientData and generateClientData4, so the three versions build the same keys.
        foreach (DungeonType each in Enum.GetValues(typeof(DungeonType)))
        {
            if (each == DungeonType.kInvalid)
                continue;

            serializeData.specialDungeonclearStage.Add(each, ClientSaveData.LoadSpecialDungeonClearStage(each));
        }



        // 던전 입장권
        serializeData.dungeonTicketInfo = new Dictionary<DungeonType, DSClientData.DungeonTicketInfo>();
        foreach (DungeonType each in Enum.GetValues(typeof(DungeonType)))
        {
            // Same ticket exclusion set as the other generate methods and the season conversion.
            if (each == DungeonType.kInvalid
                || each == DungeonType.kSword
                || each == DungeonType.kBow
                || each == DungeonType.kWand)
            {
                continue;
            }

            serializeData.dungeonTicketInfo.Add(each, ClientSaveData.LoadDungeonTicketInfo(each, (int)UserManager.Instance.GetTicketMaxCount(each)));
        }

        // 튜토리얼 정보(clear한 id중 list)
        serializeData.clearTutorialIds = new List<int>();

        // Only tutorial table ids are checked.
        foreach (int eachId in LogicDataManager.Instance.TutorialDataStorage.TutorialDataDict.Keys)
        {
            if (ClientSaveData.CheckTutorial(eachId) == true)
            {
                serializeData.clearTutorialIds.Add(eachId);
            }
        }

        // 미션카운트(업적관련 카운트종류)
        serializeData.missionCount = new Dictionary<MissionGoalType, string>();
        // Every goal type is exported as a decimal string.
        foreach (MissionGoalType each in Enum.GetValues(typeof(MissionGoalType)))
        {
            serializeData.missionCount.Add(each, ClientSaveData.LoadMissionCount(each).ToString());
        }

        // 구입한 미션ID
        serializeData.receiveRewardAchievementIds = new List<int>();

        foreach (int eachId in LogicDataManager.Instance.MissionDataStorage.MissionDataDict.Keys)
        {
            if (ClientSaveData.CheckMissionRewardReceived(eachId) == true)
            {
                serializeData.receiveRewardAchievementIds.Add(eachId);
            }
        }

        // 풀려있는 특성정보
        serializeData.forceEnableCharacterPassiveIds = new List<int>();

        // Same dictionary lookup as in generateClientData; a missing passive group throws.
        foreach (CharacterData eachChar in LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict.Values)
        {
            List<PassiveGroupData> passiveGroupList = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[eachChar.passive_group];

            for (int i = 0; i < passiveGroupList.Count; ++i)
            {
                if (ClientSaveData.CheckEnableCharacterSkill(passiveGroupList[i].passive_id) == true)
                {
                    serializeData.forceEnableCharacterPassiveIds.Add(passiveGroupList[i].passive_id);
                }
            }
        }

        // 랭킹 보상
        serializeData.rankingRewardInfoList = ClientSaveData.LoadStageRankingRewardInfoList();

        return serializeData;
    }



    /// <summary>
    /// ClientData4(4차 버전)타입  Protocol Buf
    /// </summary>
    /// <returns></returns>
    private static ClientData4 generateClientData4()
    {

        // Builds the body GenerateClientDataPacket exports: the version 3 fields plus
        // petCollectionInfoList. As in the version 3 method, the old petInfoList and
        // characterInfoList are not assigned.
        ClientData4 serializeData = new ClientData4();

        // 유저약관 체크
        serializeData.useragreeterms = ClientSaveData.CheckUserAgreeTerms();

        // 시즌1 보상 체크
        serializeData.checkSeason1Reward = ClientSaveData.CheckSeason1Reward();

        // 캐릭터 소지 정보
        serializeData.partyData = ClientSaveData.LoadPlayerPartyData();

        // 펫 정보

        serializeData.petGrowthInfoList = ClientSaveData.LoadPetGrowthInfoList(true);

        // 펫 고유 ID
        serializeData.lastPetInstanceId = ClientSaveData.GetLastPetInstanceId();

        // 캐릭터 고유 ID
        serializeData.lastHeroInstanceId = ClientSaveData.GetNextHeroInstanceId();

        // 캐릭터 정보
        serializeData.characterGrowthInfoList = ClientSaveData.LoadCharacterGrowthInfoList();

        // 트레져 정보
        serializeData.treasureInfoList = ClientSaveData.LoadTreasureInfoList(true);

        // 사용중인 캐릭터 아이디
        serializeData.currentCharacter = ClientSaveData.LoadCurrentCharacter(GameConstant.CharacterStartId);

        // 현재 일반 단계(스테이지)
        serializeData.currentNormalDungeonLevel = ClientSaveData.LoadCurrentNormalDungeonLevel();

        // 마지막으로 도달한 일반 라운드(스테이지)
        serializeData.lastNormalDungeonLevel = ClientSaveData.LoadLastNormalDungeonLevel();

        // 토탈 코인
        serializeData.gold = ClientSaveData.LoadGold().ToString();

        // 토탈 젬
        serializeData.crystal = ClientSaveData.LoadCrystal().ToString();

        // 골든 트로피
        serializeData.goldenKey = ClientSaveData.LoadGoldenKey().ToString();

        // 광물(마력진 에너지)
        serializeData.soulStone = ClientSaveData.LoadSoulStone().ToString();

        // 대장장이
        serializeData.hammer = ClientSaveData.LoadHammer().ToString();
        serializeData.sword = ClientSaveData.LoadSword().ToString();
        serializeData.bow = ClientSaveData.LoadBow().ToString();
        serializeData.wand = ClientSaveData.LoadWand().ToString();

        // 부활권(행운의 탈출구)
        serializeData.reviveTicket = ClientSaveData.LoadReviveTicket();

        // 광고스킵관련
        serializeData.ADSkipTicket = ClientSaveData.LoadADSkipTicket();

        // 환생 횟수
        serializeData.reincarnationCount = ClientSaveData.LoadReincarnationCount();

        // 펫 인벤종류
        serializeData.petInventorySlotPurchasedCount = ClientSaveData.PetInventorySlotPurchasedCount();

        // 트레져 인벤종류
        serializeData.treasureInventorySlotPurchasedCount = ClientSaveData.TreasureInventorySlotPurchasedCount();

        // 자유보상아이템(무료보상 dailyitem?)
        serializeData.lastCollectionRewardGainedTime = ClientSaveData.LoadLastCollectionRewardGainedTime();

        // 미션갱신 정보
        serializeData.dailyMissionInfoList = ClientSaveData.LoadDailyMissionInfoList();

        // 마지막 플레이 시간
        serializeData.lastRunTime = ClientSaveData.LoadLastRunTime();

        // 펫 상점정보
        serializeData.petStoreInfo = ClientSaveData.LoadPetStoreInfo();

        // 트레져 상점 정보
        serializeData.treasureStoreInfo = ClientSaveData.LoadTreasureStoreInfo();

        // 젬 -> 코인 상점정보 (golddata)
        serializeData.normalStoreInfo = ClientSaveData.LoadNormalStoreInfo();

        // 젬 -> 부활권 정보 (ticketdata)
        serializeData.itemStoreInfo = ClientSaveData.LoadItemStoreInfo();

        // 버프상점 정보
        serializeData.buffStoreInfo = ClientSaveData.LoadBuffStoreInfo();

        // 크리스탈 상점정보 (젬으로 구매하는 상품) -> 캐시진열장
        serializeData.crystalStoreInfo = ClientSaveData.LoadCrystalStoreInfo();

        // 패키지상점 정보
        serializeData.packageStoreInfo = ClientSaveData.LoadPackageStoreInfo();

        // 보상 패시브 정보
        serializeData.rewardPassiveInfoList = ClientSaveData.LoadRewardPassiveInfoList();

        // 우편 정보
        serializeData.postInfoList = ClientSaveData.LoadPostInfoList();

        // 출석 정보
        serializeData.attendanceInfoList = ClientSaveData.LoadAttendanceInfoList();

        // 일일 패키지
        serializeData.dailyPackageContentList = ClientSaveData.LoadDailyPackageContentList();

        // 특수 던전 층수
        serializeData.specialDungeonclearStage = new Dictionary<DungeonType, int>();

        // 펫 컬렉션 정보
        serializeData.petCollectionInfoList = ClientSaveData.LoadPetCollectionInfoList();

        // Filled after the pet collection assignment, but into the dictionary created just before
        // it, so the clear stages end up in the body the same way as in the other versions.
        foreach (DungeonType each in Enum.GetValues(typeof(DungeonType)))
        {
            if (each == DungeonType.kInvalid)
                continue;

            serializeData.specialDungeonclearStage.Add(each, ClientSaveData.LoadSpecialDungeonClearStage(each));
        }


        // 던전 입장권
        serializeData.dungeonTicketInfo = new Dictionary<DungeonType, DSClientData.DungeonTicketInfo>();
        // Tickets skip kInvalid and the three weapon dungeons, matching the set removed in
        // ChangeSeason1DataToSeason2Data.
        foreach (DungeonType each in Enum.GetValues(typeof(DungeonType)))
        {
            if (each == DungeonType.kInvalid
                || each == DungeonType.kSword
                || each == DungeonType.kBow
                || each == DungeonType.kWand)
            {
                continue;
            }

            serializeData.dungeonTicketInfo.Add(each, ClientSaveData.LoadDungeonTicketInfo(each, (int)UserManager.Instance.GetTicketMaxCount(each)));
        }

        // 튜토리얼 정보(clear한 id중 list)
        serializeData.clearTutorialIds = new List<int>();

        // Cleared tutorials are limited to ids in the tutorial table.
        foreach (int eachId in LogicDataManager.Instance.TutorialDataStorage.TutorialDataDict.Keys)
        {
            if (ClientSaveData.CheckTutorial(eachId) == true)
            {
                serializeData.clearTutorialIds.Add(eachId);
            }
        }

        // 미션카운트(업적관련 카운트종류)
        serializeData.missionCount = new Dictionary<MissionGoalType, string>();
        // One decimal string per goal type.
        foreach (MissionGoalType each in Enum.GetValues(typeof(MissionGoalType)))
        {
            serializeData.missionCount.Add(each, ClientSaveData.LoadMissionCount(each).ToString());
        }

        // 구입한 미션ID
        serializeData.receiveRewardAchievementIds = new List<int>();

        // Received mission rewards are limited to ids in the mission table.
        foreach (int eachId in LogicDataManager.Instance.MissionDataStorage.MissionDataDict.Keys)
        {
            if (ClientSaveData.CheckMissionRewardReceived(eachId) == true)
            {
                serializeData.receiveRewardAchievementIds.Add(eachId);
            }
        }

        // 풀려있는 특성정보
        serializeData.forceEnableCharacterPassiveIds = new List<int>();

        // Enabled passives are collected per character group; every character's passive_group must
        // exist in PassiveGroupDataDict or the indexer throws.
        foreach (CharacterData eachChar in LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict.Values)
        {
            List<PassiveGroupData> passiveGroupList = LogicDataManager.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[eachChar.passive_group];

            for (int i = 0; i < passiveGroupList.Count; ++i)
            {
                if (ClientSaveData.CheckEnableCharacterSkill(passiveGroupList[i].passive_id) == true)
                {
                    serializeData.forceEnableCharacterPassiveIds.Add(passiveGroupList[i].passive_id);
                }
            }
        }

        // 랭킹 보상
        serializeData.rankingRewardInfoList = ClientSaveData.LoadStageRankingRewardInfoList();

        return serializeData;
    }

    #region OverlayDataVerMethod
    /// <summary>
    /// ClientDataPacket을 기반으로 버전에 맞게 값을 재설정 해주는 부분이다.
    /// 이 데이터 버전별로 현재 값을 기반으로 설정해주는 부분이다.
    /// </summary>
    /// <param name="packetString"></param>
    public static void OverlayClientDataPacket(string packetString)
    {
        // Expects a non-empty packet string whose version is 1 to 5. Order matters: the packet is
        // decoded, the body deserialized by its version's converter, saveClientDataVersion writes
        // the fields every version shares, and only then the overlay runs, because overlays 1 to 3
        // reset much of what was just written and overlays 4 and 5 add fields the common step does
        // not handle. Example: a version 3 packet uses index 2, ConvertClientData_3 and
        // overlayClientDataPacket_3.
        Debug.Log("OverlayClientDataPacket");

        // 클라이언트 데이터 => 버전 정보, 가독가능한 문자열 데이터
        ClientDataPacket cdp = ConvertClientDataPacket(packetString);

        // 0부터 시작
        int index = cdp.version - 1;

        // 버전에 해당하는 데이터 데이터 타입에 맞게 사용
        ClientData deData = m_dataVersionconverter[index].Invoke(cdp.data);

        // 요기자리에 로컬에 저장
        saveClientDataVersion(deData);
        // 데이터 옵져브
        m_dataVersionOverlay[index].Invoke(deData);

    }

    /// <summary>
    /// 문자열 데이터를 ClientDataPacket으로 변환
    /// </summary>
    /// <param name="dataString"></param>
    /// <returns></returns>
    public static ClientDataPacket ConvertClientDataPacket(string dataString)
    {
        // Null or empty input returns null. Otherwise the text is Base64-decoded and deserialized
        // with the shared formatter, the as-cast gives null if the stream holds another type, and
        // Convert.FromBase64String throws FormatException on text that is not Base64.
        if (string.IsNullOrEmpty(dataString)) return null;

        MemoryStream serializeStream = new MemoryStream(Convert.FromBase64String(dataString));

        return bf.Deserialize(serializeStream) as ClientDataPacket;

    }

    /// <summary>
    /// Client1 데이터 타입 변수에 바이너리 시리얼에성 저장된 변수를 할당
    /// </summary>
    /// <param name="dataString"></param>
    /// <returns></returns>
    public static ClientData ConvertClientData_1(string dataString)
    {
        // Version 1 body: decoded like the packet and returned as the base ClientData, which is
        // all saveClientDataVersion and overlayClientDataPacket_1 read.
        Debug.Log("ConvertClientData_1");

        if (string.IsNullOrEmpty(dataString)) return null;

        MemoryStream serializeStream = new MemoryStream(Convert.FromBase64String(dataString));

        return bf.Deserialize(serializeStream) as ClientData;

    }

    /// <summary>
    /// Client2 데이터 타입 변수에 바이너리 시리얼에성 저장된 변수를 할당
    /// </summary>
    /// <param name="dataString"></param>
    /// <returns></returns>
    public static ClientData ConvertClientData_2(string dataString)
    {
        // Returns null for empty input or for a body that is neither ClientData2 nor a subclass of
        // it.
        Debug.Log("ConvertClientData_2");

        if (string.IsNullOrEmpty(dataString)) return null;

        MemoryStream serializeStream = new MemoryStream(Convert.FromBase64String(dataString));

        return bf.Deserialize(serializeStream) as ClientData2;

    }
    /// <summary>
    /// Client3 데이터 타입 변수에 바이너리 시리얼에성 저장된 변수를 할당
    /// </summary>
    /// <param name="dataString"></param>
    /// <returns></returns>
    public static ClientData ConvertClientData_3(string dataString)
    {
        // Version 3 packets are read like version 2; overlayClientDataPacket_3 then uses only the
        // ClientData2 part.
        Debug.Log("ConvertClientData_3");

        if (string.IsNullOrEmpty(dataString)) return null;

        MemoryStream serializeStream = new MemoryStream(Convert.FromBase64String(dataString));

        return bf.Deserialize(serializeStream) as ClientData2;

    }

    public static ClientData ConvertClientData_4(string dataString)
    {
        // The ClientData2 filter does not change the object's runtime type: a deserialized
        // ClientData3 or ClientData4 comes back as that same object, which lets
        // overlayClientDataPacket_4 cast it to ClientData3.
        Debug.Log("ConvertClientData_4");

        if (string.IsNullOrEmpty(dataString)) return null;

        MemoryStream serializeStream = new MemoryStream(Convert.FromBase64String(dataString));

        return bf.Deserialize(serializeStream) as ClientData2;

    }

    public static ClientData ConvertClientData_5(string dataString)
    {
        // Version 5 packets carry the ClientData4 body from generateClientData4; it passes the
        // ClientData2 filter and overlayClientDataPacket_5 casts it back to ClientData4.
        Debug.Log("ConvertClientData_5");

        if (string.IsNullOrEmpty(dataString)) return null;

        MemoryStream serializeStream = new MemoryStream(Convert.FromBase64String(dataString));

        return bf.Deserialize(serializeStream) as ClientData2;

    }
    /// <summary>
    /// 1버전 적용해야할 데이터 목록들
    /// </summary>
    /// <param name="clientData"></param>
    private static void overlayClientDataPacket_1(ClientData clientData)
    {
        // A version 1 body has nothing beyond the common fields, so the only step after
        // saveClientDataVersion is the season conversion, which works from the values just saved
        // and resets most of them.
        Debug.Log("overlayClientDataPacket_1");

        // 시즌 초기화
        ChangeSeason1DataToSeason2Data();
    }

    private static void overlayClientDataPacket_2(ClientData clientData)
    {
        Debug.Log("overlayClientDataPacket_2");

        // Like overlay 1, but the version 2 ranking reward list is written first; the season
        // conversion that follows includes RemoveStageRankingRewardInfoList among its resets.
        ClientData2 newData = clientData as ClientData2;

        // 랭킹 보상 정보 저장
        ClientSaveData.SaveStageRankingRewardInfoList(newData.rankingRewardInfoList);

        // 시즌 초기화
        ChangeSeason1DataToSeason2Data();
    }

    private static void overlayClientDataPacket_3(ClientData clientData)
    {
        Debug.Log("overlayClientDataPacket_3");

        // Version 3 bodies are handled exactly like version 2: only the ClientData2 part is read
        // here, so the growth lists and season flag a version 3 body carries are not saved by this
        // step.
        ClientData2 newData = clientData as ClientData2;

        // 랭킹 보상 정보 저장
        ClientSaveData.SaveStageRankingRewardInfoList(newData.rankingRewardInfoList);

        // 시즌 초기화
        ChangeSeason1DataToSeason2Data();
    }
    private static void overlayClientDataPacket_4(ClientData clientData)
    {
        Debug.Log("overlayClientDataPacket_4");

        // No season conversion here; the growth lists are saved on top of the old-style pet and
        // character lists that saveClientDataVersion has just written.
        ClientData3 newData = clientData as ClientData3;

        // 시즌1 보상 저장
        if(newData.checkSeason1Reward)
        {
            ClientSaveData.SaveSeason1RewardFlag();
        }

        // 랭킹 보상 정보 저장
        ClientSaveData.SaveStageRankingRewardInfoList(newData.rankingRewardInfoList);

        // 펫 정보 저장
        ClientSaveData.SavePetGrowthInfoList(newData.petGrowthInfoList);

        // 캐릭터 정보 저장
        ClientSaveData.SaveCharacterGrowthInfoList(newData.characterGrowthInfoList);
    }
    private static void overlayClientDataPacket_5(ClientData clientData)
    {
        Debug.Log("overlayClientDataPacket_5");

        // Newest restore path: everything overlay 4 saves, plus the pet collection that only the
        // ClientData4 shape carries.
        ClientData4 newData = clientData as ClientData4;

        // 시즌1 보상 저장
        if (newData.checkSeason1Reward)
        {
            ClientSaveData.SaveSeason1RewardFlag();
        }

        // 랭킹 보상 정보 저장
        ClientSaveData.SaveStageRankingRewardInfoList(newData.rankingRewardInfoList);

        // 펫 정보 저장
        ClientSaveData.SavePetGrowthInfoList(newData.petGrowthInfoList);

        // 캐릭터 정보 저장
        ClientSaveData.SaveCharacterGrowthInfoList(newData.characterGrowthInfoList);

        // 펫 컬렉션 저장
        ClientSaveData.SavePetCollectionInfoList(newData.petCollectionInfoList);
    }

    /// <summary>
    /// 실제 로컬에 저장되어 있는 값에 적용해준다.
    /// - 이 부분감이 시즌1 => 시즌2 => 시즌3 ... 이런식으로 바뀔때 사용하게 될것 같다.
    /// </summary>
    /// <param name="data"></param>
    private static void saveClientDataVersion(ClientData data)
    {
        // 유저약관 체크
        if(data.useragreeterms)
        {
            // The terms flag is only ever set, never cleared, by a restore. The fields below are
            // saved in the order the generate methods collect them.
            ClientSaveData.SaveUserAgreeTermsFlag();
        }

        // 캐릭터 소지 정보
        ClientSaveData.SavePlayerPartyData(data.partyData);

        // 펫 정보
        ClientSaveData.SavePetInfoList(data.petInfoList);

        // 펫 고유 ID
        ClientSaveData.SetLastPetInstanceId(data.lastPetInstanceId);

        // 캐릭터 고유 ID
        ClientSaveData.SetLastHeroInstanceId(data.lastHeroInstanceId);

        // 캐릭터 정보
        ClientSaveData.SaveCharacterInfoList(data.characterInfoList);

        // 트레져 정보
        ClientSaveData.SaveTreasureInfoList(data.treasureInfoList);

        // 사용중인 캐릭터 아이디
        ClientSaveData.SaveCurrentCharacter(data.currentCharacter != 0 ? data.currentCharacter : GameConstant.CharacterStartId);

        // 현재 일반 단계(스테이지)
        ClientSaveData.SaveCurrentNormalDungeonLevel(data.currentNormalDungeonLevel);

        // 마지막으로 도달한 일반 라운드(스테이지)
        ClientSaveData.SaveLastNormalDungeonLevel(data.lastNormalDungeonLevel);

        // 토탈 코인
        ClientSaveData.SaveGold(new BigInteger(data.gold, 10));

        // 토탈 젬
        ClientSaveData.SaveCrystal(new BigInteger(data.crystal, 10));

        // 골든 트로피
        ClientSaveData.SaveGoldenKey(new BigInteger(data.goldenKey, 10));

        // 광물(마력진 에너지)
        ClientSaveData.SaveSoulStone(new BigInteger(data.soulStone, 10));

        // 대장장이
        ClientSaveData.SaveHammer(new BigInteger(data.hammer, 10));
        // Like the gold, crystal, golden key, soul stone and hammer values above, the weapon
        // currencies arrive as decimal strings and are parsed with radix 10; each string must hold
        // a decimal number for the parse.
        ClientSaveData.SaveSword(new BigInteger(data.sword, 10));
        ClientSaveData.SaveBow(new BigInteger(data.bow, 10));
        ClientSaveData.SaveWand(new BigInteger(data.wand, 10));

        // 부활권(행운의 탈출구)
        ClientSaveData.SaveReviveTicket(data.reviveTicket);

        // 광고스킵관련
        ClientSaveData.SaveADSkipTicket(data.ADSkipTicket);

        // 환생 횟수
        ClientSaveData.SaveReincarnationCount(data.reincarnationCount);

        // 펫 인벤종류
        ClientSaveData.SetPetInventorySlotPurchasedCount(data.petInventorySlotPurchasedCount);

        // 트레져 인벤종류
        ClientSaveData.SetTreasureInventorySlotPurchasedCount(data.treasureInventorySlotPurchasedCount);

        // 자유보상아이템(무료보상 dailyitem?)
        ClientSaveData.SaveLastCollectionRewardGainedTime(data.lastCollectionRewardGainedTime);

        // 미션갱신 정보
        ClientSaveData.SaveDailyMissionInfoList(data.dailyMissionInfoList);

        // 마지막 플레이 시간
        ClientSaveData.SaveLastRunTime(data.lastRunTime);

        // 펫 상점정보
        ClientSaveData.SavePetStoreInfo(data.petStoreInfo);

        // 트레져 상점 정보
        ClientSaveData.SaveTreasureStoreInfo(data.treasureStoreInfo);

        // 젬 -> 코인 상점정보 (golddata)
        ClientSaveData.SaveNormalStoreInfo(data.normalStoreInfo);

        // 젬 -> 부활권 정보 (ticketdata)
        ClientSaveData.SaveItemStoreInfo(data.itemStoreInfo);

        // 버프상점 정보
        ClientSaveData.SaveBuffStoreInfo(data.buffStoreInfo);

        // 크리스탈 상점정보 (젬으로 구매하는 상품) -> 캐시진열장
        ClientSaveData.SaveCrystalStoreInfo(data.crystalStoreInfo);

        // 패키지상점 정보
        ClientSaveData.SavePackageStoreInfo(data.packageStoreInfo);

        // 보상 패시브 정보
        ClientSaveData.SaveRewardPassiveInfoList(data.rewardPassiveInfoList);

        // 우편 정보
        ClientSaveData.SavePostInfoList(data.postInfoList);

        // 출석 정보
        ClientSaveData.SaveAttendanceInfoList(data.attendanceInfoList);

        // 일일 패키지
        ClientSaveData.SaveDailyPackageContentList(data.dailyPackageContentList);

        // 특수 던전 층수
        foreach(KeyValuePair<DungeonType, int> each in data.specialDungeonclearStage)
        {
            // Only dungeon types present in the body are written; a locally stored clear stage for
            // a type missing from the body is left as it was.
            ClientSaveData.SaveSpecialDungeonClearStage(each.Key, each.Value);
        }
        // 던전 입장권
        foreach (KeyValuePair<DungeonType, DSClientData.DungeonTicketInfo> each in data.dungeonTicketInfo)
        {
            // Tickets are written per key in the body, so the weapon dungeons the generate methods
            // skip are not touched.
            ClientSaveData.SaveDungeonTicketInfo(each.Key, each.Value);
        }

        // 튜토리얼 정보(clear한 id중 list)
        for(int i = 0; i< data.clearTutorialIds.Count; ++i)
        {
            // Each listed tutorial id is marked cleared; ids absent from the list are not touched
            // here.
            ClientSaveData.SaveTutorial(data.clearTutorialIds[i]);
        }

        // 미션카운트(업적관련 카운트종류)
        foreach (KeyValuePair<MissionGoalType, string> each in data.missionCount)
        {
            // Mission counts use the same decimal BigInteger parse as the currencies.
            ClientSaveData.SaveMissionCount(each.Key, new BigInteger(each.Value, 10));
        }

        // 구입한 미션ID
        for (int i = 0; i < data.receiveRewardAchievementIds.Count; ++i)
        {
            // Each listed reward id is marked received; nothing is unmarked.
            ClientSaveData.SaveMissionRewardReceived(data.receiveRewardAchievementIds[i]);
        }

        // 풀려있는 특성
        for (int i = 0; i<data.forceEnableCharacterPassiveIds.Count; ++i)
        {
            // Each listed passive id is marked enabled, so the enabled set can only grow through a
            // restore.
            ClientSaveData.SaveEnableCharacterSkill(data.forceEnableCharacterPassiveIds[i]);
        }

    }

    /// <summary>
    /// 버전별로 데이터를 컨버팅해줍니다.
    ///  1버전에서 2버전으로 변경 => before = 1 after = 2
    ///  
    /// 2버전에서 3버전으로 변경 => before = 2 afater = 3
    /// 
    /// 3버전에서 4버전으로 변경 => before = 3 afater = 4
    /// 
    /// </summary>
    /// <param name="before"></param>
    /// <param name="after"></param>
    public static void ConvertDataVersion(int before, int after)
    {
        // Runs each upgrade step from before up to but not including after, step i using
        // m_dataVersionConverters[i - 1]. Example: before = 2 and after = 5 run convert_2To3,
        // convert_3To4 and convert_4To5; before >= after runs nothing.
        for(int i = before; i< after; ++i)
        {
            // Version 0 has no step of its own; skipping it lets a call start at 0 and still run
            // convert_1To2 for i = 1.
            if(i <= 0)
                continue;

            // Only four steps exist, so i of 5 or more is skipped, and an after above 5 runs the
            // available steps without throwing.
            if (i - 1 >= m_dataVersionConverters.Length)
                continue;

            m_dataVersionConverters[i - 1].Invoke();
        }
    }

    /// <summary>
    /// 1버전을 2버전으로 변경
    /// </summary>
    private static void convert_1To2()
    {
        // Logs only; no stored data changes from version 1 to 2.
        Debug.Log("convert_1To2");
    }

    /// <summary>
    /// 2버전을 3버전으로 변경
    /// </summary>
    private static void convert_2To3()
    {
        // Logs only; no stored data changes from version 2 to 3.
        Debug.Log("convert_2To3");
    }
    /// <summary>
    /// 3버전을 4버전으로 변경
    /// </summary>
    private static void convert_3To4()
    {
        Debug.Log("convert_3To4");

        // The only data-changing upgrade: local data moved past version 3 goes through the same
        // season conversion as restored packets of versions 1 to 3.
        ChangeSeason1DataToSeason2Data();
    }

    /// <summary>
    /// 4버전을 5버전으로 변경
    /// </summary>
    private static void convert_4To5()
    {
        // Logs only; version 4 to 5 needs no stored-data change in this method.
        Debug.Log("convert_4To5");

        
    }

    /// <summary>
    /// 시즌1 데이터를 2로 변경
    /// </summary>
    public static void ChangeSeason1DataToSeason2Data()
    {
        // Resets season 1 progress first, then compensates: reward passives are remapped, pets are
        // rebuilt at level 1 with new instance ids, treasures are removed, and golden keys and
        // crystals derived from them are mailed. Crystals, revive tickets and ad skip tickets are
        // not among the resets.
        Debug.LogError("ChangeSeason1DataToSeason2Data");
        // 시즌1의 정보 초기화
        ClientSaveData.RemoveCharacterGrowthInfoList();                 // 캐릭터 정보
        ClientSaveData.CheckUserAgreeTerms();                           // 약관 확인
        ClientSaveData.RemovePlayerPartyData();                         // 캐릭터
        // Both instance id counters are zeroed; the pet counter is read again further down through
        // GetNextPetInstanceId and then set past the last rebuilt pet.
        ClientSaveData.SetLastPetInstanceId(0);                 // 펫 인스턴스id
        ClientSaveData.SetLastHeroInstanceId(0);                // 캐릭터 인스턴스id
        ClientSaveData.RemoveCharacterInfoList();                       // 캐릭터 정보리스트
        // Current and last normal dungeon levels both restart at 1, not 0.
        ClientSaveData.SaveCurrentNormalDungeonLevel(1);           // 현재 시즌 저장층수
        ClientSaveData.SaveLastNormalDungeonLevel(1);              // 마지막 플레이한던전
        // Gold, golden keys, soul stones and the smithing currencies are written as explicit zeros
        // rather than removed.
        ClientSaveData.SaveGold(0);                                   // 재화 골드
        ClientSaveData.SaveGoldenKey(0);                              // 재화 골든키
        ClientSaveData.SaveSoulStone(0);                              // 재화 crafting
        ClientSaveData.SaveHammer(0);                                 // 재화 hammer
        ClientSaveData.SaveSword(0);                                  // 재화 sword
        ClientSaveData.SaveBow(0);                                    // 재화 bow
        ClientSaveData.SaveWand(0);                                   // 재화 wand
        ClientSaveData.SaveReincarnationCount(0);                     // 재환생
        ClientSaveData.RemoveLastCollectionRewardGainedTime();            // 일일 보상겟을 눌른 마지막시간이
        ClientSaveData.RemoveDailyMissionInfoList();                      // 미션갱신리스트 UserManager
        ClientSaveData.RemoveLastRunTime();                               // 시간의 물약에 썻는지 안썻는지
        ClientSaveData.RemovePetStoreInfo();                              // 펫상점
        ClientSaveData.RemoveTreasureStoreInfo();                         // 트레져상점
        ClientSaveData.RemoveNormalStoreInfo();                           // 기본상점
        ClientSaveData.RemoveItemStoreInfo();                             // 부활권구매
        ClientSaveData.RemoveBuffStoreInfo();                             // 버프상점
        ClientSaveData.RemoveCrystalStoreInfo();                          // 젬상점
        ClientSaveData.RemovePackageStoreInfo();                          // 패키지상점
        // The post list is removed here and loaded again below to receive the compensation mail.
        ClientSaveData.RemovePostInfoList();                              // 우편정보
        ClientSaveData.RemoveAttendanceInfoList();                        // 출석부

        // Special dungeon clear stages are removed for every type except kInvalid, the same set
        // the generate methods export.
        foreach (DungeonType each in Enum.GetValues(typeof(DungeonType)))
        {
            if (each == DungeonType.kInvalid)
                continue;
            ClientSaveData.RemoveSpecialDungeonClearStage(each);
        }

        // Tickets are removed for the same set the generate methods export: everything except
        // kInvalid and the three weapon dungeons.
        foreach (DungeonType each in Enum.GetValues(typeof(DungeonType)))
        {
            if (each == DungeonType.kInvalid
                || each == DungeonType.kSword
                || each == DungeonType.kBow
                || each == DungeonType.kWand)
            {
                continue;
            }

            ClientSaveData.RemoveDungeonTicketInfo(each);
        }

        // Mission counts are removed for every goal type; received mission rewards, cleared
        // tutorials and enabled passives are not touched by this method.
        foreach (MissionGoalType each in Enum.GetValues(typeof(MissionGoalType)))
        {
            ClientSaveData.RemoveMissionCount(each);
        }

        ClientSaveData.RemoveStageRankingRewardInfoList();


        // 횃불에 떨어지는 패시브(id가 변경됩니다)
        DSClientData.RewardPassiveInfoList newList = new DSClientData.RewardPassiveInfoList();
        // Each stored reward passive is checked against rewardTargetPassiveIds. A match copies
        // expiry, level, target type and the useExpiredTime flag under the season 2 id at the same
        // index, then stops searching, and a passive with no match is left out of the new list.
        DSClientData.RewardPassiveInfoList pastRewardPassiveInfoList = ClientSaveData.LoadRewardPassiveInfoList();

        for (int i = 0; i < pastRewardPassiveInfoList.rewardPassiveInfoList.Count; ++i)
        {
            for(int j = 0; j < rewardTargetPassiveIds.Length; ++j)
            {
                if(pastRewardPassiveInfoList.rewardPassiveInfoList[i].passiveId == rewardTargetPassiveIds[j])
                {
                    DSClientData.RewardPassiveInfo newPassive = new DSClientData.RewardPassiveInfo();
                    newPassive.expiredTime = pastRewardPassiveInfoList.rewardPassiveInfoList[i].expiredTime;
                    newPassive.passiveLevel = pastRewardPassiveInfoList.rewardPassiveInfoList[i].passiveLevel;
                    newPassive.passiveId = rewardSeason2PassiveIds[j];
                    newPassive.passiveTargetType = pastRewardPassiveInfoList.rewardPassiveInfoList[i].passiveTargetType;
                    newPassive.useExpiredTime = pastRewardPassiveInfoList.rewardPassiveInfoList[i].useExpiredTime;
                    newList.rewardPassiveInfoList.Add(newPassive);

                    break;
                }
            }
        }

        // The old list is removed before the rebuilt one is saved, so only remapped passives
        // remain.
        ClientSaveData.RemoveRewardPassiveInfoList();
        ClientSaveData.SaveRewardPassiveInfoList(newList);

        // 보상 지급
        BigInteger seasonSecretCoin = new BigInteger(0);             // 펫 레벨에 따라 골든키로 계산되서 들어감
        // Three totals are gathered below: seasonSecretCoin from pet levels, seasonGoldenKey from
        // treasure levels, and seasonCrystal at 500 per treasure. Both BigInteger totals are paid
        // out as golden keys, in separate mails.
        BigInteger seasonGoldenKey = new BigInteger(0);              // 골든키로 치환해서 계산되서 들어감
        int seasonCrystal = 0;                                  // 젬으로 치환해서 계산되서 들어감

        int reviveTicketCount = ClientSaveData.LoadReviveTicket();
        int removeAD = ClientSaveData.LoadADSkipTicket();
        DSClientData.PetInfoList petInfoList = ClientSaveData.LoadPetInfoList(true);
        DSClientData.PetGrowthInfoList petGrowthInfoList = new DSClientData.PetGrowthInfoList();
        ulong petInstanceId = 0;

        // An instance id is drawn only when there is at least one pet; with no pets the counter
        // stays 0 and is stored as 0 below.
        if (petInfoList.petInfoList.Count > 0)
        {
            petInstanceId = ClientSaveData.GetNextPetInstanceId();
        }

        for (int i = 0; i < petInfoList.petInfoList.Count; ++i)
        {
            DSClientData.PetInfo oldData = petInfoList.petInfoList[i];

            // 펫 지급
            DSClientData.PetGrowthInfo newData = new DSClientData.PetGrowthInfo();
            // Ids rise by one per pet from the first value drawn: first id 10 and three pets give
            // ids 10, 11 and 12, and the counter stored afterwards is 13.
            newData.instanceId = petInstanceId++;
            newData.dataId = oldData.dataId;
            newData.grade = oldData.grade;
            newData.awaken = 0;
            // Growth resets to level 1 with awaken and stat level 0, while data id, grade, count
            // and revive time carry over from the old pet.
            newData.petLevel = 1;
            newData.statLevel = 0;
            newData.count = oldData.count;
            newData.reviveTime = oldData.reviveTime;
            petGrowthInfoList.petInfoList.Add(newData);

            //pet별 골든키 제공량 계산
            if (oldData.petLevel <= 75)
            {
                // Bands are tested in ascending order, so each pet lands in the first band whose
                // upper bound it does not exceed; a level 0 pet adds 0 * 150 = 0.
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_75);
            }
            else if (oldData.petLevel <= 150)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_150);
            }
            else if (oldData.petLevel <= 225)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_225);
            }
            else if (oldData.petLevel <= 300)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_300);
            }
            else if (oldData.petLevel <= 375)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_375);
            }
            else if (oldData.petLevel <= 450)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_450);
            }
            else if (oldData.petLevel <= 525)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_525);
            }
            else if (oldData.petLevel <= 600)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_600);
            }
            else if (oldData.petLevel <= 675)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_675);
            }
            else if (oldData.petLevel <= 750)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_750);
            }
            else if (oldData.petLevel <= 825)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_825);
            }
            else if (oldData.petLevel <= 900)
            {
                seasonSecretCoin += (oldData.petLevel * goldenKeyRewardFromPetLevel_900);
            }
        }

        // Stores one past the last id handed out, or 0 when there were no pets.
        ClientSaveData.SetLastPetInstanceId(petInstanceId);

        // 펫 정보 지급
        ClientSaveData.SavePetGrowthInfoList(petGrowthInfoList);

        // Treasures are read only for their rewards and removed after the loop; none carry over
        // into season 2.
        DSClientData.TreasureInfoList treasureInfoList = ClientSaveData.LoadTreasureInfoList(true);

        for (int i = 0; i < treasureInfoList.treasureInfoList.Count; ++i)
        {
            // 트레져 젬 수량 계산
            seasonCrystal += crystalRewardTreasure;

            // The treasure's passiveLevel doubles as the index into the golden key table.
            int level = treasureInfoList.treasureInfoList[i].passiveLevel;

            // 트레져 골든키 수량 계산(레벨에 따라 제공량이 다름)
            if(level > 0 && level <= goldenKeyRewardTreasureLevel.Length)
            {
                // Level L pays goldenKeyRewardTreasureLevel[L - 1]; levels outside 1 to 10 pay no
                // golden keys but still count for crystals. Example: treasures at levels 3 and 10
                // give 300000 + 17000000 = 17300000 golden keys and 2 * 500 = 1000 crystals.
                seasonGoldenKey += goldenKeyRewardTreasureLevel[level - 1];
            }
        }

        // Removed only after every treasure has been counted.
        ClientSaveData.RemoveTreasureInfoList();

        // 공통 보상 우편으로 지급
        if (seasonSecretCoin > (BigInteger)0 ||
            seasonGoldenKey > (BigInteger)0 ||
            seasonCrystal > 0)
        {
            // Mail is added only when at least one total is positive, and each total gets its own
            // mail only if it is positive. The list is loaded at this point, after
            // RemovePostInfoList above.
            DSClientData.PostInfoList postInfoList = ClientSaveData.LoadPostInfoList();
            if(seasonSecretCoin > (BigInteger)0)
            {
                DSClientData.PostInfo goldRewardPost = new DSClientData.PostInfo();
                goldRewardPost.titleUseStringKey = true;
                // The pet-level compensation uses the mail2 text keys and is paid as golden keys
                // (kGoldenKey).
                goldRewardPost.titleKey = "update_reward_mail2_name";
                goldRewardPost.messageUseStringKey = true;
                goldRewardPost.messageKey = "update_reward_mail2_desc";

                // DateTime.MaxValue as expiry keeps this mail from ever expiring by date.
                goldRewardPost.expiredTime = DateTime.MaxValue;

                DSClientData.PostRewardInfo goldRewardPostInfo = new DSClientData.PostRewardInfo();
                goldRewardPostInfo.costType = (int)CostType.kGoldenKey;
                // Double.Parse of the BigInteger's decimal string turns the arbitrary-size total
                // into the double amount field.
                goldRewardPostInfo.amount = Double.Parse(seasonSecretCoin.ToString());
                goldRewardPostInfo.id = 0;
                goldRewardPost.rewardInfo = goldRewardPostInfo;

                postInfoList.postInfoList.Add(goldRewardPost);
            }

            if (seasonCrystal > 0)
            {
                DSClientData.PostInfo crystalRewardPost = new DSClientData.PostInfo();
                crystalRewardPost.titleUseStringKey = true;
                // Crystal compensation uses the mail3 text keys.
                crystalRewardPost.titleKey = "update_reward_mail3_name";
                crystalRewardPost.messageUseStringKey = true;
                crystalRewardPost.messageKey = "update_reward_mail3_desc";
                crystalRewardPost.expiredTime = DateTime.MaxValue;

                DSClientData.PostRewardInfo crystalRewardPostInfo = new DSClientData.PostRewardInfo();
                crystalRewardPostInfo.costType = (int)CostType.kCrystal;
                // The int crystal total is assigned directly, with no string conversion.
                crystalRewardPostInfo.amount = seasonCrystal;
                crystalRewardPostInfo.id = 0;
                crystalRewardPost.rewardInfo = crystalRewardPostInfo;

                postInfoList.postInfoList.Add(crystalRewardPost);
            }

            if(seasonGoldenKey > (BigInteger)0)
            {
                DSClientData.PostInfo goldRewardPost = new DSClientData.PostInfo();
                goldRewardPost.titleUseStringKey = true;
                // Treasure-level golden keys use the mail4 keys, separate from the pet-level
                // golden key mail.
                goldRewardPost.titleKey = "update_reward_mail4_name";
                goldRewardPost.messageUseStringKey = true;
                goldRewardPost.messageKey = "update_reward_mail4_desc";

                goldRewardPost.expiredTime = DateTime.MaxValue;

                DSClientData.PostRewardInfo goldRewardPostInfo = new DSClientData.PostRewardInfo();
                goldRewardPostInfo.costType = (int)CostType.kGoldenKey;
                goldRewardPostInfo.amount = Double.Parse(seasonGoldenKey.ToString());
                goldRewardPostInfo.id = 0;
                goldRewardPost.rewardInfo = goldRewardPostInfo;

                postInfoList.postInfoList.Add(goldRewardPost);
            }
            

            // Saved once, after all qualifying mails are appended. The season 1 reward information
            // save that follows runs whether or not any mail was added.
            ClientSaveData.SavePostInfoList(postInfoList);
        }
        // 보상(젬, 골드, 우편) 여부 저장
        ClientSaveData.SaveSeason1RewardInformation();
    }


    #endregion
}
