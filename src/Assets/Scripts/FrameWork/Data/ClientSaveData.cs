/*
 * Stores and retrieves the client's game state through static load, save and remove methods, each
 * tied to a fixed string key in a key-value store. Most values go through PlayerPrefsSerializer.
 * Objects are written with SetData and read with GetData, small counters use SetInt and GetInt,
 * and large amounts and ulong ids are kept as decimal text. The per-item save methods load a whole
 * list, replace or append one entry, and write the whole list back, so each item save is a full
 * read and a full write. Some keys are built by appending an id or an enum value to a prefix.
 * Flags stored that way are tested with HasKey, so the value written under them is never read. A
 * few flags and the data version bypass the serializer and use Unity's PlayerPrefs directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PelbeLor;
using PelbeLor.Library;
using UnityEngine;

/// <summary>
/// Holds no fields or cache of its own; all state lives in the store under the string keys used
/// below.
/// </summary>
public class ClientSaveData {
	/// <summary>
	/// Read and written through Unity's PlayerPrefs directly rather than PlayerPrefsSerializer;
	/// reads as 5 when the key has never been written.
	/// </summary>
	public static int DataVersion{
		get{
			return PlayerPrefs.GetInt("clientsavedataversion", 5);
		}
		set{
			PlayerPrefs.SetInt("clientsavedataversion", value);
		}
	}

	/// <summary>
	/// After deletion, the next LoadPlayerPartyData returns a new default PlayerPartyData.
	/// </summary>
	public static void RemovePlayerPartyData()
	{
		PlayerPrefsSerializer.DeleteKey("playerpartydata");
	}

	/// <summary>
	/// Loads the player party data.
	/// </summary>
	/// <returns>The player party data.</returns>
	public static PlayerPartyData LoadPlayerPartyData()
	{
		// An absent key yields a new PlayerPartyData that is not written back; it reaches storage
		// only when SavePlayerPartyData is called with it.
		if(PlayerPrefsSerializer.HasKey("playerpartydata"))
		{
			PlayerPartyData playerPartyData = PlayerPrefsSerializer.GetData<PlayerPartyData>("playerpartydata");

			return playerPartyData;
		}
		else
		{
			PlayerPartyData playerPartyData = new PlayerPartyData();

			return playerPartyData;
		}
	}

	/// <summary>
	/// Saves the player party data.
	/// </summary>
	public static void SavePlayerPartyData(PlayerPartyData data)
	{
		PlayerPrefsSerializer.SetData("playerpartydata", data);
	}

	/// <summary>
	/// Loads the pet info list.
	/// </summary>
	/// <returns>The pet info list.</returns>
	public static DSClientData.PetInfoList LoadPetInfoList(bool userDefaultPetOption = true)
	{
		// Same absent-key rule as the party data: an empty list is returned but not stored.
		if(PlayerPrefsSerializer.HasKey("petinfolist"))
		{
			DSClientData.PetInfoList petInfoList = PlayerPrefsSerializer.GetData<DSClientData.PetInfoList>("petinfolist");

			return petInfoList;
		}
		else
		{
			DSClientData.PetInfoList petInfoList = new DSClientData.PetInfoList();

			return petInfoList;
		}
	}

	/// <summary>
	/// Unlike LoadPetInfoList, an absent key makes this write the new empty list to storage before
	/// returning it, so HasKey for this key is true after the first call.
	/// </summary>
	public static DSClientData.PetGrowthInfoList LoadPetGrowthInfoList(bool userDefaultPetOption = true)
	{
		if(PlayerPrefsSerializer.HasKey("petgrowthinfolist"))
		{
			DSClientData.PetGrowthInfoList petGrowthInfoList = PlayerPrefsSerializer.GetData<DSClientData.PetGrowthInfoList>("petgrowthinfolist");
			return petGrowthInfoList;
		}
		else
		{
			DSClientData.PetGrowthInfoList petGrowthInfoList = new DSClientData.PetGrowthInfoList();
			SavePetGrowthInfoList (petGrowthInfoList);

			return petGrowthInfoList;
		}
	}

	/// <summary>
	/// Saves the pet info list.
	/// </summary>
	/// <param name="list">List.</param>
	public static void SavePetInfoList(DSClientData.PetInfoList list)
	{
		PlayerPrefsSerializer.SetData("petinfolist", list);
	}

	/// <summary>
	/// Called by LoadPetGrowthInfoList when it creates the default list, and by the per-item save
	/// and remove methods.
	/// </summary>
	public static void SavePetGrowthInfoList(DSClientData.PetGrowthInfoList list)
	{
		PlayerPrefsSerializer.SetData("petgrowthinfolist", list);
	}

	/// <summary>
	/// The stored value is the last id handed out, kept as decimal text because a full ulong
	/// doesn't fit the int setter used elsewhere. With nothing stored, the default "0" makes the
	/// first call return 1; a stored "41" returns 42 and stores "42". ulong.Parse throws
	/// FormatException if the stored text isn't a plain unsigned number.
	/// </summary>
	public static ulong GetNextPetInstanceId()
	{
		ulong currentId = ulong.Parse (PlayerPrefsSerializer.GetString ("petinstanceid", "0"));
		currentId++;
		PlayerPrefsSerializer.SetString ("petinstanceid", currentId.ToString());

		return currentId;
	}

	/// <summary>
	/// Reads the counter without advancing it; returns 0 when no id has been issued.
	/// </summary>
	public static ulong GetLastPetInstanceId()
	{
		ulong currentId = ulong.Parse (PlayerPrefsSerializer.GetString ("petinstanceid", "0"));
		return currentId;
	}

	/// <summary>
	/// Overwrites the counter, so the next GetNextPetInstanceId returns id + 1; setting it below an
	/// id already in use lets that id be issued again.
	/// </summary>
	public static void SetLastPetInstanceId(ulong id)
	{
		PlayerPrefsSerializer.SetString ("petinstanceid", id.ToString());
	}

	/// <summary>
	/// Same scheme as the pet counter under its own key, so pet and hero ids are counted
	/// independently and the two ranges can hold equal numbers.
	/// </summary>
	public static ulong GetNextHeroInstanceId()
	{
		ulong currentId = ulong.Parse (PlayerPrefsSerializer.GetString ("heroinstanceid", "0"));
		currentId++;
		PlayerPrefsSerializer.SetString ("heroinstanceid", currentId.ToString());

		return currentId;
	}

	public static ulong GetLastHeroInstanceId()
	{
		ulong currentId = ulong.Parse (PlayerPrefsSerializer.GetString ("heroinstanceid", "0"));
		return currentId;
	}

	public static void SetLastHeroInstanceId(ulong id)
	{
		PlayerPrefsSerializer.SetString ("heroinstanceid", id.ToString());
	}

	/// <summary>
	/// Saves the pet info.
	/// </summary>
	/// <param name="info">Info.</param>
	public static void SavePetInfo(DSClientData.PetInfo info)
	{
		// Upsert keyed on instanceId that keeps list order; the whole list is loaded, edited in
		// memory and written back with one SetData.
		DSClientData.PetInfoList list = LoadPetInfoList();

		if(list != null)
		{
			// Find returns only the first entry with this instanceId; any later entries with the
			// same id stay in the list.
			DSClientData.PetInfo item = list.petInfoList.Find(x=> x.instanceId == info.instanceId);

			// The old entry's position is kept so the replacement goes back into the same slot.
			// Example: [A(1), B(2), C(3)] saving B'(2) finds index 1, removal leaves [A, C], and
			// Insert(1) gives [A, B', C]. An unmatched id leaves index at -1 and is appended at
			// the end.
			int index = -1;
			if(item != null)
			{
				index = list.petInfoList.IndexOf(item);
				list.petInfoList.Remove(item);
			}

			if(index == -1)
				list.petInfoList.Add(info);
			else
				list.petInfoList.Insert(index, info);
		}
		else
		{
			// Reached only if the loader yielded null; a fresh list holding just this item
			// replaces it.
			list = new DSClientData.PetInfoList();
			list.petInfoList.Add(info);
		}

		SavePetInfoList(list);
	}

	/// <summary>
	/// Same position-keeping upsert as SavePetInfo, applied to growth records, which are also held
	/// in a field named petInfoList.
	/// </summary>
	public static void SavePetGrowthInfo(DSClientData.PetGrowthInfo info)
	{
		// If the key was absent, the loader has already stored an empty list before this method
		// saves again below.
		DSClientData.PetGrowthInfoList list = LoadPetGrowthInfoList();

		if(list != null)
		{
			DSClientData.PetGrowthInfo item = list.petInfoList.Find(x=> x.instanceId == info.instanceId);

			int index = -1;
			if(item != null)
			{
				index = list.petInfoList.IndexOf(item);
				list.petInfoList.Remove(item);
			}

			if(index == -1)
				list.petInfoList.Add(info);
			else
				list.petInfoList.Insert(index, info);
		}
		else
		{
			list = new DSClientData.PetGrowthInfoList();
			list.petInfoList.Add(info);
		}

		SavePetGrowthInfoList(list);
	}

	/// <summary>
	/// Removes the pet info.
	/// </summary>
	/// <param name="info">Info.</param>
	public static void RemovePetInfo(DSClientData.PetInfo info)
	{
		// The list is written back only when a matching instanceId was found, so removing an
		// unknown pet leaves storage untouched; only the first match is removed.
		DSClientData.PetInfoList list = LoadPetInfoList();

		if(list != null)
		{
			DSClientData.PetInfo item = list.petInfoList.Find(x=> x.instanceId == info.instanceId);

			if(item != null)
			{
				list.petInfoList.Remove(item);
				SavePetInfoList(list);
			}
		}
	}

	/// <summary>
	/// Same rule as RemovePetInfo, except that the load call itself can store an empty list when
	/// the key was missing.
	/// </summary>
	public static void RemovePetGrowthInfo(DSClientData.PetGrowthInfo info)
	{
		DSClientData.PetGrowthInfoList list = LoadPetGrowthInfoList();

		if(list != null)
		{
			DSClientData.PetGrowthInfo item = list.petInfoList.Find(x=> x.instanceId == info.instanceId);

			if(item != null)
			{
				list.petInfoList.Remove(item);
				SavePetGrowthInfoList(list);
			}
		}
	}

	/// <summary>
	/// Removes the character info list.
	/// </summary>
	public static void RemoveCharacterInfoList()
	{
		// After deletion, LoadCharacterInfoList returns a new empty list.
		PlayerPrefsSerializer.DeleteKey("characterinfolist");
	}

	/// <summary>
	/// Loads the character info list.
	/// </summary>
	/// <returns>The character info list.</returns>
	public static DSClientData.CharacterInfoList LoadCharacterInfoList()
	{
		// An absent key gives an empty list that is not stored.
		if(PlayerPrefsSerializer.HasKey("characterinfolist"))
		{
			DSClientData.CharacterInfoList characterInfoList = PlayerPrefsSerializer.GetData<DSClientData.CharacterInfoList>("characterinfolist");

			return characterInfoList;
		}
		else
		{
			DSClientData.CharacterInfoList characterInfoList = new DSClientData.CharacterInfoList();

			return characterInfoList;
		}
	}

	public static void RemoveCharacterGrowthInfoList()
	{
		PlayerPrefsSerializer.DeleteKey("herogrowthinfolist");
	}

	/// <summary>
	/// Unlike the other list loaders, this returns null when the key is absent, so callers must
	/// check for null; SaveCharacterGrowthInfo relies on that to start a new list.
	/// </summary>
	public static DSClientData.CharacterGrowthInfoList LoadCharacterGrowthInfoList()
	{
		if(PlayerPrefsSerializer.HasKey("herogrowthinfolist"))
		{
			DSClientData.CharacterGrowthInfoList characterGrowthInfoList = PlayerPrefsSerializer.GetData<DSClientData.CharacterGrowthInfoList>("herogrowthinfolist");

			return characterGrowthInfoList;
		}
		return null;
	}

	/// <summary>
	/// Saves the character info list.
	/// </summary>
	/// <param name="list">List.</param>
	public static void SaveCharacterInfoList(DSClientData.CharacterInfoList list)
	{
		PlayerPrefsSerializer.SetData("characterinfolist", list);
	}

	public static void SaveCharacterGrowthInfoList(DSClientData.CharacterGrowthInfoList list)
	{
		PlayerPrefsSerializer.SetData("herogrowthinfolist", list);
	}

	/// <summary>
	/// Saves the character info.
	/// </summary>
	/// <param name="info">Info.</param>
	public static void SaveCharacterInfo(DSClientData.CharacterInfo info)
	{
		// Upsert keyed on dataId rather than instanceId, and unlike SavePetInfo the replacement is
		// appended at the end. Example: [A(1), B(2), C(3)] saving B'(2) gives [A, C, B'].
		DSClientData.CharacterInfoList list = LoadCharacterInfoList();
		if(list != null)
		{
			DSClientData.CharacterInfo item = list.characterInfoList.Find(x=> x.dataId == info.dataId);
			if(item != null)
			{
				list.characterInfoList.Remove(item);
			}

			list.characterInfoList.Add(info);
		}
		else
		{
			list = new DSClientData.CharacterInfoList();
			list.characterInfoList.Add(info);
		}

		SaveCharacterInfoList(list);
	}

	public static void SaveCharacterGrowthInfo(DSClientData.CharacterGrowthInfo info)
	{
		// Null here means nothing was stored yet, since this loader returns null for an absent
		// key; the else branch then starts a new list.
		DSClientData.CharacterGrowthInfoList list = LoadCharacterGrowthInfoList();
		if(list != null)
		{
			// Only the first entry with this dataId is removed before the new record is appended.
			DSClientData.CharacterGrowthInfo item = list.characterGrowthInfoList.Find(x=> x.dataId == info.dataId);
			if(item != null)
			{
				list.characterGrowthInfoList.Remove(item);
			}

			list.characterGrowthInfoList.Add(info);
		}
		else
		{
			list = new DSClientData.CharacterGrowthInfoList();
			list.characterGrowthInfoList.Add(info);
		}

		SaveCharacterGrowthInfoList(list);
	}

	/// <summary>
	/// An absent key gives an empty list that is not saved, as with the pet info list.
	/// </summary>
	public static DSClientData.TreasureInfoList LoadTreasureInfoList(bool userDefaultPetOption = true)
	{
		if(PlayerPrefsSerializer.HasKey("treasureinfolist"))
		{
			DSClientData.TreasureInfoList treasureInfoList = PlayerPrefsSerializer.GetData<DSClientData.TreasureInfoList>("treasureinfolist");

			return treasureInfoList;
		}
		else
		{
			DSClientData.TreasureInfoList treasureInfoList = new DSClientData.TreasureInfoList();

			return treasureInfoList;
		}
	}

	/// <summary>
	/// Replaces the whole stored treasure list with the given object.
	/// </summary>
	public static void SaveTreasureInfoList(DSClientData.TreasureInfoList list)
	{
		PlayerPrefsSerializer.SetData("treasureinfolist", list);
	}

	/// <summary>
	/// Position-keeping upsert like SavePetInfo, but matched on dataId, so two treasures sharing a
	/// dataId are treated as one entry.
	/// </summary>
	public static void SaveTreasureInfo(DSClientData.TreasureInfo info)
	{
		DSClientData.TreasureInfoList list = LoadTreasureInfoList(true);

		if(list != null)
		{
			DSClientData.TreasureInfo item = list.treasureInfoList.Find(x=> x.dataId == info.dataId);

			int index = -1;
			if(item != null)
			{
				index = list.treasureInfoList.IndexOf(item);
				list.treasureInfoList.Remove(item);
			}

			if(index == -1)
				list.treasureInfoList.Add(info);
			else
				list.treasureInfoList.Insert(index, info);
		}
		else
		{
			list = new DSClientData.TreasureInfoList();
			list.treasureInfoList.Add(info);
		}

		SaveTreasureInfoList(list);
	}

	public static void RemoveTreasureInfoList()
	{
		PlayerPrefsSerializer.DeleteKey("treasureinfolist");
	}

	/// <summary>
	/// Matches on dataId and saves only when an entry was actually removed.
	/// </summary>
	public static void RemoveTreasureInfo(DSClientData.TreasureInfo info)
	{
		DSClientData.TreasureInfoList list = LoadTreasureInfoList();

		if(list != null)
		{
			DSClientData.TreasureInfo item = list.treasureInfoList.Find(x=> x.dataId == info.dataId);

			if(item != null)
			{
				list.treasureInfoList.Remove(item);
				SaveTreasureInfoList(list);
			}
		}
	}

	/// <summary>
	/// Loads the current character.
	/// </summary>
	/// <returns>The current character.</returns>
	public static int LoadCurrentCharacter(int defaultId)
	{
		// The caller supplies the fallback id, which is returned when no character has been saved.
		int characterId = PlayerPrefsSerializer.GetInt("character", defaultId);

		return characterId;
	}

	/// <summary>
	/// Saves the current character.
	/// </summary>
	/// <param name="characterId">Character identifier.</param>
	public static void SaveCurrentCharacter(int characterId)
	{
		PlayerPrefsSerializer.SetInt("character", characterId);
	}

	/// <summary>
	/// Loads the current normal dungeon level.
	/// </summary>
	/// <returns>The current normal dungeon level.</returns>
	public static int LoadCurrentNormalDungeonLevel()
	{
		// Defaults to stage 1 when nothing is stored; kept under a separate key from the last
		// cleared stage below.
		int level = PlayerPrefsSerializer.GetInt("normaldungeonstage", 1);

		return level;
	}

	/// <summary>
	/// Saves the current normal dungeon level.
	/// </summary>
	/// <param name="level">Level.</param>
	public static void SaveCurrentNormalDungeonLevel(int level)
	{
		PlayerPrefsSerializer.SetInt ("normaldungeonstage", level);
	}

	public static int LoadLastNormalDungeonLevel()
	{
		// Also defaults to 1 when absent, the same as the current stage, so a fresh save reads 1
		// for both.
		int level = PlayerPrefsSerializer.GetInt ("lastclearnormaldungeonstage", 1);

		return level;
	}

	public static void SaveLastNormalDungeonLevel(int level)
	{
		PlayerPrefsSerializer.SetInt ("lastclearnormaldungeonstage", level);
	}


	/// <summary>
	/// Loads the gold.
	/// </summary>
	/// <returns>The gold.</returns>
	public static BigInteger LoadGold()
	{
		// Stored as text and parsed with radix 10, which lets the amount exceed the int range that
		// the SetInt-based counters are limited to; an absent key parses the default "0".
		BigInteger gold = new BigInteger(PlayerPrefsSerializer.GetString("gold", "0"), 10);

		return gold;
	}

	/// <summary>
	/// Saves the gold.
	/// </summary>
	/// <param name="gold">Gold.</param>
	public static void SaveGold(BigInteger gold)
	{
		// Writes the text that LoadGold parses back with radix 10.
		PlayerPrefsSerializer.SetString("gold", gold.ToString());
	}

	/// <summary>
	/// Loads the crystal.
	/// </summary>
	/// <returns>The crystal.</returns>
	public static BigInteger LoadCrystal()
	{
		// Same text-backed BigInteger scheme as gold, under its own key.
		BigInteger crystal = new BigInteger(PlayerPrefsSerializer.GetString("crystal", "0"), 10);

		return crystal;
	}

	/// <summary>
	/// Saves the crystal.
	/// </summary>
	/// <param name="crystal">Crystal.</param>
	public static void SaveCrystal(BigInteger crystal)
	{
		PlayerPrefsSerializer.SetString("crystal", crystal.ToString());
	}

	/// <summary>
	/// Loads the goldenkey.
	/// </summary>
	/// <returns>The goldenkey.</returns>
	public static BigInteger LoadGoldenKey()
	{
		// Same scheme as gold; defaults to 0 when absent.
		BigInteger goldenkey = new BigInteger(PlayerPrefsSerializer.GetString("goldenkey", "0"), 10);

		return goldenkey;
	}

	/// <summary>
	/// Saves the goldenkey.
	/// </summary>
	/// <param name="goldenkey">Goldenkey.</param>
	public static void SaveGoldenKey(BigInteger goldenkey)
	{
		PlayerPrefsSerializer.SetString("goldenkey", goldenkey.ToString());
	}

	/// <summary>
	/// Loads the soulstone.
	/// </summary>
	/// <returns>The soulstone.</returns>
	public static BigInteger LoadSoulStone()
	{
		// Same scheme as gold; defaults to 0 when absent.
		BigInteger soulstone = new BigInteger(PlayerPrefsSerializer.GetString("soulstone", "0"), 10);

		return soulstone;
	}

	/// <summary>
	/// Saves the soulstone.
	/// </summary>
	/// <param name="soulstone">Soulstone.</param>
	public static void SaveSoulStone(BigInteger soulstone)
	{
		PlayerPrefsSerializer.SetString("soulstone", soulstone.ToString());
	}

	/// <summary>
	/// Loads the Hammer.
	/// </summary>
	/// <returns>The Hammer.</returns>
	public static BigInteger LoadHammer()
	{
		// The hammer, sword, bow and wand amounts all follow the gold scheme, each under its own
		// key and each defaulting to 0.
		BigInteger hammer = new BigInteger(PlayerPrefsSerializer.GetString("hammer", "0"), 10);

		return hammer;
	}

	/// <summary>
	/// Saves the Hammer.
	/// </summary>
	/// <param name="hammer">Hammer.</param>
	public static void SaveHammer(BigInteger hammer)
	{
		PlayerPrefsSerializer.SetString("hammer", hammer.ToString());
	}

	/// <summary>
	/// Loads the sword.
	/// </summary>
	/// <returns>The sword.</returns>
	public static BigInteger LoadSword()
	{
		BigInteger sword = new BigInteger(PlayerPrefsSerializer.GetString("sword", "0"), 10);

		return sword;
	}

	/// <summary>
	/// Saves the sword.
	/// </summary>
	/// <param name="sword">Sword.</param>
	public static void SaveSword(BigInteger sword)
	{
		PlayerPrefsSerializer.SetString("sword", sword.ToString());
	}

	/// <summary>
	/// Loads the bow.
	/// </summary>
	/// <returns>The bow.</returns>
	public static BigInteger LoadBow()
	{
		BigInteger bow = new BigInteger(PlayerPrefsSerializer.GetString("bow", "0"), 10);

		return bow;
	}

	/// <summary>
	/// Saves the bow.
	/// </summary>
	/// <param name="bow">Bow.</param>
	public static void SaveBow(BigInteger bow)
	{
		PlayerPrefsSerializer.SetString("bow", bow.ToString());
	}

	/// <summary>
	/// Loads the wand.
	/// </summary>
	/// <returns>The wand.</returns>
	public static BigInteger LoadWand()
	{
		BigInteger wand = new BigInteger(PlayerPrefsSerializer.GetString("wand", "0"), 10);

		return wand;
	}

	/// <summary>
	/// Saves the wand.
	/// </summary>
	/// <param name="wand">Wand.</param>
	public static void SaveWand(BigInteger wand)
	{
		PlayerPrefsSerializer.SetString("wand", wand.ToString());
	}

	/// <summary>
	/// Loads the revive ticket.
	/// </summary>
	/// <returns>The revive ticket.</returns>
	public static int LoadReviveTicket()
	{
		// Plain int counter that defaults to 0; unlike the currencies it is limited to int range.
		int reviveTicket = PlayerPrefsSerializer.GetInt ("reviveticket", 0);

		return reviveTicket;
	}

	/// <summary>
	/// Saves the revive ticket.
	/// </summary>
	/// <param name="reviveTicket">Revive ticket.</param>
	public static void SaveReviveTicket(int reviveTicket)
	{
		PlayerPrefsSerializer.SetInt ("reviveticket", reviveTicket);
	}

	/// <summary>
	/// Loads the AD skip ticket.
	/// </summary>
	/// <returns>The AD skip ticket.</returns>
	public static int LoadADSkipTicket()
	{
		// Int counter defaulting to 0, stored under its own key.
		int ADSkipTicket = PlayerPrefsSerializer.GetInt ("adskipticket", 0);
		return ADSkipTicket;
	}

	/// <summary>
	/// Saves the AD skip ticket.
	/// </summary>
	/// <param name="ADSkipTicket">AD skip ticket.</param>
	public static void SaveADSkipTicket(int ADSkipTicket)
	{
		PlayerPrefsSerializer.SetInt ("adskipticket", ADSkipTicket);
	}

	public static int LoadReincarnationCount()
	{
		// Defaults to 0 when never saved.
		int reincarnationCount = PlayerPrefsSerializer.GetInt ("reincarnationcount", 0);

		return reincarnationCount;
	}

	public static void SaveReincarnationCount(int count)
	{
		PlayerPrefsSerializer.SetInt ("reincarnationcount", count);
	}

	public static int PetInventorySlotPurchasedCount()
	{
		return PlayerPrefsSerializer.GetInt ("purchasepetinventoryslotcount", 0);
	}

	/// <summary>
	/// Read-modify-write that stores the current count plus one: 3 becomes 4, and a count that was
	/// never set goes from 0 to 1.
	/// </summary>
	public static void AddPetInventorySlotPurchasedCount()
	{
		PlayerPrefsSerializer.SetInt ("purchasepetinventoryslotcount", PetInventorySlotPurchasedCount() + 1);
	}

	public static void SetPetInventorySlotPurchasedCount(int count)
	{
		PlayerPrefsSerializer.SetInt ("purchasepetinventoryslotcount", count);
	}

	public static int TreasureInventorySlotPurchasedCount()
	{
		return PlayerPrefsSerializer.GetInt ("purchasetreasureinventoryslotcount", 0);
	}

	/// <summary>
	/// Same increment as the pet slot count, under the treasure key.
	/// </summary>
	public static void AddTreasureInventorySlotPurchasedCount()
	{
		PlayerPrefsSerializer.SetInt ("purchasetreasureinventoryslotcount", TreasureInventorySlotPurchasedCount() + 1);
	}

	public static void SetTreasureInventorySlotPurchasedCount(int count)
	{
		PlayerPrefsSerializer.SetInt ("purchasetreasureinventoryslotcount", count);
	}

	/// <summary>
	/// Sort preferences default to 0, except the collection sort type, which defaults to 2.
	/// </summary>
	public static int LoadPetLevelSortType() {
		return PlayerPrefsSerializer.GetInt ("petlevelsorttype", 0);
	}

	public static void SavePetLevelSortType(int type) {
		PlayerPrefsSerializer.SetInt ("petlevelsorttype", type);
	}

	public static int LoadPetPartySortType() {
		return PlayerPrefsSerializer.GetInt ("petpartysorttype", 0);
	}

	public static void SavePetCollectionSortType(int type) {
		PlayerPrefsSerializer.SetInt ("petcollectionsorttype", type);
	}

	/// <summary>
	/// Default is 2 here, not 0 like the level and party sort types.
	/// </summary>
	public static int LoadPetCollectionSortType() {
		return PlayerPrefsSerializer.GetInt ("petcollectionsorttype", 2);
	}

	public static void SavePetPartySortType(int type) {
		PlayerPrefsSerializer.SetInt ("petpartysorttype", type);
	}

	public static int LoadSpecialDungeonClearStage(DungeonType dungeonType)
	{
		// The key appends the enum member's name from ToString, so renaming a DungeonType member
		// leaves its old stage under a key no longer read; an absent key reads as 0.
		int stage = PlayerPrefsSerializer.GetInt (string.Format("specialdungeonclearstage{0}", dungeonType.ToString()), 0);
		return stage;
	}

	public static void RemoveSpecialDungeonClearStage(DungeonType dungeonType)
	{
		PlayerPrefsSerializer.DeleteKey (string.Format("specialdungeonclearstage{0}", dungeonType.ToString()));
	}

	/// <summary>
	/// Only ever raises the stored stage. With 5 stored, saving 3 leaves 5 and saving 7 stores 7;
	/// an equal value is skipped. Lowering requires RemoveSpecialDungeonClearStage first.
	/// </summary>
	public static void SaveSpecialDungeonClearStage(DungeonType dungeonType, int stage)
	{
		int currentStage = LoadSpecialDungeonClearStage (dungeonType);

		if(currentStage < stage)
		{
			PlayerPrefsSerializer.SetInt (string.Format("specialdungeonclearstage{0}", dungeonType.ToString()), stage);
		}
	}

	/// <summary>
	/// Returns the stored ticket record or, when none exists, a new full one with current set to
	/// maxTicketCount and nextChargeTime set to the current UTC time; that default is not stored
	/// until SaveDungeonTicketInfo is called.
	/// </summary>
	public static DSClientData.DungeonTicketInfo LoadDungeonTicketInfo(DungeonType dungeonType, int maxTicketCount)
	{
		//weaponD use same ticket..
		if(dungeonType == DungeonType.kHammer || dungeonType == DungeonType.kSword || dungeonType == DungeonType.kBow || dungeonType == DungeonType.kWand)
		{
			// kHammer is the single key shared by the four weapon types, so Save and Remove apply
			// the same mapping; without it they would address a different record from the one read
			// here.
			dungeonType = DungeonType.kHammer;
		}

		// A null result from GetData is treated as no record stored.
		DSClientData.DungeonTicketInfo dungeonTicketInfo = PlayerPrefsSerializer.GetData<DSClientData.DungeonTicketInfo> (string.Format("dungeonticketinfo{0}", dungeonType.ToString()));
		if(dungeonTicketInfo != null)
		{
			return dungeonTicketInfo;
		}
		else
		{
			dungeonTicketInfo = new DSClientData.DungeonTicketInfo();
			dungeonTicketInfo.current = maxTicketCount;
			dungeonTicketInfo.nextChargeTime = ClientTimeManager.Instance.UtcTime;

			return dungeonTicketInfo;
		}
	}

	public static void SaveDungeonTicketInfo(DungeonType dungeonType, DSClientData.DungeonTicketInfo dungeonTicketInfo)
	{
		//weaponD use same ticket..
		if(dungeonType == DungeonType.kHammer || dungeonType == DungeonType.kSword || dungeonType == DungeonType.kBow || dungeonType == DungeonType.kWand)
		{
			dungeonType = DungeonType.kHammer;
		}

		// Saving for kSword, kBow or kWand lands on the kHammer record, so it replaces the ticket
		// state of all four weapon dungeons.
		PlayerPrefsSerializer.SetData (string.Format("dungeonticketinfo{0}", dungeonType.ToString()), dungeonTicketInfo);
	}
	public static void RemoveDungeonTicketInfo(DungeonType dungeonType)
	{
		//weaponD use same ticket..
		if(dungeonType == DungeonType.kHammer || dungeonType == DungeonType.kSword || dungeonType == DungeonType.kBow || dungeonType == DungeonType.kWand)
		{
			dungeonType = DungeonType.kHammer;
		}

		// Removing for any of the four weapon types clears their one shared record.
		PlayerPrefsSerializer.DeleteKey (string.Format("dungeonticketinfo{0}", dungeonType.ToString()));
	}

	public static void SaveLastCollectionRewardGainedTime(DSClientData.LastCollectionRewardGainedTime time)
	{
		PlayerPrefsSerializer.SetData("lastpetcollectionrewardgainedtime", time);
	}

	public static void RemoveLastCollectionRewardGainedTime()
	{
		PlayerPrefsSerializer.DeleteKey("lastpetcollectionrewardgainedtime");
	}

	public static DSClientData.LastCollectionRewardGainedTime LoadLastCollectionRewardGainedTime()
	{
		// When nothing is stored, both pet and treasure times default to two days before the
		// current UTC time; that default is returned without being stored.
		DSClientData.LastCollectionRewardGainedTime time = PlayerPrefsSerializer.GetData<DSClientData.LastCollectionRewardGainedTime>("lastpetcollectionrewardgainedtime");

		if(time == null)
		{
			time = new DSClientData.LastCollectionRewardGainedTime();
			time.pet = ClientTimeManager.Instance.UtcTime.AddDays(-2);
			time.treasure = ClientTimeManager.Instance.UtcTime.AddDays(-2);
		}


		return time;
	}


	public static void SaveMissionCount(MissionGoalType type, BigInteger count)
	{
		// The key suffix is the enum's integer value, not its name, so renumbering MissionGoalType
		// members points counts at other keys. Counts use the same text-backed BigInteger form as
		// the currencies.
		PlayerPrefsSerializer.SetString(string.Format("missioncount_season2{0}", ((int)type).ToString()), count.ToString());
	}

	public static BigInteger LoadMissionCount(MissionGoalType type)
	{
		// An absent key parses the default "0".
		string countStr = PlayerPrefsSerializer.GetString(string.Format("missioncount_season2{0}", ((int)type).ToString()), "0");

		BigInteger count = new BigInteger (countStr, 10);

		return count;
	}

	public static void RemoveMissionCount(MissionGoalType type)
	{
		PlayerPrefsSerializer.DeleteKey (string.Format ("missioncount_season2{0}", ((int)type).ToString ()));
	}

	public static void SaveMissionRewardReceived(int missionId)
	{
		// Presence flag: 1 is written, but CheckMissionRewardReceived tests only HasKey, so the
		// value is never read and only deleting the key would clear it.
		PlayerPrefsSerializer.SetInt (string.Format ("missionrewardreceived_season2{0}", missionId), 1);
	}

	public static bool CheckMissionRewardReceived(int missionId)
	{
		return PlayerPrefsSerializer.HasKey (string.Format ("missionrewardreceived_season2{0}", missionId));
	}

	/// <summary>
	/// Saves the daily mission info list.
	/// </summary>
	/// <param name="dailyMissionInfoList">Daily mission info list.</param>
	public static void SaveDailyMissionInfoList(DSClientData.DailyMissionInfoList dailyMissionInfoList)
	{
		PlayerPrefsSerializer.SetData("dailymissioninfolist", dailyMissionInfoList);
	}

	/// <summary>
	/// Loads the daily mission info list.
	/// </summary>
	/// <returns>The daily mission info list.</returns>
	public static DSClientData.DailyMissionInfoList LoadDailyMissionInfoList()
	{
		// Returns GetData's result unchanged with no empty default, so callers must handle a
		// missing record themselves.
		return PlayerPrefsSerializer.GetData<DSClientData.DailyMissionInfoList>("dailymissioninfolist");
	}

	/// <summary>
	/// Removes the daily mission info list.
	/// </summary>
	public static void RemoveDailyMissionInfoList()
	{
		PlayerPrefsSerializer.DeleteKey("dailymissioninfolist");
	}

	public static void SaveLastRunTime(DSClientData.LastRunTime time)
	{
		// Stored under a key ending in _season2, distinct from any other last-run key.
		PlayerPrefsSerializer.SetData("lastruntime_season2", time);
	}

	public static DSClientData.LastRunTime LoadLastRunTime()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.LastRunTime>("lastruntime_season2");
	}

	public static void RemoveLastRunTime()
	{
		PlayerPrefsSerializer.DeleteKey("lastruntime_season2");
	}

	/// <summary>
	/// Marks the character passive as enabled.
	/// </summary>
	/// <param name="id">Passive identifier.</param>
	public static void SaveEnableCharacterPassive(int id)
	{
		// Enabled state is the existence of the key; the 1 written here is never read by
		// CheckEnableCharacterPassive.
		PlayerPrefsSerializer.SetInt (string.Format ("enablecharacterpassive{0}", id), 1);
	}

	/// <summary>
	/// Checks whether the character passive is enabled.
	/// </summary>
	/// <returns><c>true</c>, if the character passive is enabled, <c>false</c> otherwise.</returns>
	/// <param name="id">Passive identifier.</param>
	public static bool CheckEnableCharacterPassive(int id)
	{
		return PlayerPrefsSerializer.HasKey(string.Format("enablecharacterpassive{0}", id));
	}

	public static void SaveEnableCharacterSkill(int id)
	{

		// Same presence-flag scheme as passives, under a separate key prefix, so a skill and a
		// passive with the same id don't collide.
		PlayerPrefsSerializer.SetInt (string.Format ("enablecharacterskill{0}", id), 1);
	}

	public static bool CheckEnableCharacterSkill(int id) {
		return PlayerPrefsSerializer.HasKey(string.Format("enablecharacterskill{0}", id));
	}

	public static void SavePetStoreInfo(DSClientData.PetStoreInfo info)
	{
		// Each store's info is one object under its own key. The store loaders below return
		// GetData's result without substituting a default.
		PlayerPrefsSerializer.SetData("petstoreinfo", info);
	}

	public static DSClientData.PetStoreInfo LoadPetStoreInfo()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.PetStoreInfo>("petstoreinfo");
	}

	public static void RemovePetStoreInfo()
	{
		PlayerPrefsSerializer.DeleteKey("petstoreinfo");
	}

	public static void SaveTreasureStoreInfo(DSClientData.TreasureStoreInfo info)
	{
		PlayerPrefsSerializer.SetData("treasurestoreinfo", info);
	}

	public static DSClientData.TreasureStoreInfo LoadTreasureStoreInfo()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.TreasureStoreInfo>("treasurestoreinfo");
	}

	public static void RemoveTreasureStoreInfo()
	{
		PlayerPrefsSerializer.DeleteKey("treasurestoreinfo");
	}

	public static void SaveNormalStoreInfo(DSClientData.NormalStoreInfo info)
	{
		PlayerPrefsSerializer.SetData("normalstoreinfo", info);
	}

	public static DSClientData.NormalStoreInfo LoadNormalStoreInfo()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.NormalStoreInfo>("normalstoreinfo");
	}

	public static void RemoveNormalStoreInfo()
	{
		PlayerPrefsSerializer.DeleteKey("normalstoreinfo");
	}

	public static void SaveItemStoreInfo(DSClientData.ItemStoreInfo info)
	{
		PlayerPrefsSerializer.SetData("itemstoreinfo", info);
	}

	public static DSClientData.ItemStoreInfo LoadItemStoreInfo()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.ItemStoreInfo>("itemstoreinfo");
	}

	public static void RemoveItemStoreInfo()
	{
		PlayerPrefsSerializer.DeleteKey("itemstoreinfo");
	}

	public static void SaveBuffStoreInfo(DSClientData.BuffStoreInfo info)
	{
		PlayerPrefsSerializer.SetData("buffstoreinfo", info);
	}

	public static DSClientData.BuffStoreInfo LoadBuffStoreInfo()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.BuffStoreInfo>("buffstoreinfo");
	}

	public static void RemoveBuffStoreInfo()
	{
		PlayerPrefsSerializer.DeleteKey("buffstoreinfo");
	}

	public static void SaveCrystalStoreInfo(DSClientData.CrystalStoreInfo info)
	{
		PlayerPrefsSerializer.SetData("crystalstoreinfo", info);
	}

	public static DSClientData.CrystalStoreInfo LoadCrystalStoreInfo()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.CrystalStoreInfo>("crystalstoreinfo");
	}

	public static void RemoveCrystalStoreInfo()
	{
		PlayerPrefsSerializer.DeleteKey("crystalstoreinfo");
	}

	public static void SavePackageStoreInfo(DSClientData.PackageStoreInfo info)
	{
		PlayerPrefsSerializer.SetData("packagestoreinfo", info);
	}

	public static DSClientData.PackageStoreInfo LoadPackageStoreInfo()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.PackageStoreInfo>("packagestoreinfo");
	}

	public static void RemovePackageStoreInfo()
	{
		PlayerPrefsSerializer.DeleteKey("packagestoreinfo");
	}

	public static void SaveRewardPassiveInfoList(DSClientData.RewardPassiveInfoList infoList)
	{
		PlayerPrefsSerializer.SetData("rewardpassiveinfolist", infoList);
	}

	public static DSClientData.RewardPassiveInfoList LoadRewardPassiveInfoList()
	{
		// A null from the serializer is replaced by an empty list, which is returned but not
		// saved.
		DSClientData.RewardPassiveInfoList infoList = PlayerPrefsSerializer.GetData<DSClientData.RewardPassiveInfoList>("rewardpassiveinfolist");

		if(infoList == null) {
			infoList = new DSClientData.RewardPassiveInfoList();
		}

		return infoList;
	}

	public static void RemoveRewardPassiveInfoList()
	{
		PlayerPrefsSerializer.DeleteKey("rewardpassiveinfolist");
	}

	public static void SavePostInfoList(DSClientData.PostInfoList postInfoList)
	{
		PlayerPrefsSerializer.SetData("postinfolist", postInfoList);
	}

	public static DSClientData.PostInfoList LoadPostInfoList()
	{
		// Same null-to-empty rule, returning the new list directly without storing it.
		DSClientData.PostInfoList postInfoList = PlayerPrefsSerializer.GetData<DSClientData.PostInfoList>("postinfolist");

		if(postInfoList == null) {
			return new DSClientData.PostInfoList();
		}

		return postInfoList;
	}

	public static void RemovePostInfoList()
	{
		PlayerPrefsSerializer.DeleteKey("postinfolist");
	}

	public static void SaveAttendanceInfoList(DSClientData.AttendanceInfoList attendanceInfoList)
	{
		PlayerPrefsSerializer.SetData("attendanceinfolist", attendanceInfoList);
	}

	public static DSClientData.AttendanceInfoList LoadAttendanceInfoList()
	{
		// A missing record yields a new empty object that is not stored.
		DSClientData.AttendanceInfoList attendanceInfoList = PlayerPrefsSerializer.GetData<DSClientData.AttendanceInfoList>("attendanceinfolist");
		if(attendanceInfoList == null) {
			return new DSClientData.AttendanceInfoList();
		}

		return attendanceInfoList;
	}

	public static void RemoveAttendanceInfoList()
	{
		PlayerPrefsSerializer.DeleteKey("attendanceinfolist");
	}

	public static void SaveTutorial(int id) {

		// Tutorial completion is likewise a presence flag, under a key with an underscore before
		// the id.
		PlayerPrefsSerializer.SetInt (string.Format ("checktutorial_season2_{0}", id), 1);
	}

	public static bool CheckTutorial(int id) {
		return PlayerPrefsSerializer.HasKey(string.Format("checktutorial_season2_{0}", id));
	}

	public static void SaveDailyPackageContentList(DSClientData.DailyPackageContentList dailyPackageContentList)
	{
		PlayerPrefsSerializer.SetData("dailypackagecontentlist", dailyPackageContentList);
	}

	public static DSClientData.DailyPackageContentList LoadDailyPackageContentList()
	{
		// A missing record gives a new empty list, returned without being stored.
		DSClientData.DailyPackageContentList dailyPackageContentList = PlayerPrefsSerializer.GetData<DSClientData.DailyPackageContentList>("dailypackagecontentlist");
		if(dailyPackageContentList == null) {
			return new DSClientData.DailyPackageContentList();
		}


		return dailyPackageContentList;
	}

    //Terms of use를 사용자가 확인했는지 확인
    public static bool CheckUserAgreeTerms()
    {
        // Uses Unity's PlayerPrefs directly and compares the value to 1, unlike the HasKey-based
        // flags; any other stored value counts as not agreed.
        return PlayerPrefs.GetInt("checkuseragreeterms", 0) == 1;
    }

    //Terms of use를 사용자가 확인했을 시, Flag저장
    public static void SaveUserAgreeTermsFlag()
    {
        PlayerPrefs.SetInt("checkuseragreeterms", 1);
    }

    public static bool CheckSeason1Reward()
    {
        // Same value-equals-1 check through Unity's PlayerPrefs; absent reads as 0 and so returns
        // false.
        return PlayerPrefs.GetInt("checkseason1reward", 0) == 1;
    }

    public static void SaveSeason1RewardFlag()
    {
        PlayerPrefs.SetInt("checkseason1reward", 1);
    }


    public static void SaveFeverInfo(DSClientData.FeverInfo info)
	{
		PlayerPrefsSerializer.SetData("feverinfo", info);
	}

	public static void RemoveFeverInfo()
	{
		PlayerPrefsSerializer.DeleteKey ("feverinfo");
	}

	public static DSClientData.FeverInfo LoadFeverInfo()
	{
		// No default is applied: a missing fever record comes back as whatever GetData returns.
		return PlayerPrefsSerializer.GetData<DSClientData.FeverInfo>("feverinfo");
	}

	public static void SaveStageRankingRewardInfoList(DSClientData.RankingRewardInfoList infoList)
	{
		PlayerPrefsSerializer.SetData("stagerankingrewardinfolist", infoList);
	}

	public static void RemoveStageRankingRewardInfoList()
	{
		PlayerPrefsSerializer.DeleteKey ("stagerankingrewardinfolist");
	}

	public static DSClientData.RankingRewardInfoList LoadStageRankingRewardInfoList()
	{
		// Returns GetData's result with no empty default.
		return PlayerPrefsSerializer.GetData<DSClientData.RankingRewardInfoList>("stagerankingrewardinfolist");
	}

	public static DSClientData.PetWarTicketADCoolTime LoadPetWarTicketADDelayTime()
	{
		// A missing cooldown record becomes a new default object that isn't stored until
		// SavePetWarTicketADDelayTime is called.
		DSClientData.PetWarTicketADCoolTime petWarTicketADCoolTime = PlayerPrefsSerializer.GetData<DSClientData.PetWarTicketADCoolTime> ("petwarticketaddelaytime");
		if(petWarTicketADCoolTime == null) {
			petWarTicketADCoolTime = new DSClientData.PetWarTicketADCoolTime ();
		}

		return petWarTicketADCoolTime;
	}

	public static void SavePetWarTicketADDelayTime(DSClientData.PetWarTicketADCoolTime time) {
		PlayerPrefsSerializer.SetData ("petwarticketaddelaytime", time);
	}

	public static DSClientData.PetWarOpponentListData LoadPetWarOpponentListData()
	{
		// No default is substituted, unlike the cooldown loader above.
		return PlayerPrefsSerializer.GetData<DSClientData.PetWarOpponentListData>("petwaropponentlistdata");
	}

	public static void SavePetWarOpponentListData(DSClientData.PetWarOpponentListData data)
	{
		PlayerPrefsSerializer.SetData("petwaropponentlistdata", data);
	}

	public static DSClientData.PetCollectionInfoList LoadPetCollectionInfoList()
	{
		return PlayerPrefsSerializer.GetData<DSClientData.PetCollectionInfoList>("petcollectioninfolist");
	}

	public static void SavePetCollectionInfoList(DSClientData.PetCollectionInfoList list)
	{
		PlayerPrefsSerializer.SetData("petcollectioninfolist", list);
	}

	public static bool CheckPetCollectionRewarded(int collectionId)
	{
		// Presence-only flag like the mission rewards; SavePetCollectionRewarded sets it.
		return PlayerPrefsSerializer.HasKey(string.Format("petcollectionrewarded{0}", collectionId));
		
	}

	public static void SavePetCollectionRewarded(int collectionId)
	{
		PlayerPrefsSerializer.SetInt(string.Format("petcollectionrewarded{0}", collectionId), 1);
	}


	public static void SaveSeason1RewardInformation()
	{
		PlayerPrefs.SetInt("season1rewardinformation", 1);
	}

	public static bool checkSeason1RewardInformation()
	{
		// Tests key presence through Unity's PlayerPrefs, whereas CheckSeason1Reward compares a
		// stored value to 1.
		return PlayerPrefs.HasKey ("season1rewardinformation");
	}

	public static void RemoveSeason1RewardInformation()
	{
		// Deleting the key makes checkSeason1RewardInformation return false again.
		PlayerPrefs.DeleteKey ("season1rewardinformation");
	}
}
