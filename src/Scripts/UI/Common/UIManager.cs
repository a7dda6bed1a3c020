/*
 * Keeps the current scene's screen UIs and a stack of opened UIs. InitializeCurrentSceneData finds
 * the scene's UI root, hands its PopupCanvas to the popup manager and collects each UI listed in
 * the scene data; DisposeOfCurrentSceneData tears that down. Open pushes a history entry and hides
 * the screens below unless the new one is opened over them. Any UIBase closing raises ClosedEvent,
 * which pops the top entry and redisplays what lies beneath. Back presses go to popups first, then
 * down the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;
using UnityEngine;

public class UIManager : TMonoSingleton<UIManager>
{
    /// <summary>
    /// One stack entry: the UI, the screen type passed to Display when it is shown again, and
    /// whether it was opened over the previous UI without hiding it.
    /// </summary>
    [Serializable]
    private class UIHistoryData
    {
        public IUI ui;
        public int uiTypeIndex;
        public bool overBeforeUI;
        public UIType currentTypeForDebugging;
        
        public UIHistoryData(IUI ui, int uiTypeIndex, bool overBeforeUI)
        {
            this.ui = ui;
            this.uiTypeIndex = uiTypeIndex;
            this.overBeforeUI = overBeforeUI;
            currentTypeForDebugging = ui.GetUIType();
        }

        public void SetUITypeIndex(int index)
        {
            uiTypeIndex = index;
        }
    }
    
    /// <summary>
    /// Screen UIs found in the current scene; an entry is null when the named component is missing,
    /// and the loops below skip those.
    /// </summary>
    private List<IUI> m_currentSceneScreenUIList = null;

    private Dictionary<UIType, GameObject> m_currentSceneScreenUIPrefabs = null;

    [SerializeField]
    private List<UIHistoryData> m_currentOpenedUIHistories = null;

    private UIPopupManager m_popupController = null;

    #region event

    public static event Action<UIType> UIDisplayedEvent;

    public static event Action materialRefresh;

    #endregion

    #region [public-function]


    public UIPopupManager PopupController
    {
        get { return m_popupController; }
    }

    public int CurrentChatChanelIndex { get; set; }

    public void MaterialRefresh()
    {
        if (null != materialRefresh)
        {
            materialRefresh();
        }
    }

    #endregion

    #region [Initialize/Destroy]
    
    /// <summary>
    /// The lists must exist before the closed event can fire, and the popup controller before the
    /// back handler that calls it.
    /// </summary>
    public override void Initialize()
    {
        initializeCurrentSceneScreenUIListAndCurrentOpenedUIHistories();

        addUIClosedEvent();

        initializePopupController();

        InitializeDelegate();
    }

    public void InitializeDelegate()
    {
        addOnBackPressedCallbackEvent();
    }
    
    private void initializeCurrentSceneScreenUIListAndCurrentOpenedUIHistories()
    {
        m_currentSceneScreenUIList = new List<IUI>();
        m_currentOpenedUIHistories = new List<UIHistoryData>();
    }

    private void addUIClosedEvent()
    {
        UIBase.ClosedEvent += closedEvent;
    }

    private void addOnBackPressedCallbackEvent()
    {
        SystemManager.Instance.OnBackPressedCallback += OnBackPressed;
    }

    private void initializePopupController()
    {
        m_popupController = new UIPopupManager();
        m_popupController.InitializePopupList();
        m_popupController.AddPopupDestroyedEvent();
    }

    public override void Destroy()
    {
        removeUIClosedEvent();

        removeOnBackPressedCallbackEvent();

        m_popupController.RemovePopupDestroyedEvent();
    }

    private void removeUIClosedEvent()
    {
        UIBase.ClosedEvent -= closedEvent;
    }

    private void removeOnBackPressedCallbackEvent()
    {
        SystemManager.Instance.OnBackPressedCallback -= OnBackPressed;
    }

    #endregion //[Initialize/Destroy]

    #region [Initialize/Dispose - Scene]

    public void InitializeCurrentSceneData()
    {
        Transform currentSceneUIRootTransform = getCurrentSceneUIRootTransform();

        SetCurrentScenePopupCanvasToPopupController(currentSceneUIRootTransform.Find("PopupCanvas"));

        setCurrentSceneScreenUIList(SceneManager.Instance.CurrentScene, currentSceneUIRootTransform);
        initializeSceneScreenUIs();
    }

    private Transform                getCurrentSceneUIRootTransform()
    {
        return GameObject.Find("UI Root").transform;
    }

    public void                      SetCurrentScenePopupCanvasToPopupController(Transform popupCanvas)
    {
        m_popupController.SetPopupUIRoot(popupCanvas);
    }

    private void setCurrentSceneScreenUIList(SceneType currentScene, Transform UIRootTransform)
    {
        // Each uiList value is a path under the UI root whose last segment names the component; a
        // path ending in /UIGame, for example, fetches the UIGame component. Missing transforms
        // are skipped.
        SceneData currentSceneData = LogicDataManager.Instance.SceneDataStorage.SceneDataDict[currentScene];

        m_currentSceneScreenUIPrefabs = new Dictionary<UIType, GameObject>();

        string[] path = null;
        string scriptType = string.Empty;

        foreach (KeyValuePair<UIType, string> data in currentSceneData.uiList)
        {
            path = data.Value.Split('/');
            scriptType = path[path.Length - 1];

            Transform UITransform = UIRootTransform.Find(data.Value);

            if (null != UITransform)
            {
                m_currentSceneScreenUIList.Add(UITransform.GetComponent(scriptType) as IUI);
            }
        }
    }

    private void initializeSceneScreenUIs()
    {
        for (int uiIndex = 0, uiCount = m_currentSceneScreenUIList.Count;
            uiIndex < uiCount; ++uiIndex)
        {
            if (null != m_currentSceneScreenUIList[uiIndex])
            {
                m_currentSceneScreenUIList[uiIndex].Initialize();
            }
        }
    }

    public void DisposeOfCurrentSceneData()
    {
        disposeOfSceneScreenUIs();
        clearCurrentSceneScreenUIListAndCurrentOpenedUIHistories();
    }

    private void disposeOfSceneScreenUIs()
    {
        for (int uiIndex = 0, uiCount = m_currentSceneScreenUIList.Count;
            uiIndex < uiCount; ++uiIndex)
        {
            if (null != m_currentSceneScreenUIList[uiIndex])
            {
                m_currentSceneScreenUIList[uiIndex].Dispose();
            }
        }
    }

    private void clearCurrentSceneScreenUIListAndCurrentOpenedUIHistories()
    {
        m_currentSceneScreenUIList.Clear();
        m_currentOpenedUIHistories.Clear();
    }

    #endregion //[Initialize/Dispose - Scene]

    #region [Open/Close]

    /// <summary>
    /// GetUI returns null for a type not in the scene list. The entry is pushed before Display and
    /// the displayed event, so GetCurrentUI already returns it by then; with overBeforeUI true the
    /// screens below stay visible.
    /// </summary>
    public IUI Open(UIType type, int uiScreenType = 0, bool overBeforeUI = false)
    {
        IUI ui = GetUI(type);
        ui.Open();
        if (false == overBeforeUI)
        {
            if (m_currentOpenedUIHistories.Count > 0)
            {
                hideRecentScrrenUI();
            }
        }
        addCurrentOpenedUIHistories(new UIHistoryData(ui, uiScreenType, overBeforeUI));
        ui.Display(uiScreenType);

        sendUIDisplayedEvent(type);

        return ui;
    }

    /// <summary>
    /// Hides from the top down until it has hidden an entry opened without overBeforeUI, or reaches
    /// the bottom; with A, then B over A, then C over B, all three are hidden.
    /// </summary>
    private void hideRecentScrrenUI()
    {
        UIHistoryData history;
        for (int uiIndex = m_currentOpenedUIHistories.Count - 1; 0 <= uiIndex; --uiIndex)
        {
            history = m_currentOpenedUIHistories[uiIndex];
            history.ui.Hide();
            if (false == history.overBeforeUI)
            {
                break;
            }
            else if (uiIndex == 0)
            {
                break;
            }
        }   
    }

    private void addCurrentOpenedUIHistories(UIHistoryData historyData)
    {
        m_currentOpenedUIHistories.Add(historyData);
    }

    private void sendUIDisplayedEvent(UIType type)
    {
        if (null != UIDisplayedEvent)
        {
            UIDisplayedEvent(type);
        }
    }

    private bool m_isClearing = false;

    /// <summary>
    /// Closes every entry except the bottom one, then a coroutine waits until one entry remains
    /// before calling clearDone; a call made while clearing is ignored, clearDone included.
    /// </summary>
    public void ClearHistories(Action clearDone)
    {
        if (false == m_isClearing)
        {
            m_isClearing = true;
            for (int uiIndex = m_currentOpenedUIHistories.Count - 1; 0 < uiIndex; --uiIndex)
            {
                m_currentOpenedUIHistories[uiIndex].ui.Close();
            }

            // The coroutine is started by name, so this string must match the method name.
            StartCoroutine("waitForHistoriesCleared", clearDone);
        }
    }

    private IEnumerator waitForHistoriesCleared(Action clearDone)
    {
        while(m_currentOpenedUIHistories.Count > 1)
        {
            yield return null;
        }

        if(null != clearDone)
        {
            clearDone();
        }

        m_isClearing = false;
    }
    
    /// <summary>
    /// Updates the screen type stored on the top entry, so a later redisplay uses that type.
    /// </summary>
    public void ChangeCurrentUIScreenType(int type)
    {
        if (m_currentOpenedUIHistories.Count > 0)
        {
            m_currentOpenedUIHistories[m_currentOpenedUIHistories.Count - 1].SetUITypeIndex(type);
        }
    }

    /// <summary>
    /// These getters return null or 0 when the stack is empty.
    /// </summary>
    public IUI GetCurrentUI()
    {
        if (m_currentOpenedUIHistories.Count > 0)
        {
            return m_currentOpenedUIHistories[m_currentOpenedUIHistories.Count - 1].ui;
        }
        return null;
    }

    public int GetCurrentUIScreenType()
    {
        if (m_currentOpenedUIHistories.Count > 0)
        {
            return m_currentOpenedUIHistories[m_currentOpenedUIHistories.Count - 1].uiTypeIndex;
        }
        return 0;
    }

    public void Close(UIType type)
    {
        IUI ui = GetUI(type);
        ui.Close();
    }

    /// <summary>
    /// Pops the top entry whichever UI raised the event; during ClearHistories the entries below
    /// are not redisplayed.
    /// </summary>
    private void closedEvent()
    {
        if (m_currentOpenedUIHistories.Count > 0)
        {
            removeHistoryAt(m_currentOpenedUIHistories.Count - 1);
            if(false == m_isClearing)
                autoDisplayOpenedBeforeUI(m_currentOpenedUIHistories.Count - 1);
        }
    }

    private void removeHistoryAt(int index)
    {
        m_currentOpenedUIHistories.RemoveAt(index);
    }

    /// <summary>
    /// Recurses first, so lower entries are displayed before upper ones; since Display moves each
    /// UI to the last sibling, the topmost ends up in front. With A, then B over A, A is shown
    /// first and then B above it.
    /// </summary>
    private void autoDisplayOpenedBeforeUI(int index)
    {
        UIHistoryData history = m_currentOpenedUIHistories[index];
        if (true == history.overBeforeUI && index > 0)
        {
            autoDisplayOpenedBeforeUI(index - 1);
        }
        history.ui.Display(history.uiTypeIndex);
        sendUIDisplayedEvent(history.ui.GetUIType());
    }
    
    public IUI GetUI(UIType type)
    {
        IUI ui = m_currentSceneScreenUIList.Find(
            delegate (IUI ui2)
            {
                return ui2.GetUIType() == type;
            });

        return ui;
    }

    public void CloseAll()
    {
        // Collects every scene screen UI that is currently active, then closes each one.
        List<IUI> findUIList = m_currentSceneScreenUIList.FindAll((x) => 
        {
            bool isActiveStatus = true;

            return isActiveStatus == x.IsActive();
        });

        foreach(IUI ui in findUIList)
        {
            ui.Close();
        }
    }
    #endregion //[Open/Close]

    /// <summary>
    /// A popup that closes uses up the press; otherwise the entries are asked from the top down,
    /// and the first one that returns true ends the search.
    /// </summary>
    public void OnBackPressed()
    {
        if(m_popupController.CheckShoudCloseAPopupAndClose())
        {
            return;
        }
        for (int i = m_currentOpenedUIHistories.Count - 1; 0 <= i; --i)
        {
            if (m_currentOpenedUIHistories[i].ui.OnBackPressed())
                return;
        }
    }
}
