/*
 * Holds the player's balances, owned collections, current party and timed reward buffs, and turns
 * rewards, costs and purchases into changes to them. Each balance setter stores the value, raises
 * its change event and then persists it through ClientSaveData, so the UI and the save stay in
 * step with every assignment. Cost and reward methods dispatch on CostType into those setters,
 * mission counters and analytics logging. ChangeUserParty rebuilds the live creature group from a
 * list of instance ids. Two restartable coroutines expire reward buffs once a second and upload a
 * backup, and Initialize must run before the other members, since it creates the per-category
 * containers and loads the saved party.
 */
using UnityEngine;
using PelbeLor.Library;
using System.Collections.Generic;
using System.Linq;
using System;
using SPASUnity;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Reached as UserManager.Instance through TMonoSingleton; several methods below also call back
/// into Instance instead of this, so they assume only one live instance.
/// </summary>
public class UserManager : TMonoSingleton<UserManager> {

    public UserPet userPet;
    public UserHero userHero;
    public UserTreasure userTreasure;
    /// <summary>
    /// Shared by PlayRewardPassiveInfoList, AddRewardPassiveInfo and the expiry coroutine; it is
    /// null until PlayRewardPassiveInfoList loads it, so AddRewardPassiveInfo and the coroutine
    /// need that call to have happened first.
    /// </summary>
    public DSClientData.RewardPassiveInfoList rewardPassiveInfoList;
    public UserPost userPost;
    public OtherUserServerData userRanking;
    /// <summary>
    /// Loaded from the save by InitializeReincarnationCount; nothing in this class writes it back.
    /// </summary>
    public int reincarnationCount = 0;

    public UserPlayer userPlayer;
    public Player currentPlayer;
    /// <summary>
    /// Keyed by DungeonType; ChangeUserParty reads the previous party from it and writes the new id
    /// list back before saving.
    /// </summary>
    public PlayerPartyData playerPartyData;

    #region Currency

    #region Gold

    /// <summary>
    /// Raised with the new total after every change to gold, both from the Gold setter and from
    /// AddGoldDontSave.
    /// </summary>
    public System.Action<BigInteger> GoldChanged;
    /// <summary>
    /// Kept as a plain BigInteger, unlike the other currencies, which are kept as ObscuredString
    /// text.
    /// </summary>
    private BigInteger m_gold;
    public BigInteger Gold
    {
        get { return m_gold; }
        // Order is store, notify, save, so listeners already read the new value when they run. A
        // += on the property routes through here, so every increment is also written to the save.
        set
        {
            m_gold = value;

            if (GoldChanged != null) {
                GoldChanged(m_gold);
            }

            ClientSaveData.SaveGold(m_gold);
        }
    }

    /// <summary>
    /// Only logs a cost change to the SPAS service and changes no balance. Gold returns without
    /// logging. Crystal sends its balance and the amount as longs. Every other type sends a scaled
    /// amount string and its current balance from GetCurrentCost. The success and error callbacks
    /// are empty.
    /// </summary>
    public void ChangeCost(ConsumeCostData data)
    {
        if (data.type == CostType.kGold)
        {
            return;
        }
        else if (data.type == CostType.kCrystal)
        {
            long currentValue = 0, consumeValue = 0;
            bool succeed = false;
            // The crystal balance is converted through its decimal text. A value beyond the long
            // range fails TryParse and falls into the -1 branch below.
            succeed = long.TryParse(Crystal.ToString(), out currentValue);
            if (succeed == true)
            {
                // The "0" format rounds the double to a whole number, so a cost of 150.7 is parsed
                // as 151.
                succeed = long.TryParse(data.cost.ToString("0"), out consumeValue);
            }

            if (succeed == true)
            {
                SPASUnityManager.Instance.LogCurrency
                (
                    CommonLogic.ConvertServerLogCurrencyName(data.type),
                    currentValue,
                    consumeValue,
                    data.description,
                    data.option,
                    string.Empty,
                    () =>
                    {
                    },
                    (error) =>
                    {
                    }
                );
            }
            else
            {
                // The parse failure is still reported, with both amounts as -1 and an error note
                // in place of an empty detail string.
                SPASUnityManager.Instance.LogCurrency
                (
                    CommonLogic.ConvertServerLogCurrencyName(data.type),
                    -1,
                    -1,
                    data.description,
                    data.option,
                    "long.Parse Error",
                    () =>
                    {
                    },
                    (error) =>
                    {
                    }
                );
            }
        }
        else
        {
            SPASUnityManager.Instance.LogCustom
            (
                CommonLogic.ConvertServerLogCurrencyName(data.type),
                CommonLogic.ConvertScalingNumber(data.cost),
                data.description,
                GetCurrentCost(data.type).ToAlphabetString(),
                data.option,
                () =>
                {
                },
                (error) =>
                {
                }
            );
        }

    }

    /// <summary>
    /// Maps a CostType to the matching balance property. The two int ticket counts are widened to
    /// BigInteger, and any type without a branch, such as kPet or kTreasure, returns zero instead
    /// of failing.
    /// </summary>
    public BigInteger GetCurrentCost(CostType type)
    {
        if (type == CostType.kGold)
        {
            return UserManager.Instance.Gold;
        }
        else if (type == CostType.kGoldenKey)
        {
            return UserManager.Instance.GoldenKey;
        }
        else if (type == CostType.kSoulStone)
        {
            return UserManager.Instance.SoulStone;
        }
        else if (type == CostType.kCrystal)
        {
            return UserManager.Instance.Crystal;
        }
        else if (type == CostType.kHammer)
        {
            return UserManager.Instance.Hammer;
        }
        else if (type == CostType.kSword)
        {
            return UserManager.Instance.Sword;
        }
        else if (type == CostType.kBow)
        {
            return UserManager.Instance.Bow;
        }
        else if (type == CostType.kWand)
        {
            return UserManager.Instance.Wand;
        }
        else if (type == CostType.kReviveTicket)
        {
            return new BigInteger((long)ReviveTicket);
        }
        else if (type == CostType.kSkipADTicket)
        {
            return new BigInteger((long)ADSkipTicket);
        }

        return new BigInteger(0L);
    }
    #endregion

    #region Crystal

    public System.Action<BigInteger> CrystalChanged;
    /// <summary>
    /// Holds the crystal balance as decimal text. Each read parses it back in base 10 and each
    /// write formats it again, so a read costs a parse.
    /// </summary>
    private ObscuredString m_crystal;

    public BigInteger Crystal
    {
        get { return new BigInteger(m_crystal.ToString(), 10); }

        set
        {
            // Saves the value that was passed in rather than a re-read of the field; the text
            // round trip does not change the number.
            m_crystal = value.ToString();

            if (CrystalChanged != null)
            {
                CrystalChanged(value);
            }

            ClientSaveData.SaveCrystal(value);
        }
    }

    #endregion

    #region Key

    public System.Action<BigInteger> GoldenKeyChanged;
    /// <summary>
    /// Same text-backed storage as crystal; GoldenKey, SoulStone and the four stone balances below
    /// all use this pattern.
    /// </summary>
    private ObscuredString m_goldenKey;

    public BigInteger GoldenKey
    {
        get { return new BigInteger(m_goldenKey.ToString(), 10); }

        set
        {
            m_goldenKey = value.ToString();

            if (GoldenKeyChanged != null)
            {
                GoldenKeyChanged(value);
            }

            ClientSaveData.SaveGoldenKey(value);
        }
    }

    #endregion

    #region SoulStone

    public System.Action<BigInteger> SoulStoneChanged;
    /// <summary>
    /// The getter parses this field in base 10, so it must hold digit text before the first read;
    /// Crystal and the other text-backed balances share this requirement.
    /// </summary>
    private ObscuredString m_soulStone;
    
    public BigInteger SoulStone
    {
        get { return new BigInteger(m_soulStone.ToString(), 10); }

        set
        {
            m_soulStone = value.ToString();

            if (SoulStoneChanged != null)
            {
                SoulStoneChanged(value);
            }

            ClientSaveData.SaveSoulStone(value);
        }
    }

    #endregion

    #region Stone

    #region Hammer

    /// <summary>
    /// Hammer, Sword, Bow and Wand together form the stone balances that AddReward tops up as a
    /// package.
    /// </summary>
    public System.Action<BigInteger> HammerChanged;
    private ObscuredString m_hammer;

    public BigInteger Hammer
    {
        get { return new BigInteger(m_hammer.ToString(), 10); }

        set
        {
            m_hammer = value.ToString();

            if (HammerChanged != null)
            {
                HammerChanged(value);
            }

            ClientSaveData.SaveHammer(value);
        }
    }
    #endregion

    #region Sword

    public System.Action<BigInteger> SwordChanged;
    private ObscuredString m_sword;

    public BigInteger Sword
    {
        get { return new BigInteger(m_sword.ToString(), 10); }

        set
        {

            // The setter stores, notifies and saves in the same order as Gold, so SwordChanged
            // listeners already see the new amount when it is written.
            m_sword = value.ToString();

            if (SwordChanged != null)
            {
                SwordChanged(value);
            }

            ClientSaveData.SaveSword(value);
        }
    }

    #endregion

    #region Bow

    public System.Action<BigInteger> BowChanged;
    private ObscuredString m_bow;

    public BigInteger Bow
    {
        get { return new BigInteger(m_bow.ToString(), 10); }

        set
        {
            m_bow = value.ToString();

            if (BowChanged != null)
            {
                BowChanged(value);
            }

            ClientSaveData.SaveBow(value);
        }
    }

    #endregion

    #region Wand

    public System.Action<BigInteger> WandChanged;
    private ObscuredString m_wand;

    public BigInteger Wand
    {
        get { return new BigInteger(m_wand.ToString(), 10); }

        set
        {
            m_wand = value.ToString();

            if (WandChanged != null)
            {
                WandChanged(value);
            }

            ClientSaveData.SaveWand(value);
        }
    }

    #endregion

    #endregion

    #region ReviveTicket

    public System.Action<int> ReviveTicketChanged;
    /// <summary>
    /// Kept as ObscuredInt and converted implicitly to and from int in the property, so callers
    /// only ever deal with plain int values.
    /// </summary>
    private ObscuredInt m_reviveTicket;

    public int ReviveTicket
    {
        get { return m_reviveTicket; }

        set
        {
            m_reviveTicket = value;

            if (ReviveTicketChanged != null)
            {
                // The listener gets the stored int after the assignment; the same store, notify
                // and save order as the BigInteger balances.
                ReviveTicketChanged(m_reviveTicket);
            }

            ClientSaveData.SaveReviveTicket(m_reviveTicket);
        }
    }

    #endregion

    #region ADSkipTicket

    public System.Action<int> ADSkipTicketChanged;
    /// <summary>
    /// ADSkipTicket has the same int-backed storage as ReviveTicket. GetCurrentCost widens it to
    /// BigInteger, and AddCost truncates a double amount to int before adding it here.
    /// </summary>
    private ObscuredInt m_ADSkipTicket;

    public int ADSkipTicket
    {
        get { return m_ADSkipTicket; }

        set
        {
            m_ADSkipTicket = value;

            if (ADSkipTicketChanged != null) {
                ADSkipTicketChanged(m_ADSkipTicket);
            }

            ClientSaveData.SaveADSkipTicket(m_ADSkipTicket);
        }
    }

    #endregion

    #endregion

    #region capacity

    /// <summary>
    /// Capacity is the configured default plus one add_count step per purchase recorded in the
    /// save. For example, a default of 20, three purchases and 5 per purchase give 35 slots. The
    /// sum is computed in the config's numeric type and then cast to int.
    /// </summary>
    public int PetInventorySlotCount {
        get {
            return (int)(TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pet_inventory_default
            + (ClientSaveData.PetInventorySlotPurchasedCount() * TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pet_inventory_add_count));
        }
    }

    /// <summary>
    /// Same formula as the pet inventory, with the treasure default and treasure step values.
    /// </summary>
    public int TreasureInventorySlotCount {
        get {
            return (int)(TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.treasure_inventory_default
            + (ClientSaveData.TreasureInventorySlotPurchasedCount() * TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.treasure_inventory_add_count));
        }
    }

    #endregion

    /// <summary>
    /// The required amount is rounded to a whole number before it is compared with a BigInteger
    /// balance. The two ticket types compare the int count against the raw double, so 2 tickets do
    /// pass a cost of 1.5. Types without a branch always return false.
    /// </summary>
    public bool IsEnoughCost(CostType type, double cost)
    {
        if (type == CostType.kGold)
        {
            return UserManager.Instance.Gold >= new BigInteger(cost.ToString("0"), 10);
        }
        else if (type == CostType.kGoldenKey)
        {
            return UserManager.Instance.GoldenKey >= new BigInteger(cost.ToString("0"), 10);
        }
        else if (type == CostType.kSoulStone)
        {
            return UserManager.Instance.SoulStone >= new BigInteger(cost.ToString("0"), 10);
        }
        else if (type == CostType.kCrystal)
        {
            return UserManager.Instance.Crystal >= new BigInteger(cost.ToString("0"), 10);
        }
        else if (type == CostType.kHammer)
        {
            return UserManager.Instance.Hammer >= new BigInteger(cost.ToString("0"), 10);
        }
        else if (type == CostType.kSword)
        {
            return UserManager.Instance.Sword >= new BigInteger(cost.ToString("0"), 10);
        }
        else if (type == CostType.kBow)
        {
            return UserManager.Instance.Bow >= new BigInteger(cost.ToString("0"), 10);
        }
        else if (type == CostType.kWand)
        {
            return UserManager.Instance.Wand >= new BigInteger(cost.ToString("0"), 10);
        }
        else if (type == CostType.kReviveTicket)
        {
            return UserManager.Instance.ReviveTicket >= cost;
        }
        else if (type == CostType.kSkipADTicket)
        {
            return UserManager.Instance.ADSkipTicket >= cost;
        }

        return false;
    }

    #region Cost

    /// <summary>
    /// Raised by both add methods with the requested CostType and the unrounded double. AddCost
    /// raises it for every type, including types that changed no balance.
    /// </summary>
    public System.Action<CostType, double> CostChanged;

    /// <summary>
    /// The type argument is ignored and the amount always goes to gold. The field is written
    /// directly, so the Gold setter and its SaveGold call are skipped. GoldChanged and CostChanged
    /// still fire, and the change persists only when something later assigns Gold or saves it by
    /// other means. A negative cost subtracts.
    /// </summary>
    public void AddGoldDontSave(CostType type, double cost)
    {
        BigInteger amount = new BigInteger(cost.ToString("0"), 10);
        m_gold += amount;

        if (GoldChanged != null)
        {
            GoldChanged(m_gold);
        }

        if (CostChanged != null)
        {
            // Always reports kGold, whatever type the caller passed in.
            CostChanged(CostType.kGold, cost);
        }
    }

    /// <summary>
    /// Adds a signed amount to one balance through its property setter, so each change is also
    /// notified and saved. For example, cost -30 on kCrystal spends 30 crystals. There is no floor
    /// check here, so callers use IsEnoughCost first when the result must not go negative.
    /// </summary>
    public void AddCost(CostType type, double cost)
    {
        // Rounded once here for every BigInteger balance. The ticket branches ignore it and
        // truncate the double instead, so 2.6 adds 3 to a stone balance but only 2 to a ticket
        // count.
        BigInteger amount = new BigInteger(cost.ToString("0"), 10);

        if (type == CostType.kGold)
        {
            Gold += amount;
        }
        else if (type == CostType.kGoldenKey)
        {
            GoldenKey += amount;
        }
        else if (type == CostType.kSoulStone)
        {
            SoulStone += amount;

            // Only gains count toward the daily mission; spending, which passes a negative cost,
            // leaves the mission count unchanged. The other stone branches follow the same rule.
            if (cost > 0.0)
            {
                // Mission
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kAddSoulStone, amount);
            }
        }
        else if (type == CostType.kCrystal)
        {
            Crystal += amount;
        }
        else if (type == CostType.kHammer)
        {
            Hammer += amount;

            if (cost > 0.0)
            {
                // Mission
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kAddHammer, amount);
            }
        }
        else if (type == CostType.kSword)
        {
            Sword += amount;
            if (cost > 0.0)
            {
                // Mission
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kAddSword, amount);
            }
        }
        else if (type == CostType.kBow)
        {
            Bow += amount;

            if (cost > 0.0)
            {
                // Mission
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kAddBow, amount);
            }
        }
        else if (type == CostType.kWand)
        {
            Wand += amount;

            if (cost > 0.0)
            {
                // Mission
                TMonoSingleton<DailyMissionManager>.Instance.AddMissionCount(MissionGoalType.kAddWand, amount);
            }
        }
        else if (type == CostType.kReviveTicket)
        {
            ReviveTicket += (int)cost;
        }
        else if (type == CostType.kSkipADTicket)
        {
            ADSkipTicket += (int)cost;
        }

        if (CostChanged != null)
        {
            CostChanged(type, cost);
        }

    }

    #endregion

    #region Ticket

    /// <summary>
    /// Hammer, Sword, Bow and Wand dungeons share one ticket pool that is saved under kHammer, so
    /// entering any of the four draws from the same count. The recharge is computed on the loaded
    /// copy and returned; this method does not save it.
    /// </summary>
    public DSClientData.DungeonTicketInfo GetDungeonTicketInfo(DungeonType dungeonType)
    {
        if (dungeonType == DungeonType.kHammer || dungeonType == DungeonType.kSword || dungeonType == DungeonType.kBow || dungeonType == DungeonType.kWand)
        {
            dungeonType = DungeonType.kHammer;
        }
        int maxCount = (int)GetTicketMaxCount(dungeonType);

        DSClientData.DungeonTicketInfo info = ClientSaveData.LoadDungeonTicketInfo(dungeonType, maxCount);

        // A negative value means the next charge moment has already passed.
        double totalSeconds = (info.nextChargeTime - ClientTimeManager.Instance.UtcTime).TotalSeconds;

        if (info.current < maxCount && totalSeconds < 0.0)
        {
            double rechargeTime = GetTicketRechargeTime(dungeonType);

            // Each pass grants one ticket and moves the next charge point one recharge period
            // later. For example, with max 5, current 1, a 600 s recharge and a charge point 1300
            // s in the past, the totals run -1300, -700, -100 and then +500, which leaves 4
            // tickets and the next charge 500 s from now.
            while (info.current < maxCount && totalSeconds < 0.0)
            {
                info.current++;
                totalSeconds += rechargeTime;
            }

            if (info.current >= maxCount)
            {
                // Once the pool is full the timer is pinned to now, so the countdown for the next
                // ticket starts when one is spent rather than carrying over leftover time.
                info.nextChargeTime = ClientTimeManager.Instance.UtcTime;
            }
            else
            {
                info.nextChargeTime = ClientTimeManager.Instance.UtcTime.AddSeconds(totalSeconds);
            }
        }

        return info;
    }

    /// <summary>
    /// The else branch serves every type without its own branch, including the four stone dungeons
    /// that GetDungeonTicketInfo folds into kHammer.
    /// </summary>
    public double GetTicketRechargeTime(DungeonType dungeonType)
    {
        double rechargeTime = 0.0;

        if (dungeonType == DungeonType.kGold)
        {
            rechargeTime = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gold_recharge_time;
        }
        else if (dungeonType == DungeonType.kSoulStone)
        {
            rechargeTime = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_soulstone_recharge_time;
        }
        else if (dungeonType == DungeonType.kPet)
        {
            rechargeTime = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_energy_recharge_time;
        }
        else if (dungeonType == DungeonType.kEvent)
        {
            rechargeTime = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_event_recharge_time;
        }
        else
        {
            // kHammer, kSword, kBow, kWand
            rechargeTime = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gradeup_recharge_time;
        }

        return rechargeTime;
    }

    /// <summary>
    /// Returned as a double from config; GetDungeonTicketInfo truncates it to int. The same
    /// fallback applies: any type without its own branch uses the grade-up maximum.
    /// </summary>
    public double GetTicketMaxCount(DungeonType dungeonType)
    {
        double maxCount = 0.0;
        if (dungeonType == DungeonType.kGold)
        {
            maxCount = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gold_energy_max;
        }
        else if (dungeonType == DungeonType.kSoulStone)
        {
            maxCount = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_soulstone_energy_max;
        }
        else if (dungeonType == DungeonType.kPet)
        {
            maxCount = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_energy_max;
        }
        else if (dungeonType == DungeonType.kEvent)
        {
            maxCount = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_event_energy_max;
        }
        else
        {
            // kHammer, kSword, kBow, kWand
            maxCount = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.battle_gradeup_energy_max;
        }

        return maxCount;
    }

    #endregion

    /// <summary>
    /// Iterates a copy of the group's creatures, so removing each one from the group inside the
    /// loop cannot skip entries. Each creature is removed from the group first and then disposed.
    /// </summary>
    public void DisableCurrentParty()
    {
        List<Creature> creatures = new List<Creature>(userPlayer.GetCreatureGroup().GetCreatures());

        for (int i = 0; i < creatures.Count; i++)
        {
            userPlayer.GetCreatureGroup().RemoveCreature(creatures[i]);
            creatures[i].Dispose();

        }
    }

    #region Party

    /// <summary>
    /// Slot 0 of ids is the hero instance id, and slots 1 to 4 are pets; 0 marks an empty slot. It
    /// replaces only what differs from the party saved for beforeDungeonType, reorders the group to
    /// match ids, and saves ids as the party of dungeonType. It returns false with nothing touched
    /// when nothing differs.
    /// </summary>
    public bool ChangeUserParty(DungeonType beforeDungeonType, DungeonType dungeonType, List<ulong> ids)
    {
        bool creatureChanged = false;

        // kInvalid means no earlier party, so five empty slots stand in for it. Any other type
        // returns the stored list itself, not a copy.
        List<ulong> previousParty = beforeDungeonType == DungeonType.kInvalid ? new List<ulong>() { 0ul, 0ul, 0ul, 0ul, 0ul } : playerPartyData.PartyMembers[beforeDungeonType].creatureIds;

        if (ids[0] != previousParty[0])
        {
            // The normal dungeon is stopped before its creatures are swapped out; the later stop
            // call is skipped when this one has already run.
            TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().ChangeState(DungeonState.kStop, false);

            if (previousParty[0] != 0)
            {
                Character character = userPlayer.GetCharacter();
                userPlayer.GetCreatureGroup().RemoveCreature(character);
                character.Dispose();

                // The old hero's passives are cleared together with its creature, so they do not
                // outlive it.
                userPlayer.userPassive.ClearCharacterPassives();
            }

            CreatureInfo info = new CreatureInfo();
            info.type = CreatureType.kCharacter;
            info.id = userHero.FindHero(ids[0]).id;
            info.instanceId = ids[0];

            // The new hero is inserted at index 0, the hero's slot in the group.
            Character newCharacter = userPlayer.GetCreatureGroup().InsertCreature(0, info) as Character;

            // Load Equipment

            Hero hero = newCharacter.Hero;

            // A level above zero means an item is equipped; otherwise the slot is cleared, so the
            // previous hero's gear does not stay on.
            if (hero.weaponLevel > 0)
            {
                userPlayer.ChangeEquipment(EquipmentType.kWeapon, new Equipment(EquipmentType.kWeapon, hero.data.symbol, hero.weaponLevel));
            }
            else
            {
                userPlayer.ClearCurrentEquipment(EquipmentType.kWeapon);
            }

            if (hero.armorLevel > 0)
            {
                userPlayer.ChangeEquipment(EquipmentType.kArmor, new Equipment(EquipmentType.kArmor, hero.data.symbol, hero.armorLevel));
            }
            else
            {
                userPlayer.ClearCurrentEquipment(EquipmentType.kArmor);
            }

            // Passive Parsing
            newCharacter.RegisterPassive();

            TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().RegisterCreatureEvents(newCharacter);
            ForceUpdatePassive.CharacterChanged();

            // Because previousParty is the stored list, this also rewrites slot 0 of the earlier
            // party. It is needed so that the diff below sees slot 0 as unchanged; without it the
            // new hero id would be treated as a pet to add.
            previousParty[0] = ids[0];
            creatureChanged = true;

            (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).SetHeroActiveSkillUIs(newCharacter.Hero);
        }

        // Runs even when the hero did not change, because equipment buffs depend on the target
        // dungeon type.
        setCharacterEquipmentStat(dungeonType);

        List<ulong> removeCreatureIds = new List<ulong>();
        List<ulong> addPetIds = new List<ulong>();

        bool activeChanged = false;

        // Example: previous [h, a, b, 0, 0] and ids [h, b, a, 0, 0] produce no adds or removals,
        // but the swapped positions set activeChanged, so the group is still reordered.
        for (int i = 0; i < 5; i++)
        {
            if (ids.Count > i && ids[i] != 0 && !previousParty.Contains(ids[i]))
            {
                addPetIds.Add(ids[i]);
            }

            // Ids present in both lists are left alone; only pets missing from the new list are
            // removed.
            if (previousParty.Count > i && previousParty[i] != 0 && !ids.Contains(previousParty[i]))
            {
                removeCreatureIds.Add(previousParty[i]);
            }

            if (!activeChanged && i < ids.Count && i < previousParty.Count && ids[i] != previousParty[i])
            {
                activeChanged = true;
            }
        }

        if (!activeChanged && !creatureChanged && (addPetIds.Count == 0 && removeCreatureIds.Count == 0))
        {
            return false;
        }

        if (!creatureChanged)
        {
            TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().ChangeState(DungeonState.kStop, false);
        }

        bool returnValue = false;

        List<Creature> creatures = userPlayer.GetCreatureGroup().GetCreatures();

        List<Creature> removeCreatures = new List<Creature>();

        for (int i = 0; i < removeCreatureIds.Count; i++)
        {
            // Creatures are matched by instanceId; an id with no live creature is skipped
            // silently.
            Creature creature = creatures.Find((x) => x.GetInfo().instanceId == removeCreatureIds[i]);

            if (creature != null)
            {
                removeCreatures.Add(creature);
            }
        }

        // Removal runs only after all lookups are done, so the Find calls above never search a
        // group that is being changed.
        for (int i = 0; i < removeCreatures.Count; i++)
        {
            userPlayer.GetCreatureGroup().RemoveCreature(removeCreatures[i]);
            removeCreatures[i].Dispose();
        }

        for (int i = 0; i < addPetIds.Count; i++)
        {
            CreatureInfo info = new CreatureInfo();
            info.type = CreatureType.kPet;
            info.id = userPet.FindPet(addPetIds[i]).id;
            info.instanceId = addPetIds[i];
            // Each new pet's passives are added one by one into the shared passive set, and the
            // pet is hooked to the current dungeon's events.
            PetCreature newCreature = userPlayer.GetCreatureGroup().AddCreature(info, true) as PetCreature;

            Pet pet = newCreature.Pet;
            for (int j = 0; j < pet.passives.Count; j++)
            {
                userPlayer.userPassive.AddPassive(pet.passives[j]);
            }

            TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().RegisterCreatureEvents(newCreature);

            // Moves the pet's render root under the dungeon's creature parent. With true as the
            // second argument, Unity keeps its world position.
            newCreature.GetRenderer().GetRootObject().transform.SetParent(TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetRenderer().GetCreatureParent(), true);
        }

        TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().SetPlayerHealthSlider(userPlayer);

        List<Creature> orderedList = new List<Creature>();

        // Rebuilds the order from ids, hero first, skipping empty slots, so the group's order
        // follows the party layout.
        for (int index = 0; index < ids.Count; index++)
        {
            if (ids[index] != 0ul)
            {
                orderedList.Add(creatures.Find((x) => x.GetInfo().instanceId == ids[index]));
            }
        }

        // Cleared only after the lookups above have read it, since those lookups search this same
        // list.
        creatures.Clear();

        userPlayer.GetCreatureGroup().AddCreatures(orderedList);
        ForceUpdatePassive.PetPartyChanged();

        if (dungeonType == DungeonType.kNormal)
        {
            TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().ShouldReset(false);
        }

        // The caller's list is stored as given, and the whole party data set is then saved.
        playerPartyData.PartyMembers[dungeonType].creatureIds = ids;
        ClientSaveData.SavePlayerPartyData(playerPartyData);

        returnValue = true;

        return returnValue;
    }

    /// <summary>
    /// Both equipment buffs are always cleared first; they are re-added only in dungeon types that
    /// the config enables, so elsewhere the gear gives no buff.
    /// </summary>
    private void setCharacterEquipmentStat(DungeonType dungeonType)
    {
        userPlayer.ClearEquipmentBuff(EquipmentType.kWeapon);
        userPlayer.ClearEquipmentBuff(EquipmentType.kArmor);

        if (TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.CheckEnableCharacterEquipmentStatDungeon(dungeonType))
        {
            Equipment weapon = userPlayer.userEquipment.GetEquipment(EquipmentType.kWeapon);

            if (weapon != null)
            {
                userPlayer.AddEquipmentBuff(EquipmentType.kWeapon, weapon.statValue);
            }

            Equipment armor = userPlayer.userEquipment.GetEquipment(EquipmentType.kArmor);

            if (armor != null)
            {
                userPlayer.AddEquipmentBuff(EquipmentType.kArmor, armor.statValue);
            }
        }
    }
    #endregion

    #region Reward

    /// <summary>
    /// The target field is cast to CostType. Pets, treasures, passives and the stone package are
    /// built or added directly. Every other type goes through AddCost and is then reported to
    /// analytics and the SPAS log through ChangeCost.
    /// </summary>
    public void AddReward(RandomTableTargetData targetData, string description = "")
    {
        CostType targetType = (CostType)targetData.target;
        switch(targetType)
        {
            case CostType.kPet:
                int petTargetId = targetData.option;
                PetData petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[petTargetId];
                DSClientData.PetGrowthInfo newPetInfo = new DSClientData.PetGrowthInfo();
                // The instance id comes from the save's counter; the new pet starts at its base
                // grade and level 1, with count taken from the reward.
                newPetInfo.instanceId = ClientSaveData.GetNextPetInstanceId();
                newPetInfo.dataId = petTargetId;
                newPetInfo.grade = petData.base_grade;
                newPetInfo.petLevel = 1;
                newPetInfo.awaken = 0;
                newPetInfo.statLevel = 0;
                newPetInfo.reviveTime = ClientTimeManager.Instance.UtcTime;
                newPetInfo.count = (int)targetData.count;
                Pet newPet = new Pet(newPetInfo);
                userPet.AddPet(newPet, true);
                break;

            case CostType.kTreasure:
                int treasureTargetId = targetData.option;
                TreasureData treasureData = TMonoSingleton<LogicDataManager>.Instance.TreasureDataStorage.TreasureDataDict[treasureTargetId];
                DSClientData.TreasureInfo newTreasureInfo = new DSClientData.TreasureInfo();
                newTreasureInfo.dataId = treasureTargetId;

                newTreasureInfo.passiveLevel = 1;
                Treasure newTreasure = new Treasure(newTreasureInfo);

                userTreasure.AddTreasure(newTreasure, true);

                // Save
                newTreasure.SaveTreasureData();
                break;

            case CostType.kCash:
                // Yields nothing here.
                break;

            case CostType.kPassive:
                PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[targetData.option];
                DSClientData.RewardPassiveInfo newRewardPassiveInfo = new DSClientData.RewardPassiveInfo();
                newRewardPassiveInfo.passiveId = targetData.option;
                // The reward count becomes the passive level; it also sets the duration below.
                newRewardPassiveInfo.passiveLevel = (int)targetData.count;
                newRewardPassiveInfo.passiveTargetType = passiveData.target_type;

                // When time_type equals 11, the expiry is now plus the base time plus one time_add
                // per count. For example, 1800 + 3 × 600 gives 3600 seconds. Any other time_type
                // leaves the buff without an expiry.
                if (passiveData.time_type == 11)
                {
                    newRewardPassiveInfo.useExpiredTime = true;
                    newRewardPassiveInfo.expiredTime = ClientTimeManager.Instance.UtcTime.AddSeconds(passiveData.time + targetData.count * passiveData.time_add);
                }
                else
                {
                    newRewardPassiveInfo.useExpiredTime = false;
                }

                AddRewardPassiveInfo(newRewardPassiveInfo);

                break;

            // The same count goes to all four stones through AddCost, so each one also counts
            // toward its daily mission.
            case CostType.kGradeUpStonePackage:

				double amount = (double)targetData.count; 
				AddCost(CostType.kHammer, amount);
				AddCost(CostType.kSword, amount);
				AddCost(CostType.kBow, amount);
				AddCost(CostType.kWand, amount);

                break;

            default:
                AddCost(targetType, targetData.count);

                DSGoogleAnalyticsV4Support.LogEvent(DSGoogleAnalyticsV4Support.GetAddCostCategory(targetType), AnalyticsAction.Get_Reward, string.Empty, targetData.count);

                ConsumeCostData d = new ConsumeCostData();
                d.type = targetType;
                d.cost = targetData.count;
                d.description = description;
                d.option = string.Empty;

                // Passes the unrounded count on to the log; gold types return there without
                // logging.
                ChangeCost(d);
                break;
        }
    }

    /// <summary>
    /// Loads the saved buff list and rebuilds the player's reward passives from it, then restarts
    /// the expiry check. Entries with the listed passive ids and no expiry are dropped, and the
    /// save is rewritten only when that purge removed something.
    /// </summary>
    public void PlayRewardPassiveInfoList()
    {
        rewardPassiveInfoList = ClientSaveData.LoadRewardPassiveInfoList();

        List<int> removeTargetPassiveIds = new List<int>() { 780001, 780002, 780003, 780004, 780005, 780006, 780007 };

        int beforeRemovedCount = rewardPassiveInfoList.rewardPassiveInfoList.Count;
        rewardPassiveInfoList.rewardPassiveInfoList.RemoveAll(x => removeTargetPassiveIds.Contains(x.passiveId) && !x.useExpiredTime);
        int afterRemovedCount = rewardPassiveInfoList.rewardPassiveInfoList.Count;
        if (beforeRemovedCount != afterRemovedCount)
        {
            ClientSaveData.SaveRewardPassiveInfoList(rewardPassiveInfoList);
        }

        for (int i = 0; i < rewardPassiveInfoList.rewardPassiveInfoList.Count; i++)
        {
            userPlayer.userPassive.UpdateRewardPassiveInfo(rewardPassiveInfoList.rewardPassiveInfoList[i]);
        }

        // Restarting by name stops any earlier loop first, so repeated calls never leave two
        // expiry checks running.
        StopCoroutine("checkRewardPassiveInfoList");
        StartCoroutine("checkRewardPassiveInfoList");
    }

    /// <summary>
    /// Checks once a second for expired buffs. Each expired entry is taken off the player's
    /// passives, then pruned from the list and the list is saved. Entries without an expiry are
    /// never removed here.
    /// </summary>
    private System.Collections.IEnumerator checkRewardPassiveInfoList()
    {
        WaitForSeconds oneSecond = new WaitForSeconds(1.0f);

        while (true)
        {
            yield return oneSecond;

            if (rewardPassiveInfoList.rewardPassiveInfoList.Count > 0)
            {
                var currentTime = ClientTimeManager.Instance.UtcTime;
                bool removed = false;
                for (int i = 0; i < rewardPassiveInfoList.rewardPassiveInfoList.Count; i++)
                {
                    if (rewardPassiveInfoList.rewardPassiveInfoList[i].useExpiredTime &&
                    rewardPassiveInfoList.rewardPassiveInfoList[i].expiredTime <= currentTime)
                    {
                        userPlayer.userPassive.RemoveRewardPassiveInfo(rewardPassiveInfoList.rewardPassiveInfoList[i]);
                        removed = true;
                    }
                }

                if (removed)
                {
                    // Pruned after the removal loop, since removing entries inside that loop would
                    // shift the indexes it walks.
                    rewardPassiveInfoList.rewardPassiveInfoList.RemoveAll(x => x.useExpiredTime && x.expiredTime <= ClientTimeManager.Instance.UtcTime);

                    ClientSaveData.SaveRewardPassiveInfoList(rewardPassiveInfoList);
                }
            }

        }
    }

    /// <summary>
    /// Merges one reward buff into the shared list, applies it to the player and saves. Game-speed
    /// buffs match any entry with the same target type, so at most one is kept. Other buffs match
    /// on passive id and replace that entry in place, so a repeat reward overwrites the old level
    /// and expiry.
    /// </summary>
    public void AddRewardPassiveInfo(DSClientData.RewardPassiveInfo info)
    {
        PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[info.passiveId];
        PassiveTargetType gameSpeedTargetType = (PassiveTargetType)passiveData.target_type;
        bool isGameSpeedBuff = (gameSpeedTargetType == PassiveTargetType.kGameSpeed_Fix);
        var rewardPassiveInfoByTargetType = rewardPassiveInfoList.rewardPassiveInfoList.Find
        (
            x =>
            {
                if (isGameSpeedBuff)
                {
                    return x.passiveTargetType == passiveData.target_type;
                }
                else
                {
                    return x.passiveId == info.passiveId;
                }
            }
        );

        if(isGameSpeedBuff == true && rewardPassiveInfoByTargetType != null)
        {
            var passiveData1 = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[rewardPassiveInfoByTargetType.passiveId];

            // An existing game-speed entry with time_type 1 blocks the new one entirely. The early
            // return skips the apply and the save.
            if (passiveData1.time_type == 1)
            {
                return;
            }
            else if (passiveData1.time_type == passiveData.time_type)
            {
                // With equal time types the later expiry wins; a new buff that would end sooner
                // than the current one is dropped.
                if (rewardPassiveInfoByTargetType.expiredTime > info.expiredTime)
                {
                    return;
                }
                else
                {
                    // The replacement is appended at the end instead of taking the old slot.
                    rewardPassiveInfoList.rewardPassiveInfoList.Remove(rewardPassiveInfoByTargetType);
                    rewardPassiveInfoList.rewardPassiveInfoList.Add(info);
                }
            }
            else
            {
                rewardPassiveInfoList.rewardPassiveInfoList.Remove(rewardPassiveInfoByTargetType);
                rewardPassiveInfoList.rewardPassiveInfoList.Add(info);
            }
        }
        else
        {
            if (rewardPassiveInfoByTargetType != null)
            {
                int existingIndex = rewardPassiveInfoList.rewardPassiveInfoList.IndexOf(rewardPassiveInfoByTargetType);
                rewardPassiveInfoList.rewardPassiveInfoList[existingIndex] = info;
            }
            else
            {
                rewardPassiveInfoList.rewardPassiveInfoList.Add(info);
            }
        }

        userPlayer.userPassive.UpdateRewardPassiveInfo(info);
        ClientSaveData.SaveRewardPassiveInfoList(rewardPassiveInfoList);
    }

    /// <summary>
    /// Computes offline progress and gold since the last saved run time. The returned flag says
    /// only whether the player was away at least offline_apply_time_value minutes; stage,
    /// rewardGold and limitStage are filled either way. With no saved run time, every out value is
    /// zero and the result is false.
    /// </summary>
    public bool CheckOfflineReward(int currentStage, out int stage, out double rewardGold, out int limitStage)
    {
        stage = 0;
        rewardGold = 0.0;
        limitStage = 0;

        DSClientData.LastRunTime lastRunTime = ClientSaveData.LoadLastRunTime();

        if (lastRunTime != null)
        {
            GlobalValueData globalValueData = TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData;

            int lastClearStage = ClientSaveData.LoadLastNormalDungeonLevel();
            // Offline play cannot reach the last cleared stage; it stops a configured fraction
            // short. For example, a last clear of 200 with a value of 0.1 gives 200 − 20 = 180.
            int limitLastClearStage = lastClearStage - (int)(lastClearStage * globalValueData.offline_limitstage_value);

            double offlineTotalMinute = (ClientTimeManager.Instance.UtcTime - lastRunTime.time).TotalMinutes;

            double diffMinute = offlineTotalMinute;
            limitStage = limitLastClearStage;

            BattleStoryData battleStoryData = TMonoSingleton<LogicDataManager>.Instance.BattleStoryDataStorage.BattleStoryDataDict[1];

            MonsterPosGroupData currentMonsterPosGroupData = getMonsterPosGroupData(currentStage);

            // kNormal

            int calculateStageCount = Mathf.Max(1, currentStage - 1);

            if (currentStage < limitLastClearStage)
            {
                // Minutes per stage is the base time, lowered by a percentage rate and then by a
                // flat amount. For example, base 2, rate 50 and flat 0 give 1 minute, so 30
                // minutes from stage 100 reach stage 130, capped at limitLastClearStage.
                stage = Mathf.Min(currentStage + (int)(offlineTotalMinute / (globalValueData.offline_stagetime_value - (globalValueData.offline_stagetime_value * userPlayer.adjustOfflineRewardSpeedRateValue * 0.01) - userPlayer.adjustOfflineRewardSpeedValue)), limitLastClearStage);
                
                calculateStageCount = stage;
                // One minute is taken off per stage advanced, whatever the per-stage time; what
                // remains is paid at the flat per-minute rate below.
                diffMinute -= (stage - currentStage);

                for (int i = currentStage; i < stage; i++)
                {
                    if (i > currentMonsterPosGroupData.last_stage_id)
                    {
                        currentMonsterPosGroupData = getMonsterPosGroupData(i);
                    }

                    // Gold for each stage passed uses the kill reward rate at index i − 1.
                    double monsterRewardRate = TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage.GetNormalDungeonMonsterKillRewardRate(i - 1);

                    rewardGold += battleStoryData.monsterkill_cost * monsterRewardRate;
                }

                // The stage-pass gold is scaled by offline_stagegold_value as a percent, here
                // before the minute-based gold is added.
                rewardGold *= (globalValueData.offline_stagegold_value * 0.01);
            }

            double monsterRewardRate1 = TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage.GetNormalDungeonMonsterKillRewardRate(calculateStageCount - 1);

            double value = battleStoryData.monsterkill_cost * monsterRewardRate1;

            // Leftover minutes are capped at the end-time setting and pay out only at or above the
            // start-time setting. They are priced at the stage reached, or at currentStage − 1 (at
            // least 1) when no stage was advanced.
            diffMinute = System.Math.Min(diffMinute, globalValueData.offline_limitstage_value_1_endtime);

            if (diffMinute >= globalValueData.offline_limitstage_value_1_starttime)
            {
                rewardGold += value * diffMinute * (globalValueData.offline_stagegold_value * 0.01);
            }

            return offlineTotalMinute >= globalValueData.offline_apply_time_value;
        }

        return false;
    }

    /// <summary>
    /// Returns the dungeon_type 1 group with the smallest last_stage_id that is still at or above
    /// level, or null when none does. For example, groups ending at 50, 100 and 150 give the one
    /// ending at 100 for level 75.
    /// </summary>
    private MonsterPosGroupData getMonsterPosGroupData(int level)
    {
        MonsterPosGroupData result = null;

        foreach (var kv in TMonoSingleton<LogicDataManager>.Instance.MonsterPosGroupDataStorage.MonsterPosGroupDataDict)
        {
            if (level <= kv.Value.last_stage_id && kv.Value.dungeon_type == 1)
            {
                if (result != null)
                {
                    if (kv.Value.last_stage_id < result.last_stage_id)
                    {
                        result = kv.Value;
                    }
                }
                else
                {
                    result = kv.Value;
                }
            }
        }

        return result;
    }
    #endregion

    /// <summary>
    /// Creates fresh containers, so any earlier contents are dropped, and then loads the
    /// reincarnation count, the last cleared level and the saved party.
    /// </summary>
    public override void Initialize()
    {
        userPet = new UserPet();
        userHero = new UserHero();
        userTreasure = new UserTreasure();
        userPost = new UserPost();
        userRanking = new OtherUserServerData();
        InitializeReincarnationCount();

        LoadClientSaveData();
    }

    public void InitializeReincarnationCount()
    {
        reincarnationCount = ClientSaveData.LoadReincarnationCount();
    }

    public override void Destroy()
    {
    }

    public void LoadClientSaveData()
    {
        m_lastClearNormalDungeonLevel = ClientSaveData.LoadLastNormalDungeonLevel();
        playerPartyData = ClientSaveData.LoadPlayerPartyData();
    }

    /// <summary>
    /// A cached copy of the saved value loaded in LoadClientSaveData; the setter changes only the
    /// cache and does not save.
    /// </summary>
    public int LastClearNormalDungeonLevel
    {
        get
        {
            return m_lastClearNormalDungeonLevel;
        }

        set
        {
            m_lastClearNormalDungeonLevel = value;
        }
    }

    private int m_lastClearNormalDungeonLevel = 0;

    /// <summary>
    /// Queues one mail per daily-package day that has not been delivered, up to each package's
    /// total, and then drops packages that are complete. A package is checked only when it has not
    /// received a mail since today's reset.
    /// </summary>
    public void CheckAndGiveDailyPackageContentReward()
    {
        DSClientData.DailyPackageContentList dailyPackageContentList = ClientSaveData.LoadDailyPackageContentList();

        if (dailyPackageContentList.dailyPacakgeContentList.Count > 0)
        {
            List<DSClientData.DailyPackageContent> removeTargetDailyPackageContents = new List<DSClientData.DailyPackageContent>();

            DSClientData.PostInfoList postInfoList = ClientSaveData.LoadPostInfoList();

            bool changedPostInfo = false;

            for (int i = 0; i < dailyPackageContentList.dailyPacakgeContentList.Count; i++)
            {
                DSClientData.DailyPackageContent content = dailyPackageContentList.dailyPacakgeContentList[i];

                if (content.lastReceivedTime < ClientTimeManager.Instance.TodayResetTime)
                {
                    // The purchase day counts as day 1. A purchase three resets before today gives
                    // 4; with 2 already received and a total of 30, Math.Min(4 − 2, 30 − 2) queues
                    // 2 mails.
                    int today = (int)(ClientTimeManager.Instance.TodayResetTime - content.resetTimeOfPurchaseDay).TotalDays + 1;

                    int checkCount = Math.Min(today - content.receivedCount, content.totalReceiveCount - content.receivedCount);

                    for (int j = 0; j < checkCount; j++)
                    {
                        MailData mailData = TMonoSingleton<LogicDataManager>.Instance.MailDataStorage.MailDataDict[content.mailId];

                        content.receivedCount++;
                        content.lastReceivedTime = ClientTimeManager.Instance.UtcTime;

                        DSClientData.PostInfo info = new DSClientData.PostInfo();

                        info.expiredTime = ClientTimeManager.Instance.UtcTime.AddSeconds(mailData.time_limit);
                        // The mail's name string is used as a format string, with the running
                        // delivery number filling its placeholder.
                        info.titleKey = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(mailData.name), content.receivedCount);
                        info.titleUseStringKey = false;
                        info.messageKey = mailData.desc;

                        info.rewardInfo = new DSClientData.PostRewardInfo();
                        info.rewardInfo.id = content.rewardId;
                        info.rewardInfo.costType = content.costType;
                        info.rewardInfo.amount = content.amount;

                        postInfoList.postInfoList.Add(info);

                        changedPostInfo = true;
                    }

                    if (content.receivedCount >= content.totalReceiveCount)
                    {
                        removeTargetDailyPackageContents.Add(content);
                    }
                }
            }

            // Finished packages are removed only after the loop, since removing them inside it
            // would shift the indexes still to be read.
            if (removeTargetDailyPackageContents.Count > 0)
            {
                for (int i = 0; i < removeTargetDailyPackageContents.Count; i++)
                {
                    dailyPackageContentList.dailyPacakgeContentList.Remove(removeTargetDailyPackageContents[i]);
                }
            }

            // The post list is saved even when no mail was added. The new-post flag counts both
            // the saved list and the posts held in userPost.
            ClientSaveData.SavePostInfoList(postInfoList);

            (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame).EnableNewPostImage((postInfoList.postInfoList.Count + UserManager.Instance.userPost.postInfos.Count > 0));

            ClientSaveData.SaveDailyPackageContentList(dailyPackageContentList);
        }
    }

    #region BackupUserData and Restore

    /// <summary>
    /// Restarts the upload by name, so a second call stops an upload still waiting in its coroutine
    /// before starting a new one.
    /// </summary>
    public void BackupUserDataToServer()
    {
        StopCoroutine("backupUserDataToServerRoutine");
        StartCoroutine("backupUserDataToServerRoutine");
    }

    private System.Collections.IEnumerator backupUserDataToServerRoutine()
    {
        // Waits one frame before showing the indicator and building the packet.
        yield return null;
        UIIndicator.Display(true, true);
        var dataString = ClientSaveDataVersionManager.GenerateClientDataPacket();
        SPASUnityManager.Instance.UserDataSave(dataString,
            () =>
            {
                UIIndicator.Display(false, true);
            },
            (error) =>
            {
                UIIndicator.Display(false, true);
                // The error's text picks the string key popup_desc_ followed by that error, so
                // each error value needs a matching entry in the string bag.
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_information"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), (PopupViewDelegate)null, false, false);
            });
    }

    /// <summary>
    /// Fetches the purchase history and queues a restore mail for each eligible purchase, then
    /// saves the mails once. result receives true and the log on success, even when it is null or
    /// empty, or false, null and the error on failure.
    /// </summary>
    public void CheckPurchaseLog(System.Action<bool, List<SPASProtocol.PurchaseLogInfo>, SPASProtocol.RequestErrorType> result)
    {
        UIIndicator.Display(true, true);
        SPASUnityManager.Instance.PurchaseLog((purchaseLogList) =>
        {
            if (purchaseLogList != null
            && purchaseLogList.Count > 0)
            {
                var postInfoList = ClientSaveData.LoadPostInfoList();
                
                for (int i = 0; i < purchaseLogList.Count; i++)
                {
                    // Maps the store product id to a store data id. A product missing from
                    // ProductIds throws here.
                    int storeIAPData_id = TMonoSingleton<LogicDataManager>.Instance.StoreIAPDataStorage.ProductIds[purchaseLogList[i].ProductID];
                    var storeIapData = TMonoSingleton<LogicDataManager>.Instance.StoreIAPDataStorage.StoreIAPDataDict[storeIAPData_id];
                 
                    // Only entries whose season2reward equals 1 are processed. Type 1 entries look
                    // up a store product, and type 2 entries walk a package's contents.
                    if (storeIapData.season2reward == 1)
                    {
                        if (storeIapData.type == 1)
                        {
                            var storeProductData = TMonoSingleton<LogicDataManager>.Instance.StoreProductDataStorage.StoreProductDataDict[storeIapData.type_id];
                            
                            if (storeProductData.type == 2)
                            {
                                int crystalAmount = storeProductData.count;
                                // The bonus is added to the mail amount only when bonus_type
                                // equals 2.
                                if (storeProductData.bonus_type == 2)
                                {
                                    crystalAmount += storeProductData.bonus_count;
                                }
                                var postInfo = generateRestorePurchaseCrystalMail(crystalAmount, storeProductData.name);
                                postInfoList.postInfoList.Add(postInfo);
                            }
                        }
                        else if (storeIapData.type == 2)
                        {
                            var storePackageData = TMonoSingleton<LogicDataManager>.Instance.StorePackageDataStorage.StorePackageDataDict[storeIapData.type_id];
                            for (int j = 0; j < storePackageData.contents.Count; j++)
                            {
                                if (storePackageData.contents[j].reward_type == 2)
                                {
                                    // Only package contents with reward_type 2 and give_type 1
                                    // produce a mail, one mail per matching content.
                                    if (storePackageData.contents[j].give_type == 1)
                                    {
                                        var postInfo = generateRestorePurchaseCrystalMail(storePackageData.contents[j].reward_count, storePackageData.name);
                                        postInfoList.postInfoList.Add(postInfo);
                                    }
                                }
                            }
                        }
                    }
                }
                
                ClientSaveData.SavePostInfoList(postInfoList);
            }
            result(true, purchaseLogList, SPASProtocol.RequestErrorType.None);
            UIIndicator.Display(false, true);
        },
        (error) =>
        {
            result(false, null, error);
            UIIndicator.Display(false, true);
        });
    }

    /// <summary>
    /// Builds a mail that never expires, with string-key title and message and reward costType 2.
    /// The double amount is truncated to int, and the reward id is 0.
    /// </summary>
    private DSClientData.PostInfo generateRestorePurchaseCrystalMail(double amount, string mailTitle)
    {
        var packageData = new DSClientData.PostInfo();
        packageData.titleUseStringKey = true;
        packageData.titleKey = mailTitle;
        packageData.messageUseStringKey = true;
        packageData.messageKey = "restore_season1_purchasecrystal_mail_desc";
        packageData.expiredTime = DateTime.MaxValue;
        packageData.rewardInfo = new DSClientData.PostRewardInfo();
        packageData.rewardInfo.costType = 2;
        packageData.rewardInfo.amount = (int)amount;
        packageData.rewardInfo.id = 0;

        return packageData;
    }

    #endregion
}
