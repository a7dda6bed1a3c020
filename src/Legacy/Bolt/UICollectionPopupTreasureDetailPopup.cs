/*
 * Shows a treasure's icon, its localized name and its single passive, all set up in one call to
 * SetTreasure. The cancel handler plays a navigation sound and reports button 0 to the popup base.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UICollectionPopupTreasureDetailPopup : UIPopupBase {
    [SerializeField] private UIPassiveCell m_passiveCell;
    [SerializeField] private Image m_imagePortrait;
    [SerializeField] private Text m_textName;
    private TreasureData m_treasureData;
    private int m_currentLevel = 1;

    public override UIPopupType GetPopupType() { return UIPopupType.kCollectionTreasureDetail; }

    public void Display(bool display) {
        gameObject.SetActive(display);
    }

    public void SetTreasure(TreasureData data) {
        m_treasureData = data;
        m_currentLevel = 1;
        // A passive id of 0 means the treasure has no passive, so the cell is hidden instead of
        // being looked up in PassiveDataDict, where that id would be needed as a key.
        if (data.passive != 0) {
            PassiveData passiveData = TMonoSingleton<LogicDataManager>.Instance.PassiveDataStorage.PassiveDataDict[data.passive];
            // The passive is always shown at level 1, with grade and index both 0.
            m_passiveCell.SetPassiveData(passiveData, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(passiveData.name), 1, 0, 0, false);
            m_passiveCell.gameObject.SetActive(true);
        }
        else {
            m_passiveCell.gameObject.SetActive(false);
        }

        CommonLogic.EnableSprite(m_imagePortrait, Resources.Load<Sprite>(string.Format("Icon/{0}", data.icon)), false);
        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(data.name);
    }

    public void OnClickCancelButton() {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent(0);
    }
}
