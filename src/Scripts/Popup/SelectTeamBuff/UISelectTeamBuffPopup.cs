/*
 * Lets the player pick a pet collection as the team buff and save it. `DrawPopup` keeps the
 * caller's collection id as both the initial and the current selection, then draws the header for
 * it. It then builds one `PetCollection` per collection-table entry, holding per-pet owned flags
 * and a rewarded flag. A looping scroll rect shows these entries, and its cells call back for
 * selection and for passive details. Collection id 0 means nothing is selected. Save can be
 * pressed only while the current id differs from the initial id; saving makes them equal and hands
 * the id to the caller's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UISelectTeamBuffPopup : UIPopupBase
{
    [SerializeField]
    private Button m_buttonSave;

    [SerializeField]
    private LoopVerticalScrollRect m_scrollRect;

    [SerializeField]
    private Text m_textDescription2;

    [SerializeField]
    private Image m_imageSelectedPassive;

    [SerializeField]
    private List<UIPetSimpleListCell> m_petList;

    [SerializeField]
    private RectTransform m_rectTransformSkillDescription;

    [SerializeField]
    private Image m_imageSkillIcon;

    [SerializeField]
    private Text m_textSkillName;

    [SerializeField]
    private Text m_textSkillDescription;

    /// <summary>
    /// Holds the entries in collection-dictionary order. A scroll cell index is used directly as an
    /// index into this list.
    /// </summary>
    private List<PetCollection> m_petCollectionList;

    /// <summary>
    /// Holds the last saved or passed-in collection id, which is compared with the current id to
    /// enable Save.
    /// </summary>
    private int m_initializedCollectionId;
    private int m_currentSelectedCollectionId;

    private System.Action<int> m_selectedEvent;

    /// <summary>
    /// Holds the last scroll position, used to detect vertical movement.
    /// </summary>
    private Vector2 beforeScrollRect = Vector2.zero;
    
    /// <summary>
    /// Holds one row of the scroll list: a collection id, one owned flag per pet id in that
    /// collection, and whether its reward was claimed.
    /// </summary>
    public struct PetCollection
    {
        public int petCollectionDataId;
        public List<bool> petCollections;
        public bool rewarded;
    }
    
    public override UIPopupType GetPopupType()
    {
        return UIPopupType.kSelectTeamBuff;
    }

    public override void EnablePopup()
    {
        TMonoSingleton<ADManager>.Instance.ShowBottomBanner();
    }

    public override void DisablePopup()
    {
        TMonoSingleton<ADManager>.Instance.HideBottomBanner();
    }

    public override bool OnBackPressed()
    {
        return base.OnBackPressed();
    }

    public void DrawPopup(System.Action<int> selectedEvent, int currenctSelectedCollectionId)
    {
        m_initializedCollectionId = currenctSelectedCollectionId;
        m_currentSelectedCollectionId = currenctSelectedCollectionId;

        // `setCurrentSelectedTeam` reads both ids, so they are assigned first; on a fresh draw
        // Save starts out non-interactable.
        setCurrentSelectedTeam();
        m_selectedEvent = selectedEvent;

        m_petCollectionList = new List<PetCollection>();
        Dictionary<int, CollectionData> collectionDataDict = TMonoSingleton<LogicDataManager>.Instance.CollectionDataStorage.CollectionDataDict;
        // A single struct is reused across entries; `List.Add` copies the struct. A new flags list
        // is made each time through, so rows do not share lists.
        PetCollection petCollection = new PetCollection();
        foreach (KeyValuePair<int, CollectionData> aCollectionDataDict in collectionDataDict)
        {
            petCollection.petCollections = new List<bool>();
            for (int i = 0; i < aCollectionDataDict.Value.pet_ids.Count; i++)
            {
                // A pet counts as owned when the user's collection info list holds an entry with
                // the same `dataId`.
                DSClientData.PetCollectionInfo petCollectionInfo = TMonoSingleton<UserManager>.Instance.userPet.petCollectionInfoList.petCollectionInfoList.Find(x => x.dataId == aCollectionDataDict.Value.pet_ids[i]);
                if (petCollectionInfo != null)
                {
                    petCollection.petCollections.Add(true);
                }
                else
                {
                    petCollection.petCollections.Add(false);
                }
            }

            petCollection.petCollectionDataId = aCollectionDataDict.Key;
            petCollection.rewarded = ClientSaveData.CheckPetCollectionRewarded(aCollectionDataDict.Key);
            
            m_petCollectionList.Add(petCollection);
        }

        // The count, cell callback and prefab name are all set before `RefillCells` builds the
        // cells.
        m_scrollRect.totalCount = m_petCollectionList.Count;
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "SelectTeamBuff Cell";
        m_scrollRect.RefillCells();
    }
    
    private void setCurrentSelectedTeam()
    {
        // With id 0, the header shows a prompt string, no passive icon and no pets.
        if (m_currentSelectedCollectionId != 0)
        {
            CollectionData collectionData = TMonoSingleton<LogicDataManager>.Instance.CollectionDataStorage.CollectionDataDict[m_currentSelectedCollectionId];

            // A collection whose `passive_id` is 0 has no passive, so the icon is hidden and the
            // text is left empty.
            if (collectionData.passive_id != 0)
            {
                PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[collectionData.passive_id];
                CommonLogic.EnableSprite(m_imageSelectedPassive, Resources.Load<Sprite>(string.Format("Icon/{0}", passiveData.icon)));
                // The localized description is formatted with the option, condition and time
                // values as arguments {0}, {1} and {2}.
                m_textDescription2.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passiveData.desc), CommonLogic.GetCurrentPassiveOptionValue(passiveData), CommonLogic.GetCurrentPassiveConditionValue(passiveData), CommonLogic.GetCurrentPassiveTimeValue(passiveData));
            }
            else
            {
                CommonLogic.DisableSprite(m_imageSelectedPassive);
                m_textDescription2.text = string.Empty;
            }

            // Pet slots past the collection's pet count are hidden. Pets are drawn with their
            // table base grade and a second argument of 0.
            for (int i = 0; i < m_petList.Count; i++)
            {
                if (i < collectionData.pet_ids.Count)
                {
                    PetData petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[collectionData.pet_ids[i]];
                    m_petList[i].SetPetInfo(collectionData.pet_ids[i], 0, petData.base_grade);
                    m_petList[i].gameObject.SetActive(true);
                }
                else 
                {
                    m_petList[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            CommonLogic.DisableSprite(m_imageSelectedPassive);
            m_textDescription2.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("popup_desc_selectteambuff_2");
            
            for (int i = 0; i < m_petList.Count; i++)
            {
                m_petList[i].gameObject.SetActive(false);
            }
        }
        
        // For example, initial id 3 with current id 5 enables Save, and picking 3 again disables
        // it.
        m_buttonSave.interactable = (m_initializedCollectionId != m_currentSelectedCollectionId);
    }

    private void updateCell(GameObject cellObject, int index)
    {
        UISelectTeamBuffCell cell = cellObject.GetComponent<UISelectTeamBuffCell>();
        // Cells are recycled, so the handlers and data are set again on every update.
        cell.SetClickEvent(teamBuffSelected, onClickPetCollectionCellPassiveButton);
        cell.SetCell(index, m_petCollectionList[index].petCollectionDataId, m_currentSelectedCollectionId, m_petCollectionList[index].petCollections, m_petCollectionList[index].rewarded);
    }

    private void teamBuffSelected(int index, GameObject cellObject)
    {
        // The header is redrawn and the visible cells are refreshed, so they pick up the new
        // current id.
        m_currentSelectedCollectionId = m_petCollectionList[index].petCollectionDataId;
        setCurrentSelectedTeam();
        m_scrollRect.RefreshCells();
    }

    private void onClickPetCollectionCellPassiveButton(int index, GameObject cellObject)
    {
        Dictionary<int, CollectionData> collectionDataDict = TMonoSingleton<LogicDataManager>.Instance.CollectionDataStorage.CollectionDataDict;
        CollectionData collectionData;
        PetCollection aPetCollection = m_petCollectionList[index];
        collectionData = collectionDataDict[aPetCollection.petCollectionDataId];

        // Nothing is shown when the collection has no passive or the passive id is not in the
        // table.
        if (collectionData.passive_id != 0)
        {
            PassiveData petPassiveData;
            if (TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict.TryGetValue(collectionData.passive_id, out petPassiveData))
            {
                CommonLogic.EnableSprite(m_imageSkillIcon, Resources.Load<Sprite>(string.Format("Icon/{0}", petPassiveData.icon)));
                m_textSkillName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(petPassiveData.name);
                m_textSkillDescription.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(petPassiveData.desc), CommonLogic.GetCurrentPassiveOptionValue(petPassiveData), CommonLogic.GetCurrentPassiveConditionValue(petPassiveData), CommonLogic.GetCurrentPassiveTimeValue(petPassiveData));

                // The panel is moved under the tapped cell with `worldPositionStays` false, so it
                // keeps its local layout relative to that cell.
                m_rectTransformSkillDescription.SetParent(cellObject.transform, false);
                m_rectTransformSkillDescription.gameObject.SetActive(true);
            }
        }
    }

    public void OnScrollScrollRect(Vector2 v2)
    {
        // Only a vertical change closes the description: y going from 0.5 to 0.4 closes it, while
        // an x-only change does not.
        if(beforeScrollRect.y != v2.y)
        {
            CloseSkillDescription();
        }
        beforeScrollRect = v2;
    }

    public void CloseSkillDescription()
    {
        if (m_rectTransformSkillDescription.gameObject.activeSelf)
        {
            m_rectTransformSkillDescription.gameObject.SetActive(false);
        }
    }

    public void CancelButtonClicked()
    {
        // Cancel reports index 0 and does not call the selection callback.
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));

        buttonClickEvent(0, true);
    }

    public void OnClickSaveButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        // The saved id becomes the new baseline, so Save turns non-interactable until another
        // collection is picked.
        m_initializedCollectionId = m_currentSelectedCollectionId;
        m_buttonSave.interactable = (m_initializedCollectionId != m_currentSelectedCollectionId);

        // The callback is only invoked when `DrawPopup` was given one.
        if (m_selectedEvent != null)
        {
            m_selectedEvent(m_currentSelectedCollectionId);
        }
    }
}
