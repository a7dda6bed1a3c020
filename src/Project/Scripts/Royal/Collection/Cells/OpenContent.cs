/*
 * Shows one tab-like entry whose look depends on two things: whether a numeric condition passed to
 * SetCondition is met, and whether its own index matches the active tab of the linked TabView.
 * SetCondition stores the requirement and the resulting enabled flag, then calls CheckEnable to
 * pick the background sprite. While the object is enabled, the TabView's TabChanged event also
 * calls CheckEnable, so the selection highlight follows tab switches. When the entry is locked,
 * the tooltip button shows a message built from the stored requirement.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public class OpenContent : MonoBehaviour
{
    [SerializeField]
    private Image m_imageBackground;
    [SerializeField]
    private Sprite m_spriteSelected;
    [SerializeField]
    private Sprite m_spriteEnabled;
    [SerializeField]
    private Sprite m_spriteDisabled;

    [SerializeField]
    private Image m_imageIcon;
    [SerializeField]
    private Sprite m_spriteEnableIcon;
    [SerializeField]
    private Sprite m_spriteDisableIcon;

    [SerializeField]
    private Button m_button;
    [SerializeField]
    private Button m_buttonToolTip;
    [SerializeField]
    private Text m_textName;

    [SerializeField]
    private TabView m_tabView;
    [SerializeField]
    private int m_index;

    [SerializeField]
    private BottomToolTip m_toolTip;

    private bool m_isEnabled;

    /// <summary>
    /// Requirement stored by SetCondition and put into the tooltip message; it stays 0 until
    /// SetCondition runs.
    /// </summary>
    private double m_requireCondition;
    /// <summary>
    /// Chooses which of the two tooltip string keys is formatted.
    /// </summary>
    private bool m_isReincarnationCondition;

    public bool IsEnabled()
    {
        return m_isEnabled;
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means the handler never runs on an
        // inactive object and is not added twice when the object is re-enabled.
        m_tabView.TabChanged += tabChagned;
    }

    void OnDisable()
    {
        m_tabView.TabChanged -= tabChagned;
    }

    /// <summary>
    /// Both event arguments are ignored; the highlight is recomputed from the TabView's current
    /// index.
    /// </summary>
    private void tabChagned(int index, bool refresh)
    {
        CheckEnable();
    }

    public void OnClickToolTipButton() // 거리 툴팁 보이는 버튼
    {
        // Nothing happens for an enabled entry, and SetCondition also disables this tooltip button
        // in that case.
        if (!m_isEnabled) // 거리 조건 만족 못했을 때
        {
            string message;
            if (m_isReincarnationCondition == false)
            {
                message = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_bottomtooltipcase2");
                message = string.Format(message, m_requireCondition);
            }
            else
            {
                message = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ui_bottomtooltipcase1");
                message = string.Format(message, m_requireCondition);
            }

            // The tip is placed at the horizontal anchored position of this entry's background.
            m_toolTip.ShowTip(m_imageBackground.rectTransform.anchoredPosition.x, message);
        }
    }

    public void SetCondition(int currentCondition, double requireCondition, bool isReincarnationCondition)
    {
        m_requireCondition = requireCondition;
        m_isReincarnationCondition = isReincarnationCondition;

        // 조건이 같거나 크면 enabled
        m_isEnabled = currentCondition >= requireCondition;
        // The int current value is compared against the double requirement, so current 5 with
        // requirement 5.0 enables the entry and 4 does not. The main button and the tooltip button
        // are always set to opposite states.
        m_button.enabled = m_isEnabled;
        m_buttonToolTip.enabled = !m_isEnabled;

        m_textName.color = m_isEnabled == false ? Color.gray : Color.white;
        m_imageIcon.sprite = m_isEnabled == false ? m_spriteDisableIcon : m_spriteEnableIcon;
        CheckEnable();
    }

    /// <summary>
    /// Greys the entry without changing m_isEnabled or the stored requirement, so a later
    /// CheckEnable, for instance on a tab change, picks the background again from m_isEnabled while
    /// both buttons stay disabled.
    /// </summary>
    public void ForceDisable()
    {
        m_button.enabled = false;
        m_buttonToolTip.enabled = false;

        m_textName.color = Color.gray;
        m_imageIcon.sprite = m_spriteDisableIcon;
        m_imageBackground.sprite = m_spriteDisabled;
    }

    public void CheckEnable()
    {
        bool isSelected = m_tabView.CurrentActiveTabIndex == m_index;
        // Disabled wins over selection: a locked entry shows the disabled sprite even when its tab
        // is active. SetNativeSize then resizes the image to the chosen sprite.
        m_imageBackground.sprite = m_isEnabled == false ?
            m_spriteDisabled : isSelected == false ? m_spriteEnabled : m_spriteSelected;
        m_imageBackground.SetNativeSize();
    }
}
