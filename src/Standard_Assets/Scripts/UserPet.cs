/*
 * Keeps the user's pet list and the saved record of which pet data ids have been collected. Adding
 * a pet updates the collection record and stacks eggs by data id. A non-egg pet also gets its
 * passives registered with the user's passive set, refreshes the collection-count passive
 * conditions and is saved. Removing lowers a stack or deletes the saved record. The class also
 * sorts the list with Pet's comparers and, on reincarnation, resets every pet and rewrites their
 * saved growth records in one save.
 */
using PelbeLor.Library;
using System;
using System.Collections.Generic;

[Serializable]
public class UserPet
{
    /// <summary>
    /// Static, so subscribers hear about additions from every UserPet instance.
    /// </summary>
    public static event Action<Pet> NewPetAdded;

    public List<Pet> pets;
    public DSClientData.PetCollectionInfoList petCollectionInfoList;

    /// <summary>
    /// The collection record is loaded before the pet list exists; a missing save yields an empty
    /// record.
    /// </summary>
    public UserPet()
    {
        UpdateUserPetCollectionInfoList();
        pets = new List<Pet>();
    }

    #region 펫 컬렉션 관련

    public void UpdateUserPetCollectionInfoList()
    {
        petCollectionInfoList = ClientSaveData.LoadPetCollectionInfoList();

        if (petCollectionInfoList == null)
        {
            petCollectionInfoList = new DSClientData.PetCollectionInfoList();
        }
    }
    #endregion

    #region 펫 정보 찾기

    public Pet FindPet(Int32 petId)
    {
        return pets.Find(x => x.id == petId);
    }

    public Pet FindPet(UInt64 petInstanceId)
    {
        return pets.Find(x => x.instanceId == petInstanceId);
    }
    #endregion

    #region 펫 추가 & 제거

    /// <summary>
    /// Records collection entries for each pet, then adopts the given list object itself as the pet
    /// list, so later edits through either reference affect both; passives are not registered here,
    /// which AddPetPassives does separately.
    /// </summary>
    public void AddPetList(List<Pet> pets)
    {
        for (Int32 i = 0; i < pets.Count; i++)
        {
            AddCollectionData(pets[i]);
        }

        this.pets = pets;
    }

    /// <summary>
    /// Only kPet pets enter the collection, once per data id, and the record is saved only when a
    /// new id was added, so repeat calls cause no write.
    /// </summary>
    public void AddCollectionData(Pet pet)
    {
        Boolean isSave = false;

        if (pet.petType == PetType.kPet)
        {
            DSClientData.PetCollectionInfo petCollectionInfo = petCollectionInfoList.petCollectionInfoList.Find(x => x.dataId == pet.id);

            if (petCollectionInfo == null)
            {
                petCollectionInfo = new DSClientData.PetCollectionInfo();
                petCollectionInfo.dataId = pet.id;
                petCollectionInfoList.petCollectionInfoList.Add(petCollectionInfo);
                isSave = true;
            }
        }

        if (isSave)
        {
            ClientSaveData.SavePetCollectionInfoList(petCollectionInfoList);
        }
    }

    /// <summary>
    /// List form of the single-pet version: all new ids are gathered first and saved in one write.
    /// </summary>
    public void AddCollectionData(List<Pet> petList)
    {
        Boolean isSave = false;


        for (int i = 0; i < petList.Count; i++)
        {
            if (petList[i].petType == PetType.kPet)
            {
                DSClientData.PetCollectionInfo petCollectionInfo = petCollectionInfoList.petCollectionInfoList.Find(x => x.dataId == petList[i].id);

                if (petCollectionInfo == null)
                {
                    petCollectionInfo = new DSClientData.PetCollectionInfo();
                    petCollectionInfo.dataId = petList[i].id;
                    petCollectionInfoList.petCollectionInfoList.Add(petCollectionInfo);
                    isSave = true;
                }
            }
        }

        if (isSave)
        {
            ClientSaveData.SavePetCollectionInfoList(petCollectionInfoList);
        }
    }

    public void AddPetPassives()
    {
        for (Int32 i = 0; i < pets.Count; i++)
        {
            addPetPassive(pets[i]);
        }
    }

    /// <summary>
    /// Egg-type pets stack: an existing egg with the same data id gets its count raised, and the
    /// new object is dropped. Every other pet is added as its own entry, its passives are
    /// registered and it is saved, and the collection passive conditions are refreshed unless
    /// checkCollection is false.
    /// </summary>
    public void AddPet(Pet pet, Boolean checkCollection = true)
    {
        AddCollectionData(pet);

        if (pet.petType == PetType.kEgg)
        {
            Pet targetPet = pets.Find(x => x.id == pet.id);

            if (targetPet != null)
            {
                targetPet.AddCount(1);
                targetPet.SavePetData();
            }
            else
            {
                pets.Add(pet);
                pet.SavePetData();
            }
        }
        else
        {
            pets.Add(pet);
            addPetPassive(pet);
            pet.SavePetData();

            if (checkCollection)
            {
                updateCollectPetPassiveCondition(pet.grade, pet.data.symbol);
            }

            // Runs the first-pet tutorial check only when this addition leaves exactly one kPet
            // pet in the list.
            List<Pet> commonPet = pets.FindAll(x => x.petType == PetType.kPet);
            if (commonPet.Count == 1)
            {
                TMonoSingleton<TutorialManager>.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kGetFirstPet, 1);
            }
        }

        // Raised for stacked eggs too, with the passed object rather than the stack it merged
        // into.
        if (NewPetAdded != null)
        {
            NewPetAdded(pet);
        }
    }

    public Boolean ContainPetId(Int32 petId)
    {
        return pets.Find(x => x.id == petId) != null;
    }

    /// <summary>
    /// A stacked pet loses one from its count and is saved again; the last one is dropped from the
    /// list and its saved record removed.
    /// </summary>
    public void RemovePet(Pet pet)
    {
        if (pet.count > 1)
        {
            pet.count--;
            pet.SavePetData();
        }
        else
        {
            pet.count = 0;
            pets.Remove(pet);
            pet.RemovePetData();
        }
    }
    #endregion

    #region 패시브 관련

    /// <summary>
    /// Hands each of the pet's passives, including those at level 0, to the player's passive set.
    /// </summary>
    private void addPetPassive(Pet pet)
    {
        for (Int32 i = 0; i < pet.passives.Count; i++)
        {
            TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(pet.passives[i]);
        }
    }
    #endregion

    #region 패시브 컨디션 업데이트

    /// <summary>
    /// Passes current counts to four condition groups, each chosen by offsetting an enum value: all
    /// pets, pets of this symbol, pets of this grade, and pets of this grade and symbol. For grade
    /// 3 and symbol 2 the grade offset is 10 × 2 = 20, and the grade-and-symbol offset is 22 from
    /// kPetCollectionCount_Infinite_Grade1_All.
    /// </summary>
    private void updateCollectPetPassiveCondition(Int32 grade, Int32 symbol)
    {
        List<Passive> passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(PassiveConditionType.kPetCollectionCount_Infinite_All);

        // Counts every entry in pets, eggs included, with a stack counted once.
        Double count = (Double)pets.Count;

        for (Int32 i = 0; i < passives.Count; i++)
        {
            passives[i].AddConditionCount(count);
        }

        passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives((PassiveConditionType)(PassiveConditionType.kPetCollectionCount_Infinite_All + symbol));

        count = (Double)pets.FindAll(x => x.data.symbol == symbol).Count;

        for (Int32 i = 0; i < passives.Count; i++)
        {
            passives[i].AddConditionCount(count);
        }

        Int32 addValue = 10 * (grade - 1);
        PassiveConditionType conditionType = (PassiveConditionType)(PassiveConditionType.kPetCollectionCount_Infinite_Grade1_All + addValue);
        passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(conditionType);

        count = (Double)pets.FindAll(x => x.grade == grade).Count;

        for (Int32 i = 0; i < passives.Count; i++)
        {
            passives[i].AddConditionCount(count);
        }

        addValue += symbol;
        conditionType = (PassiveConditionType)(PassiveConditionType.kPetCollectionCount_Infinite_Grade1_All + addValue);
        passives = TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.GetPassives(conditionType);

        count = (Double)pets.FindAll(x => x.grade == grade && x.data.symbol == symbol).Count;

        for (Int32 i = 0; i < passives.Count; i++)
        {
            passives[i].AddConditionCount(count);
        }
    }
    #endregion


    /// <summary>
    /// Descending is the default; a sort type not listed leaves the order unchanged.
    /// </summary>
    public void SortPetList(PetSortType type, Boolean desc = true)
    {
        if (desc)
        {
            switch (type)
            {
                case PetSortType.Level:
                    pets.Sort(Pet.SortByLevelDesc);
                    break;
                case PetSortType.Attack:
                    pets.Sort(Pet.SortByAttackPowerDesc);
                    break;
                case PetSortType.Health:
                    pets.Sort(Pet.SortByHealthDesc);
                    break;
                case PetSortType.Symbol:
                    pets.Sort(Pet.SortBySymbolDesc);
                    break;
                case PetSortType.Type:
                    pets.Sort(Pet.SortByTypeDesc);
                    break;
            }
        }
        else
        {
            switch (type)
            {
                case PetSortType.Level:
                    pets.Sort(Pet.SortByLevel);
                    break;
                case PetSortType.Attack:
                    pets.Sort(Pet.SortByAttackPower);
                    break;
                case PetSortType.Health:
                    pets.Sort(Pet.SortByHealth);
                    break;
                case PetSortType.Symbol:
                    pets.Sort(Pet.SortBySymbol);
                    break;
                case PetSortType.Type:
                    pets.Sort(Pet.SortByType);
                    break;
            }
        }
    }

    /// <summary>
    /// Resets each pet, then overwrites the matching saved growth record in place, keyed by
    /// instance id. Saved passive levels are updated, and passives the record lacks are appended.
    /// Pets with no saved record are reset in memory only, and the whole list is written back once
    /// at the end.
    /// </summary>
    public void ReincarnationPets()
    {
        DSClientData.PetGrowthInfoList petGrowthList = ClientSaveData.LoadPetGrowthInfoList(true);

        for (Int32 i = 0; i < pets.Count; i++)
        {
            pets[i].ReincarnationPet();

            DSClientData.PetGrowthInfo growthInfo = petGrowthList.petInfoList.Find(x => x.instanceId == pets[i].instanceId);

            if (growthInfo != null)
            {
                growthInfo.instanceId = pets[i].instanceId;
                growthInfo.dataId = pets[i].id;
                growthInfo.awaken = pets[i].awaken;
                growthInfo.grade = pets[i].grade;
                growthInfo.petLevel = pets[i].level;
                growthInfo.statLevel = pets[i].statLevel;
                growthInfo.count = pets[i].count;
                growthInfo.reviveTime = pets[i].reviveTime;

                for (Int32 passiveIndex = 0; passiveIndex < pets[i].passives.Count; passiveIndex++)
                {
                    DSClientData.PassiveSkillInfo petGrowthInfo = growthInfo.passiveInfos.Find(x => x.id == pets[i].passives[passiveIndex].id);

                    if (petGrowthInfo != null)
                    {
                        petGrowthInfo.id = pets[i].passives[passiveIndex].id;
                        petGrowthInfo.level = pets[i].passives[passiveIndex].level;
                    }
                    else
                    {
                        DSClientData.PassiveSkillInfo addPetGrowthInfo = new DSClientData.PassiveSkillInfo();
                        addPetGrowthInfo.id = pets[i].passives[passiveIndex].id;
                        addPetGrowthInfo.level = pets[i].passives[passiveIndex].level;
                        growthInfo.passiveInfos.Add(addPetGrowthInfo);
                    }
                }
            }
        }

        ClientSaveData.SavePetGrowthInfoList(petGrowthList);
    }
}
