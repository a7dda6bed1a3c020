/*
 * Lets the player choose a starting character. Portrait buttons set the id to `CharacterStartId`
 * plus the portrait index. Each choice replaces a preview instance and scales it per symbol, and
 * the matching select image, symbol object, status sprite and description are shown. On confirm,
 * the choice is saved as a new growth entry, becomes the first member of every saved party and is
 * saved as the current character. Index 1 is then reported. The preview is registered with
 * `SpriteSortingManager` and popped from it before it is destroyed or confirmed. Pressing back
 * opens a quit-game alert.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UISelectFirstCharacterPopup : UIPopupBase
{
    [SerializeField]
    private Text m_textDescription;

    [SerializeField]
    private List<Image> m_imageListSelect;

    [SerializeField]
    private Transform m_parent;

    [SerializeField]
    private List<GameObject> m_objectSymbols;

    [SerializeField]
    private Image m_imageStatus;

    [SerializeField]
    private List<Sprite> m_spriteListStatus;

    /// <summary>
    /// Holds the id of the chosen character. It is read by every redraw and by the save steps in
    /// `OkayButtonClicked`.
    /// </summary>
    private int m_currentCharacterId;
    /// <summary>
    /// Holds the preview instance, which this popup owns. It is destroyed and rebuilt on every
    /// selection.
    /// </summary>
    private GameObject m_currentCharacter;

    /// <summary>
    /// Holds preview scales indexed by the character's symbol minus 1, so only symbols 1–4 have an
    /// entry.
    /// </summary>
    private float[] m_characterScaleArray = new float[4] { 80.6f, 110.0f, 94.6f, 106.0f };

    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kSelectFirstCharacter;
    }

    public override void EnablePopup()
    {
        base.EnablePopup();

        // The preview is toggled here as well as the popup, because `DisablePopup` hides it
        // separately.
        if (null != m_currentCharacter)
        {
            m_currentCharacter.SetActive(true);
        }
    }

    public override void DisablePopup()
    {
        base.DisablePopup();

        if (null != m_currentCharacter)
        {
            m_currentCharacter.SetActive(false);
        }
    }

    /// <summary>
    /// Every draw resets the selection to the first character, whatever was picked before.
    /// </summary>
    public void DrawPopup()
    {
        m_currentCharacterId = GameConstant.CharacterStartId;
        generateCurrentCharacter();
        updateUIs();
    }

    public void OnClickCharacterPortraitButton(int index)
    {
        // For example, portrait index 2 selects character id `CharacterStartId` + 2.
        m_currentCharacterId = GameConstant.CharacterStartId + index;
        generateCurrentCharacter();
        updateUIs();
    }

    private void generateCurrentCharacter()
    {
        // The old preview is popped from the sorting manager before it is destroyed, so the
        // manager is not left holding a destroyed object.
        if (null != m_currentCharacter)
        {
            TMonoSingleton<SpriteSortingManager>.Instance.Pop(m_currentCharacter);
            Object.DestroyImmediate(m_currentCharacter);
        }

        // Loads the prefab from "Creature/{id}_UI" under Resources and instantiates it under
        // `m_parent`.
        m_currentCharacter = InstantiationHelper.Instantiate(Resources.Load<GameObject>(string.Format("Creature/{0}_UI", m_currentCharacterId)), m_parent, true);
        // The minimum sorting order is raised to 60 before the push. `OkayButtonClicked` sets it
        // back to 0.
        TMonoSingleton<SpriteSortingManager>.Instance.SetMinimumSortingOrder(60);
        TMonoSingleton<SpriteSortingManager>.Instance.PushFront(m_currentCharacter, SpriteSortingManager.SortingType.kZ);

        CharacterData characterData = TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.CharacterDataDict[m_currentCharacterId];
        // For example, symbol 2 gives index 1, and `m_parent` is scaled to 110 on x and y.
        int index = characterData.symbol - 1;
        float value = m_characterScaleArray[index];
        m_parent.localScale = new Vector3(value, value, 1.0f);
    }

    private void updateUIs()
    {
        CharacterData characterData = TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.CharacterDataDict[m_currentCharacterId];
        // This one index drives the select images, the symbol objects and the status sprite, so
        // exactly the matching entry in each list is enabled.
        int index = characterData.symbol - 1;

        for (int i = 0; i < m_imageListSelect.Count; i++)
        {
            m_imageListSelect[i].enabled = (i == index);
        }

        for (int i = 0; i < m_objectSymbols.Count; i++)
        {
            m_objectSymbols[i].SetActive(i == index);
        }

        // `m_spriteListStatus` needs an entry at the symbol index, or this throws.
        CommonLogic.EnableSprite(m_imageStatus, m_spriteListStatus[index]);

        string desc = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.CharacterDataDict[m_currentCharacterId].desc);
        m_textDescription.text = desc;
    }

    public override bool OnBackPressed()
    {
        // Only button index 1 of the alert quits the application; any other button leaves the
        // popup open. Returns true without calling the base handler.
        PopupViewDelegate popupData = new PopupViewDelegate();
        popupData.ButtonClicked += (int index) =>
        {
            if (index == 1)
            {
                CommonLogic.ApplicationQuit();
            }
        };

        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_title_quitgame"),
            TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_quitgame"),
            popupData,
            true, false);

        return true;
    }

    public void OkayButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // The preview is popped from sorting and the minimum order is reset here, but the preview
        // object itself stays in place.
        if (m_currentCharacter != null)
        {
            TMonoSingleton<SpriteSortingManager>.Instance.Pop(m_currentCharacter);
        }
        TMonoSingleton<SpriteSortingManager>.Instance.SetMinimumSortingOrder(0);

        // The growth entry is written before the party and the current character are saved.
        addNewCharacter(m_currentCharacterId);

        #region 선택한 캐릭터를 파티에 저장
        PlayerPartyData playerPartyData = ClientSaveData.LoadPlayerPartyData();
        // Each dungeon type with a party entry gets the chosen id in slot 0. An empty list has the
        // id appended. A filled list keeps its length, and every later slot is set to 0: [5, 7, 9]
        // becomes [id, 0, 0]. Dungeon types with no entry are skipped.
        foreach (DungeonType dungeonType in System.Enum.GetValues(typeof(DungeonType)))
        {
            if (playerPartyData.PartyMembers.ContainsKey(dungeonType))
            {
                if (playerPartyData.PartyMembers[dungeonType].creatureIds.Count <= 0)
                {
                    playerPartyData.PartyMembers[dungeonType].creatureIds.Add((ulong)m_currentCharacterId);
                }
                else
                {
                    for (int i = 0; i < playerPartyData.PartyMembers[dungeonType].creatureIds.Count; i++)
                    {
                        if (i == 0)
                        {
                            playerPartyData.PartyMembers[dungeonType].creatureIds[i] = (ulong)m_currentCharacterId;
                        }
                        else
                        {
                            playerPartyData.PartyMembers[dungeonType].creatureIds[i] = 0;
                        }
                    }
                }
            }
        }

        // The in-memory party on `UserManager` is replaced with the loaded and edited copy, which
        // is then written back to the save.
        TMonoSingleton<UserManager>.Instance.playerPartyData = playerPartyData;
        ClientSaveData.SavePlayerPartyData(playerPartyData);
        #endregion

        // Saves the current character, then reports index 1 to the popup's listener.
        ClientSaveData.SaveCurrentCharacter(m_currentCharacterId);

        buttonClickEvent(1, true);
    }

    /// <summary>
    /// 새롭게 추가되는 캐릭터 정보를 생성
    /// </summary>
    private void addNewCharacter(int characterId)
    {
        // Builds a level-1 growth entry with weapon and armor level 0.
        DSClientData.CharacterGrowthInfo characterGrowthInfo = new DSClientData.CharacterGrowthInfo();
        characterGrowthInfo.dataId = characterId;
        characterGrowthInfo.level = 1;
        characterGrowthInfo.weaponLevel = 0;
        characterGrowthInfo.armorLevel = 0;

        CharacterData characterData = TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.CharacterDataDict[characterId];
        // The passive group is keyed by the character's `passive_group`. Each member adds one
        // passive at level 0.
        List<PassiveGroupData> passiveGroupDatas = TMonoSingleton<LogicDataManager>.Instance.PassiveGroupDataStorage.PassiveGroupDataDict[characterData.passive_group];
        for (int i = 0; i < passiveGroupDatas.Count; i++)
        {
            DSClientData.PassiveSkillInfo passiveSkillInfo = new DSClientData.PassiveSkillInfo();
            passiveSkillInfo.id = passiveGroupDatas[i].passive_id;
            passiveSkillInfo.level = 0;

            characterGrowthInfo.passiveInfos.Add(passiveSkillInfo);
        }

        DSClientData.CharacterGrowthInfoList characterGrowthInfoList = ClientSaveData.LoadCharacterGrowthInfoList();
        // A missing saved list is replaced by an empty one, so the first character can still be
        // recorded.
        if (characterGrowthInfoList == null)
        {
            characterGrowthInfoList = new DSClientData.CharacterGrowthInfoList();
        }

        // Each call appends one entry and saves the whole list.
        characterGrowthInfoList.characterGrowthInfoList.Add(characterGrowthInfo);
        ClientSaveData.SaveCharacterGrowthInfoList(characterGrowthInfoList);
    }
}
