/*
 * Shows game tips one page at a time. Tabs choose a GameTipType, the arrow buttons step through
 * that type's list of GameTipData, and each change redraws the image, name and description and
 * then the arrow states and page number. DrawPopup must run before anything else, because it loads
 * the dictionary that every view method indexes. Each navigation path first resets or clamps
 * m_pageIndex and then calls setView followed by setPageUI. Those two methods share only
 * m_tipType, m_pageIndex and the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class UIGameTipPopup : UIPopupBase
{
    /// <summary>
    /// Null until DrawPopup assigns it, so any view or arrow method called before DrawPopup throws.
    /// </summary>
    private Dictionary<GameTipType,List<GameTipData>> m_gameTipDataDict;

    [SerializeField] private Image m_imageTip;
    [SerializeField] private Text m_textName;
    [SerializeField] private Text m_textDesc;

    [SerializeField] private Sprite m_spriteEnableLeftArrow;
    [SerializeField] private Sprite m_spriteDisableLeftArrow;
    [SerializeField] private Button m_buttonLeftArrow;

    [SerializeField] private Sprite m_spriteEnableRightArrow;
    [SerializeField] private Sprite m_spriteDisableRughtArrow;
    [SerializeField] private Button m_buttonRightArrow;

    [SerializeField] private Text m_textPage;

    [SerializeField] private TabView m_tabView;
    [SerializeField] private ContentSizeFitter m_sizeFitterImageTexts;
    [SerializeField] private ContentSizeFitter m_sizeFitterTextDesc;

    private GameTipType m_tipType;
    private int m_pageIndex;

    public override UIPopupType GetPopupType ()
    {
        return UIPopupType.kGameTip;
    }

    public void DrawPopup ()
    {
        m_gameTipDataDict = TMonoSingleton<LogicDataManager>.Instance.GameTipDataStorage.GameTipDataDict;

        // Subscribed before Initialize, so a TabChanged raised during initialization is already
        // handled here.
        m_tabView.TabChanged += tabChanged;
        m_tabView.Initialize (true);
    }

    private void tabChanged(int tabIndex, bool refresh)
    {
        // Tab index 0 maps to enum value 1, tab 1 to value 2, and so on, so tab order must follow
        // the enum order starting at 1. Switching tabs always returns to the first page.
        m_tipType = (GameTipType)(tabIndex + 1);
        m_pageIndex = 0;

        setView();
        setPageUI();
    }

    private void setDefaultView()
    {
        m_tipType = GameTipType.Equipment;
        m_pageIndex = 0;

        setView();
        setPageUI();
    }

    private void setView()
    {
        // Throws if the dictionary has no entry for the type or the list has no item at the page
        // index.
        GameTipData gameTipData = m_gameTipDataDict[m_tipType][m_pageIndex];
        CommonLogic.EnableSprite(m_imageTip, Resources.Load<Sprite>(string.Format("icon/{0}", gameTipData.image)), true, 1f, 1f);
        m_textName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(gameTipData.name);
        m_textDesc.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(gameTipData.desc);

        // The description's fitter is laid out and rebuilt before the outer image-and-texts
        // container, so the container measures the description's new height in this same frame
        // instead of a stale one.
        m_sizeFitterTextDesc.SetLayoutVertical();
        m_sizeFitterImageTexts.SetLayoutVertical();

        LayoutRebuilder.ForceRebuildLayoutImmediate(m_sizeFitterTextDesc.transform as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_sizeFitterImageTexts.transform as RectTransform);
    }

    private void setPageUI()
    {
        // Left
        bool isEnableLeft = m_pageIndex > 0;
        // Disabling the Button component blocks clicks, and the sprite swap shows that state. The
        // left arrow is live only when a previous page exists.
        m_buttonLeftArrow.enabled = isEnableLeft;
        CommonLogic.EnableSprite(m_buttonLeftArrow.image, isEnableLeft ? m_spriteEnableLeftArrow : m_spriteDisableLeftArrow, false, 1f, 1f);

        // Right
        bool isEnableRight = m_pageIndex + 1 < m_gameTipDataDict[m_tipType].Count;
        // With 3 tips on index 1, 2 < 3 enables the right arrow; on index 2, 3 < 3 disables it.
        m_buttonRightArrow.enabled = isEnableRight;
        CommonLogic.EnableSprite(m_buttonRightArrow.image, isEnableRight ? m_spriteEnableRightArrow : m_spriteDisableRughtArrow, false, 1f, 1f);

        // The index is zero-based but the label is one-based, so index 0 shows "1".
        m_textPage.text = (m_pageIndex + 1).ToString("n0");
    }

    public void OnClickLeftArrowButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        // The clamp keeps the index between 0 and the last page, so a left click on page 0 stays
        // on 0 and simply redraws.
        m_pageIndex = Mathf.Clamp(m_pageIndex - 1, 0, m_gameTipDataDict[m_tipType].Count - 1);

        setView();
        setPageUI();
    }

    public void OnClickRightArrowButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));

        m_pageIndex = Mathf.Clamp(m_pageIndex + 1, 0, m_gameTipDataDict[m_tipType].Count - 1);

        setView();
        setPageUI();
    }

    public void CancelButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation));
        buttonClickEvent((int)ButtonType.kCancel);
    }

    public void OkayButtonClicked()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill));
        buttonClickEvent((int)ButtonType.kOk);
    }
}
