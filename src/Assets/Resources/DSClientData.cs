/*
 * Holds a player's saved client state in one serializable class: party, pets, characters,
 * treasures, equipment, currencies, dungeon progress, store states, missions, mail, attendance and
 * tutorial progress. The class has only public fields and no logic, so code that loads or saves it
 * reads and writes these fields directly.
 */
using System.Collections.Generic;
using System;
using ProtoBuf;

[Serializable]
public class ClientData
{
    public bool useragreeterms;
    public PlayerPartyData partyData;
    public DSClientData.PetInfoList petInfoList;
    public ulong lastPetInstanceId;
    public ulong lastHeroInstanceId;
    public DSClientData.CharacterInfoList characterInfoList;
    public DSClientData.TreasureInfoList treasureInfoList;
    public int currentCharacter;
    public DSClientData.EquipmentInfo weaponInfo;
    public DSClientData.EquipmentInfo armorInfo;
    public int currentNormalDungeonLevel;
    public int lastNormalDungeonLevel;
    /// <summary>
    /// Currency amounts from gold through wand are stored as strings, so any code doing arithmetic
    /// on them has to parse them first and format the result back.
    /// </summary>
    public string gold;
    public string crystal;
    public string goldenKey;
    public string soulStone;
    public string hammer;
    public string sword;
    public string bow;
    public string wand;
    public int reviveTicket;
    public int ADSkipTicket;
    public int reincarnationCount;
    public int petInventorySlotPurchasedCount;
    public int treasureInventorySlotPurchasedCount;
    public DSClientData.LastCollectionRewardGainedTime lastCollectionRewardGainedTime;
    public DSClientData.DailyMissionInfoList dailyMissionInfoList;
    public DSClientData.LastRunTime lastRunTime;
    public DSClientData.PetStoreInfo petStoreInfo;
    public DSClientData.TreasureStoreInfo treasureStoreInfo;
    public DSClientData.NormalStoreInfo normalStoreInfo;
    public DSClientData.ItemStoreInfo itemStoreInfo;
    public DSClientData.BuffStoreInfo buffStoreInfo;
    public DSClientData.CrystalStoreInfo crystalStoreInfo;
    public DSClientData.PackageStoreInfo packageStoreInfo;
    public DSClientData.RewardPassiveInfoList rewardPassiveInfoList;
    public DSClientData.PostInfoList postInfoList;
    public DSClientData.AttendanceInfoList attendanceInfoList;
    public DSClientData.DailyPackageContentList dailyPackageContentList;
    /// <summary>
    /// Each dictionary keyed by DungeonType holds at most one entry per dungeon type; a type
    /// without an entry has no stored value, so lookups should check for the key first.
    /// </summary>
    public Dictionary<DungeonType, int> specialDungeonclearStage;
    public Dictionary<DungeonType, DSClientData.DungeonTicketInfo> dungeonTicketInfo;
    public List<int> clearTutorialIds;
    /// <summary>
    /// Mission progress per goal type is held as strings, like the currencies.
    /// </summary>
    public Dictionary<MissionGoalType, string> missionCount;
    public List<int> receiveRewardAchievementIds;
    public List<int> forceEnableCharacterPassiveIds;
}
