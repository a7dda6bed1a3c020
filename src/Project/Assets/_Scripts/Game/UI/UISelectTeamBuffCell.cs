/*
 * Shows one pet collection as a row of pet cells plus a button for choosing the collection's
 * passive buff. SetCell fills the row from CollectionDataDict, grays out pets not yet collected
 * and sets the button state. SetClickEvent supplies the callbacks that both click handlers call
 * with the row index and this cell's GameObject.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;

public class UISelectTeamBuffCell : MonoBehaviour
{
    [SerializeField] private List<UIPetSimpleListCell> m_petCellList;

    [SerializeField] private CanvasGroup m_canvasGroupCollectButton;
    [SerializeField] private Button m_buttonSelect;

    [SerializeField] private Text m_textSelected;

    [SerializeField] private Material m_materialGrayscale;

    private int m_index;
    private CollectionData m_currentCollectionData;
    private Action<int, GameObject> m_selectButtonEvent;
    private Action<int, GameObject> m_passiveButtonEvent;

    /// <summary>
    /// petCollections is read in step with the collection's pet_ids, so it needs at least as many
    /// entries. A false entry marks a pet not yet collected and grays its cell. Cells beyond the
    /// collection's pets are hidden.
    /// </summary>
    public void SetCell(int index, int petCollectionId, int currentSelectedCollectionId, List<bool> petCollections, bool isCollected )
    {
        m_index = index;
        m_currentCollectionData = TMonoSingleton<LogicDataManager>.Instance.CollectionDataStorage.CollectionDataDict[petCollectionId];
        for (var i = 0; i < m_petCellList.Count; i++)
        {
            if (i < m_currentCollectionData.pet_ids.Count)
            {
                var petData = TMonoSingleton<LogicDataManager>.Instance.PetDataStorage.PetDataDict[m_currentCollectionData.pet_ids[i]];

                m_petCellList[i].SetPetInfo(m_currentCollectionData.pet_ids[i], 0, petData.base_grade, 102);
                m_petCellList[i].SetUIMaterial(!petCollections[i] ? m_materialGrayscale : null);
                m_petCellList[i].gameObject.SetActive(true);
            }
            else
                m_petCellList[i].gameObject.SetActive(false);
        }

        // A passive_id of 0 means there is no buff to pick, so both the selected label and the
        // button are hidden.
        if (m_currentCollectionData.passive_id != 0)
        {
            // The collection already selected shows the selected label instead of the button.
            if (petCollectionId == currentSelectedCollectionId)
            {
                m_textSelected.gameObject.SetActive(true);
                m_canvasGroupCollectButton.gameObject.SetActive(false);
            }
            else
            {
                m_textSelected.gameObject.SetActive(false);
                m_canvasGroupCollectButton.gameObject.SetActive(true);

                // The button is usable only when every flag in petCollections is true; otherwise
                // it is dimmed to 0.75 alpha and disabled. An empty list counts as all collected.
                if (petCollections.TrueForAll(x => x))
                {
                    m_canvasGroupCollectButton.alpha = 1f;
                    m_buttonSelect.enabled = true;
                }
                else
                {
                    m_canvasGroupCollectButton.alpha = 0.75f;
                    m_buttonSelect.enabled = false;
                }
            }
        }
        else
        {
            m_textSelected.gameObject.SetActive(false);
            m_canvasGroupCollectButton.gameObject.SetActive(false);
        }
    }

    public void SetClickEvent(Action<int, GameObject> selectButtonEvent, Action<int, GameObject> passiveButtonEvent)
    {
        m_selectButtonEvent = selectButtonEvent;
        m_passiveButtonEvent = passiveButtonEvent;
    }

    public void OnClickPassiveButton()
    {
        // The sound plays even when no callback has been set.
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if (m_passiveButtonEvent != null)
            m_passiveButtonEvent(m_index, gameObject);
    }

    public void OnClickSelectButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        if (m_selectButtonEvent != null)
            m_selectButtonEvent(m_index, gameObject);
    }
}
