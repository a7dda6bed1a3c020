/*
 * Switches between tab buttons and their content views. changeTabState walks every tab, giving the
 * selected one its enabled view, sprite, text colour, size and parent and giving every other tab
 * the disabled ones. It then records the active index and can raise TabChanged. Initialize must
 * run first, because IsEnable starts false and every tab change is ignored while it is false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using PelbeLor.Library;

public class TabView : MonoBehaviour
{
    [SerializeField]
    private List<Button> m_tabButtons;

    public List<Button> TabButtons { get { return m_tabButtons; } }

    [SerializeField]
    private List<GameObject> m_viewObjects;

    [SerializeField]
    private int m_defaultTabIndex = 0;

    [SerializeField]
    private AudioClip m_tabSFX;

    [SerializeField]
    private Sprite m_enableSprite;

    [SerializeField]
    private Sprite m_disableSprite;

    [SerializeField]
    private List<Text> m_text;

    [SerializeField]
    private Color m_enableTabTextColor;

    [SerializeField]
    private Color m_disableTabTextColor;

    [SerializeField]
    private Vector2 m_disableTabSize = Vector2.zero;

    [SerializeField]
    private Vector2 m_enableTabSize = Vector2.zero;

    [SerializeField]
    private Transform m_enableParent;

    [SerializeField]
    private Transform m_disableParent;

    /// <summary>
    /// Receives the new index and whether it equals the previously active one, so listeners can
    /// tell when the same tab is tapped again.
    /// </summary>
    public Action<int, bool> TabChanged;

    public bool IsEnable { get; set; }

    /// <summary>
    /// Initialize sets this to -1, so the first event never reports a re-selection. It is updated
    /// after every change, including changes that send no event.
    /// </summary>
    private int m_beforeActiveTabIndex;

    private int m_currentActiveTabIndex;
    public int CurrentActiveTabIndex { get { return m_currentActiveTabIndex; } }

    public void Initialize(bool isDisplayDefaultTabView = true)
    {
        loadTabSprites();

        IsEnable = true;

        m_beforeActiveTabIndex = -1;

        if (isDisplayDefaultTabView == true)
        {
            DisplayDefaultTabView();
        }
    }

    private void loadTabSprites()
    {
    }

    public void DisplayDefaultTabView()
    {
        changeTabState(m_defaultTabIndex, true);
    }

    private void changeTabState(int tabIndex, bool sendEvent)
    {
        if (IsEnable == false)
        {
            return;
        }

        bool isEnable = false;

        int tabCount = m_tabButtons.Count;
        // When tabIndex is in range, exactly one tab ends up enabled; all the others are switched
        // off in the same pass.
        for (int i = 0; i < tabCount; i++)
        {
            isEnable = (i == tabIndex);

            enableView(i, isEnable);
            changeTabIcon(i, isEnable);
            changeTabSize(i, isEnable);
        }

        m_currentActiveTabIndex = tabIndex;

        if (sendEvent == true)
        {
            SendTabChagedEvent(tabIndex);
        }

        m_beforeActiveTabIndex = m_currentActiveTabIndex;
    }

    private void SendTabChagedEvent(int tabIndex)
    {
        if (TabChanged != null)
        {
            TabChanged(tabIndex, m_beforeActiveTabIndex == tabIndex);
        }
    }

    protected virtual void enableView(int tabIndex, bool enable)
    {
        // Views are optional and may be fewer than the buttons; a button without a view is only
        // reparented.
        if (m_viewObjects != null && tabIndex < m_viewObjects.Count)
        {
            m_viewObjects[tabIndex].SetActive(enable);
        }

        // Moving buttons between the two parents lets enabled and disabled tabs sit under
        // different containers. A null parent leaves the button where it is.
        setParent(m_tabButtons[tabIndex].transform, !enable ? m_disableParent : m_enableParent);
    }

    private void setParent(Transform child, Transform parent)
    {
        if (parent != null)
        {
            child.SetParent(parent);
        }
    }

    protected virtual void changeTabIcon(int tabIndex, bool enable)
    {
        Sprite iconSprite = enable == false ? m_disableSprite : m_enableSprite;
        if (null != iconSprite)
        {
            CommonLogic.EnableSprite(m_tabButtons[tabIndex].image, iconSprite);
        }

        // Text entries are optional for each tab and may be missing or null.
        if (m_text.Count > tabIndex && null != m_text[tabIndex])
        {
            m_text[tabIndex].color = enable == false ? m_disableTabTextColor : m_enableTabTextColor;
        }
    }

    private void changeTabSize(int tabIndex, bool enable)
    {
        if (enable == true)
        {
            // A zero vector means keep the current size, for enabled and disabled tabs alike.
            if (m_enableTabSize != Vector2.zero)
            {
                m_tabButtons[tabIndex].image.rectTransform.sizeDelta = m_enableTabSize;
            }
        }
        else
        {
            if (m_disableTabSize != Vector2.zero)
            {
                m_tabButtons[tabIndex].image.rectTransform.sizeDelta = m_disableTabSize;
            }
        }
    }

    public void PlayTabSound()
    {
        SoundManager.Instance.PlaySFX(m_tabSFX);
    }

    public void Tab(int index, bool playTabSound)
    {
        changeTabState(index, true);

        if (playTabSound == true)
        {
            PlayTabSound();
        }
    }

    public void Tab(int index)
    {
        changeTabState(index, true);

        PlayTabSound();
    }

    /// <summary>
    /// Switches the tab silently, with no TabChanged event and no sound.
    /// </summary>
    public void TabForDontSendEvent(int index)
    {
        changeTabState(index, false);
    }
}
