/*
 * Drives a party-editing screen for one dungeon type: it lists the player's owned pets in a
 * looping scroll view, lets the player fill party slots by tapping pets, and persists the result.
 * ChangeDungeonType then Initialize load the stored party for m_dungeonType into two parallel
 * working arrays, one of instance ids and one of pet data ids. Cell taps and reset edit only those
 * arrays, and SaveButton writes them back. Slot 0 of every stored party list is never edited here
 * and is skipped throughout, so UI slot i maps to array index i + 1.
 */
using Facebook.Unity;
using System.Collections.Generic;
using System.Linq;
using System;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;
using SPASUnity;
using SPASProtocol;
using DSClientData;



public class UIPetParty : MonoBehaviour
{
    [SerializeField]
    private LoopVerticalScrollRect m_scrollRect;
    [SerializeField]
    private GameObject m_objectEmptyView;
    [SerializeField]
    private List<UIPetSimpleListCell> m_currentPartyMembers;
    [SerializeField]
    private DungeonType m_dungeonType;
    [SerializeField]
    private Text m_textPetDescription;
    /// <summary>
    /// Working copy of the party being edited, indexed like the stored creatureIds list; 0 marks an
    /// empty slot.
    /// </summary>
    private ulong[] m_currentPartyMemberInstanceIds;
    /// <summary>
    /// Pet data ids parallel to m_currentPartyMemberInstanceIds, used to reject a second pet of the
    /// same kind.
    /// </summary>
    private int[] m_currentPartyMemberIds;
    private List<int> m_disableSymbols;
    private int m_currentSelectedPetId;
    /// <summary>
    /// Pets whose data symbol equals this value are hidden from the list; it stays 0 unless a
    /// non-normal dungeon's battle data supplies another value.
    /// </summary>
    private int m_unusableSymbol;
    private int m_currentCollectionId;
    private List<Pet> m_currentPetList;
    /// <summary>
    /// Selected UI slot, 0-based; the matching array index is selectedPartyIndex + 1.
    /// </summary>
    private int selectedPartyIndex;
    [SerializeField]
    private Text m_textTeamBuff;

    [SerializeField]
    private Image m_imageTeamBuff;

    [SerializeField]
    private GameObject m_objectSortMenu;

    [SerializeField]
    private GameObject m_objectSortMenuDisableBackground;

    [SerializeField]
    private List<Image> m_imageListSortMenu;

    [SerializeField]
    private List<Text> m_textListSortMenu;

    [SerializeField]
    private Sprite m_spriteEnableMenu;

    [SerializeField]
    private Sprite m_spriteDisableMenu;

    [SerializeField]
    private Color m_colorEnableMenu;

    [SerializeField]
    private Color m_colorDisableMenu;

    [SerializeField]
    private Text m_textCurrentType;

    private PetSortType m_currentSortType;
    /// <summary>
    /// Descending by default; pressing the current sort button again flips it.
    /// </summary>
    private bool m_sortTypeDesc = true;

    public DungeonType GetCurrentDungeonType()
    {
        return m_dungeonType;
    }
    #region Public Method(s)
    /// <summary>
    /// DungeonType을(를) 선택하는 함수입니다.
    /// </summary>
    /// <param name="dungeonType">(DungeonType) 초기화할 DungeonType</param>
    public void ChangeDungeonType(DungeonType dungeonType)
    {
        // Set this before calling Initialize, which reads m_dungeonType to pick the stored party.
        m_dungeonType = dungeonType;
        m_disableSymbols = new List<int>();
        m_unusableSymbol = 0;
        if(dungeonType != DungeonType.kNormal)
        {
            // Takes the unusable symbol from the first battle data entry whose dungeon_type
            // matches; if none matches it stays 0.
            foreach(var item in TMonoSingleton<LogicDataManager>.Instance.BattleTotalListDataStorage.BattleTotalListDataList)
            {
                if(item.dungeon_type == (int)dungeonType)
                {
                    m_unusableSymbol = item.unusable;
                    break;
                }
            }
            m_textPetDescription.text = string.Format("{0}<color=red>({1})</color>", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_petparty_petlistsubtitle"), getDisableSymbolString(m_unusableSymbol));
        }
    }

    /// <summary>
    /// Maps a limit type of 0 to 4 to its localized label; any other value yields an empty string.
    /// </summary>
    private string getDisableSymbolString(int disableSymbolValue)
    {
        string disableSymbol = string.Empty;
        switch (disableSymbolValue)
        {
            case 0:
                disableSymbol = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_petparty_limittype_0");
                break;
            case 1:
                disableSymbol = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_petparty_limittype_1");
                break;
            case 2:
                disableSymbol = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_petparty_limittype_2");
                break;
            case 3:
                disableSymbol = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_petparty_limittype_3");
                break;
            case 4:
                disableSymbol = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_petparty_limittype_4");
                break;
            default:
                break;
        }
        return disableSymbol;
    }

    /// <summary>
    /// 컴포넌트의 화면 활성화를 설정하는 함수입니다.
    /// </summary>
    /// <param name="display">(bool) Display 설정, true면 활성화, false면 비활성화</param>
    public void Display(bool display)
    {
        this.gameObject.SetActive(display);
    }

    /// <summary>
    /// 컴포넌트를 초기화하는 함수입니다.
    /// </summary>
    public void Initialize()
    {
        // Non-normal dungeons get their subtitle, with the red limit suffix, from
        // ChangeDungeonType instead.
        if (m_dungeonType == DungeonType.kNormal)
        {
            m_textPetDescription.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_petparty_petlistsubtitle");
        }
        sortPetList((PetSortType)ClientSaveData.LoadPetPartySortType());
        m_disableSymbols = new List<int>();
        // Both working arrays hold five slots, index 0 plus four editable slots.
        m_currentPartyMemberInstanceIds = new ulong[5];
        m_currentPartyMemberIds = new int[5];
        m_currentCollectionId = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].collectionDataId;

        var partyMembers = TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds;
        setTeamBuffUIs(m_currentCollectionId);
        for(int i = 0; i < partyMembers.Count; i++)
        {
            m_currentPartyMemberInstanceIds[i] = partyMembers[i];
            if(partyMembers[i] != 0)
            {
                if(i == 0)
                {
                    // Index 0 keeps the raw stored value, while later slots look up the pet to get
                    // its data id.
                    m_currentPartyMemberIds[i] = (int)partyMembers[i];
                }
                else
                {
                    m_currentPartyMemberIds[i] = TMonoSingleton<UserManager>.Instance.userPet.FindPet(partyMembers[i]).id;
                }
            }
            else
            {
                m_currentPartyMemberIds[i] = 0;
            }
        }

        // Cells are filled on demand by updateCell, so m_currentPetList must be rebuilt before the
        // scroll view reads it.
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "Pet Cell";
        RefillCells();
        updateSelectedPartyUI();
    }
    /// <summary>
    /// LoopScrollVertical의 셀 내용을 새로고침하는 함수입니다.
    /// </summary>
    public void RefreshCells()
    {
        int petTypeIndex = 1;
        // Only pets of type 1 that do not carry the dungeon's unusable symbol are listed, in
        // whatever order the user's pet list currently has.
        m_currentPetList = TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) => x.data.pet_type == petTypeIndex && x.data.symbol != m_unusableSymbol);
        m_scrollRect.totalCount = m_currentPetList.Count;
        if (m_scrollRect.totalCount > 0)
        {
            m_scrollRect.gameObject.SetActive(true);
            m_objectEmptyView.SetActive(false);
            m_scrollRect.RefreshCells();
        }
        else
        {
            m_scrollRect.gameObject.SetActive(false);
            m_objectEmptyView.SetActive(true);
        }
    }
    /// <summary>
    /// LoopScrollVertical의 셀 내용을 처음부터 채우는 함수입니다.
    /// </summary>
    public void RefillCells()
    {
        displaySortButton(false);
        int petTypeIndex = 1;
        m_currentPetList = TMonoSingleton<UserManager>.Instance.userPet.pets.FindAll((Pet x) => x.data.pet_type == petTypeIndex && x.data.symbol != m_unusableSymbol);
        m_scrollRect.totalCount = m_currentPetList.Count;
        if (m_scrollRect.totalCount > 0)
        {
            m_scrollRect.gameObject.SetActive(true);
            m_objectEmptyView.SetActive(false);
            m_scrollRect.RefillCells(0);
        }
        else
        {
            m_scrollRect.gameObject.SetActive(false);
            m_objectEmptyView.SetActive(true);
        }
    }

    private void updateCell(GameObject cellObject, int index)
    {
        UIPetSimpleListCell simpleListCell = cellObject.GetComponent<UIPetSimpleListCell>();
        // Every cell reports taps to selected_PetCells; the flag marks pets already placed in any
        // party slot.
        simpleListCell.SetClickEvent(selected_PetCells);
        simpleListCell.SetPet(m_currentPetList[index], m_currentPartyMemberInstanceIds.Contains(m_currentPetList[index].instanceId), 100f, true);
    }

    private void selected_PetCells(Pet pet)
    {
        // Tapping a pet already in the party does nothing.
        if(!m_currentPartyMemberInstanceIds.Contains(pet.instanceId))
        {
            bool isDuplicatedPet = false;
            // Converts the 0-based UI slot to the array index, skipping the reserved slot 0.
            int selectedIndex = ((int)selectedPartyIndex) + 1;
            for (int i = 0; i < m_currentPartyMemberIds.Length; i++)
            {
                // The slot being replaced is not compared, so swapping in another pet of the same
                // kind there is allowed.
                if (i == selectedIndex)
                    continue;

                // Example: ids [x, 101, 0, 0, 0] with slot 2 selected (index 3) and a tapped pet
                // of id 101; index 1 matches, so a tooltip is shown and nothing changes.
                if (m_currentPartyMemberIds[i] == pet.id)
                {
                    isDuplicatedPet = true;
                    break;
                }
            }

            if (isDuplicatedPet)
            {
                TooltipTextComponent.DrawTooltipText(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_desc_petparty_selectpetfailed1"));
            }
            else
            {
                m_currentPartyMemberInstanceIds[selectedIndex] = pet.instanceId;
                m_currentPartyMemberIds[selectedIndex] = pet.id;
                updateSelectedPartyUI();
            }
            // The list is redrawn in either case so the in-party markers match the arrays.
            RefreshCells();
        }
    }
    /// <summary>
    /// Redraws each party slot cell from the working array, highlighting the one at
    /// selectedPartyIndex; filled slots use scale 85, empty ones 100.
    /// </summary>
    private void updateSelectedPartyUI()
    {
        for (int i = 0; i < m_currentPartyMembers.Count; i++)
        {
            if (m_currentPartyMemberInstanceIds.Length < i + 1 || m_currentPartyMemberInstanceIds[i + 1] != 0)
            {
                Pet pet = TMonoSingleton<UserManager>.Instance.userPet.FindPet(m_currentPartyMemberInstanceIds[i + 1]);
                m_currentPartyMembers[i].SetPet(pet, selectedPartyIndex == i, 85f, true);
            }
            else
            {
                m_currentPartyMembers[i].SetPet(null, selectedPartyIndex == i, 100f, true);
            }
        }
    }
    /// <summary>
    /// Hooked to the party slot cells; picking a slot only moves the highlight, and the next pet
    /// tap fills it.
    /// </summary>
    public void selected_SelectedPets(int index)
    {
        selectedPartyIndex = index;
        updateSelectedPartyUI();
    }

    public void ResetButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Starts at 1 so the reserved slot 0 survives a reset; nothing is saved until SaveButton.
        for(int i = 1; i < m_currentPartyMemberIds.Length; i++)
        {
            m_currentPartyMemberIds[i] = 0;
            m_currentPartyMemberInstanceIds[i] = 0;
        }
        updateSelectedPartyUI();
        RefreshCells();
    }

    /// <summary>
    /// Builds the public ranking profile from the party: the nickname plus data id, level and grade
    /// of each filled slot after slot 0, encoded and sent under the given key with no callback.
    /// </summary>
    private void updateUserRankingData(List<ulong> creatureIds, string key)
    {
        UserDefaultRankingTypeData info = new UserDefaultRankingTypeData();
        info.nickname = PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.Nickname;
        for (int i = 0; i < creatureIds.Count; i++)
        {
            if (i == 0)
                continue;

            if (creatureIds[i] != 0)
            {
                RankingUserPetInfo rankingInfo = new RankingUserPetInfo();
                Pet pet = TMonoSingleton<UserManager>.Instance.userPet.FindPet(creatureIds[i]);
                rankingInfo.dataId = pet.id;
                rankingInfo.level = pet.level;
                rankingInfo.grade = pet.grade;
                info.petInfos.Add(rankingInfo);
            }
        }

        var urData = OtherUserServerDataInfo.EncodeUserData(info);
        TMonoSingleton<UserManager>.Instance.userRanking.RequestUserPublicDataSave(key, urData, null);
    }

    /// <summary>
    /// Like updateUserRankingData, but also records each pet's passives with non-zero ids as
    /// parallel id and level lists for the pet war match data.
    /// </summary>
    private void updatePetWarRankingData(List<ulong> creatureIds)
    {
        PetWarUserData userData = new PetWarUserData();
        userData.nickname = PelbeLor.Library.TMonoSingleton<SPASUnityManager>.Instance.Nickname;
        for (int i = 0; i < creatureIds.Count; i++)
        {
            if (i == 0)
                continue;

            if (creatureIds[i] != 0)
            {
                PetWarPetInfo rankingInfo = new PetWarPetInfo();
                Pet pet = TMonoSingleton<UserManager>.Instance.userPet.FindPet(creatureIds[i]);
                rankingInfo.dataId = pet.id;
                rankingInfo.level = pet.level;
                rankingInfo.grade = pet.grade;
                rankingInfo.passiveIds = new List<int>();
                rankingInfo.passiveLevels = new List<int>();
                for (int j = 0; j < pet.passives.Count; j++)
                {
                    if (pet.passives[j].id != 0)
                    {
                        rankingInfo.passiveIds.Add(pet.passives[j].id);
                        rankingInfo.passiveLevels.Add(pet.passives[j].level);
                    }
                }
                userData.petInfos.Add(rankingInfo);
            }
        }
        // Skips the upload when the party holds no pets beyond slot 0.
        if (userData.petInfos.Count > 0)
        {
            // The player's own ranking is fetched first, and the match data is sent with a score
            // chosen from that result: 0 when a record comes back, otherwise the global default
            // pvp score.
            TMonoSingleton<UserManager>.Instance.userRanking.GetMyRankingInfo("petwar_season2", (RankingInfo result) => {
                double score = result != null ? 0 : TMonoSingleton<LogicDataManager>.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_default;
                TMonoSingleton<UserManager>.Instance.userRanking.RequestRankingMatchDataSave("petwar_season2", UserPetWarMatchData.EncodeData(userData), score, null);
            });
        }
    }

    public void SaveButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Copies the stored list so slot 0 and any stored length carry over; slots 1 and up are
        // then overwritten from the working array.
        List<ulong> partyList = new List<ulong>(TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds);

        for(int i = 0; i < m_currentPartyMemberInstanceIds.Length; i++)
        {
            if (i == 0)
                continue;

            // Example: stored [7, a, b] with a five-slot working array gives [7, w1, w2, w3, w4],
            // appending the slots the stored list lacks.
            if (i < partyList.Count)
            {
                partyList[i] = m_currentPartyMemberInstanceIds[i];
            }
            else
            {
                partyList.Add(m_currentPartyMemberInstanceIds[i]);
            }
        }

        bool saveComplete = false;

        var popupDelegate = new PopupViewDelegate();

        if (m_dungeonType == DungeonType.kNormal)
        {
            // For normal dungeons the user manager applies the change and reports whether it
            // succeeded.
            saveComplete = TMonoSingleton<UserManager>.Instance.ChangeUserParty(DungeonType.kNormal, DungeonType.kNormal, partyList);
            updateSelectedPartyUI();
            RefreshCells();

            if (saveComplete)
                updateUserRankingData(partyList, "defaultrankingtype_season2");
            
        }
        else if (m_dungeonType == DungeonType.kMonsterAttack)
        {
            // The change check must run before the next line overwrites the stored list, or it
            // would always compare the list with itself.
            saveComplete = checkChangedPetParty(partyList);
            TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds = partyList;
            ClientSaveData.SavePlayerPartyData(TMonoSingleton<UserManager>.Instance.playerPartyData);

            if (saveComplete)
                updateUserRankingData(partyList, "monsterattackrankingtype_season2");

            // The completion popup's button returns to the monster attack view.
            popupDelegate.ButtonClicked += (int index) =>
            {
                UIGame tempUIGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
                tempUIGame.GetCompetitionView().DisplayView(UICompetitionView.ViewState.MonsterAttack);
            };
        }
        else if (m_dungeonType == DungeonType.kPet)
        {
           
            saveComplete = checkChangedPetParty(partyList);
            TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds = partyList;
            ClientSaveData.SavePlayerPartyData(TMonoSingleton<UserManager>.Instance.playerPartyData);

            if (saveComplete)
            {
                updateUserRankingData(partyList, "petwarrankingtype_season2");
                updatePetWarRankingData(partyList);
            }
                
            // Any non-zero slot after slot 0 counts as a member; the popup button opens the pet
            // war view only when one exists, otherwise the competition list.
            bool emptyParty = true;
            for (int i = 1; i < partyList.Count; i++)
            {
                if (partyList[i] != 0)
                {
                    emptyParty = false;
                    break;
                }
            }
            popupDelegate.ButtonClicked += (int index) =>
            {
                UIGame tempUIGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
                if(emptyParty)
                    tempUIGame.GetCompetitionView().DisplayView(UICompetitionView.ViewState.List);
                else 
                    tempUIGame.GetCompetitionView().DisplayPetWarView();
            };
        }
        else
        {
            
            // Any other dungeon type saves locally with no ranking upload, and its popup returns
            // to the dungeon detail view.
            saveComplete = checkChangedPetParty(partyList);
            TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds = partyList;
            ClientSaveData.SavePlayerPartyData(TMonoSingleton<UserManager>.Instance.playerPartyData);
            popupDelegate.ButtonClicked += (int index) =>
            {
                UIGame tempUIGame = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
                tempUIGame.GetDungeonView().DisplayView(UIDungeonView.ViewState.DungeonDetail);
            };
        }

        // The popup and its navigation appear only when something was saved or changed; an
        // unchanged party saves silently.
        if(saveComplete)
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_party_complete"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_party_complete"),
                popupDelegate);
        }
        
    }

    /// <summary>
    /// Returns true if the given list differs in length or in any entry, slot 0 included, from the
    /// party currently stored for this dungeon type.
    /// </summary>
    private bool checkChangedPetParty(List<ulong> currentCreatureIds)
    {
        bool isChanged = false;
        if (currentCreatureIds.Count == TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds.Count)
        {
            for (int i = 0; i < currentCreatureIds.Count; i++)
            {
                if (i >= TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds.Count)
                {
                    isChanged = true;
                    break;
                }
                else if (currentCreatureIds[i] != TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds[i])
                {
                    isChanged = true;
                    break;
                }
            }
        }
        else
        {
            isChanged = true;
        }
        return isChanged;
    }

    /// <summary>
    /// True when every editable slot, index 1 and up, is 0.
    /// </summary>
    public bool CheckEmptyParty()
    {
        bool isEmpty = true;
        for (int i = 0; i < m_currentPartyMemberInstanceIds.Length; i++)
        {
            if (i == 0)
                continue;

            if (m_currentPartyMemberInstanceIds[i] != 0)
            {
                isEmpty = false;
                break;
            }
        }
        return isEmpty;
    }

    /// <summary>
    /// Compares the working array with the stored party without saving; stored entries that do not
    /// exist count as changed only if the working slot is filled.
    /// </summary>
    public bool CheckPartyChanged()
    {
        bool isChanged = false;
        List<ulong> partyList = new List<ulong>(TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].creatureIds);
        for (int i = 0; i < m_currentPartyMemberInstanceIds.Length; i++)
        {
            if (i == 0)
                continue;

            if (i < partyList.Count)
            {
                if (partyList[i] != m_currentPartyMemberInstanceIds[i])
                {
                    isChanged = true;
                    break;
                }
            }
            else
            {
                if (m_currentPartyMemberInstanceIds[i] != 0)
                {
                    isChanged = true;
                    break;
                }
            }
        }
        return isChanged;
    }
    #endregion
    #region Method(s)

    // 팀 버프 관련
    private void setTeamBuffUIs(int collectionId)
    {
        // A collection id of 0, or a collection without a passive, shows the team buff text and
        // hides the icon; otherwise the passive's icon is loaded from Resources/Icon.
        if(collectionId != 0)
        {
            var collectionData = TMonoSingleton<LogicDataManager>.Instance.CollectionDataStorage.CollectionDataDict[collectionId];
            int passiveId = collectionData.passive_id;

            if (passiveId != 0)
            {
                var passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[passiveId];
                CommonLogic.EnableSprite(m_imageTeamBuff, Resources.Load<Sprite>(string.Format("Icon/{0}", passiveData.icon)));
                return;
            }
        }
        m_textTeamBuff.enabled = true;
        CommonLogic.DisableSprite(m_imageTeamBuff);
    }


    public void OnClickTeamBuffButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Opens the team buff picker with the current collection preselected; the choice comes
        // back through changeTeamBuff.
        TMonoSingleton<UIManager>.Instance.PopupController.DisplaySelectTeamBuffPopup(changeTeamBuff, m_currentCollectionId);
    }

    /// <summary>
    /// Stores the chosen collection on the party and saves it right away, unlike pet slots, which
    /// wait for SaveButton.
    /// </summary>
    private void changeTeamBuff(int collectionId)
    {
        m_currentCollectionId = collectionId;
        TMonoSingleton<UserManager>.Instance.playerPartyData.PartyMembers[m_dungeonType].collectionDataId = collectionId;
        ClientSaveData.SavePlayerPartyData(TMonoSingleton<UserManager>.Instance.playerPartyData);
        if (m_dungeonType == DungeonType.kNormal)
        {
            // Only the normal dungeon has a running instance whose buff must be refreshed at once.
            TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().UpdateTeamBuff();
        }
        setTeamBuffUIs(collectionId);
    }
    #endregion

    private string getSortTypeString(PetSortType type)
    {
        string sortTypeString = string.Empty;
        switch (type)
        {
            case PetSortType.Level:
                sortTypeString = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_sorttype_level");
                break;
            case PetSortType.Attack:
                sortTypeString = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_sorttype_attackpower");
                break;
            case PetSortType.Health:
                sortTypeString = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_sorttype_health");
                break;
            case PetSortType.Symbol:
                sortTypeString = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_sorttype_symbol");
                break;
            default:
                break;
        }
        return sortTypeString;
    }

    /// <summary>
    /// The int comes from the button and must match a PetSortType value, which also indexes the
    /// sort menu images.
    /// </summary>
    public void OnClickPetSortButtons(int sortType)
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // Pressing the active sort again flips the direction; a new sort type always starts
        // descending.
        if((int)m_currentSortType == sortType)
        {
            m_sortTypeDesc = !m_sortTypeDesc;
        }
        else
        {
            m_sortTypeDesc = true;
        }
        sortPetList((PetSortType)sortType, m_sortTypeDesc);
        RefreshCells();
        OnClickDisplaySortButton(false);
    }

    public void OnClickDisplaySortButton(bool display)
    {
        displaySortButton(display);
    }

    private void displaySortButton(bool display)
    {
        m_objectSortMenu.SetActive(display);
        m_objectSortMenuDisableBackground.SetActive(display);
    }

    /// <summary>
    /// Sorts the user's pet list itself, which the next rebuild of m_currentPetList follows, and
    /// saves the sort type but not the direction.
    /// </summary>
    private void sortPetList(PetSortType sortType, bool desc = true)
    {
        m_currentSortType = sortType;
        TMonoSingleton<UserManager>.Instance.userPet.SortPetList(sortType, desc);
        ClientSaveData.SavePetPartySortType((int)sortType);

        m_textCurrentType.text = getSortTypeString(sortType);
        int type = (int)sortType;
        // Highlights the menu entry whose index equals the enum value and dims the rest; the image
        // and text lists must line up one to one.
        for (int i = 0; i < m_imageListSortMenu.Count; i++)
        {
            if (i == type)
            {
                m_imageListSortMenu[i].sprite = m_spriteEnableMenu;
                m_textListSortMenu[i].color = m_colorEnableMenu;
            }
            else
            {
                m_imageListSortMenu[i].sprite = m_spriteDisableMenu;
                m_textListSortMenu[i].color = m_colorDisableMenu;
            }
        }
    }
}
