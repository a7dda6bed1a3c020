/*
 * Top-level list of dungeons. Initialize stores the open callback, registers updateCell and the
 * cell prefab, and sizes and fills the scroll list from BattleTotalListDataList. updateCell binds
 * each UIDungeonListCell to the entry at its index and routes that cell's join to the open
 * callback. RefreshView and RefreshScrollView rerun updateCell on the visible cells, which
 * rechecks each entry's unlock state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using PelbeLor.Library;

public class UIDungeonList : MonoBehaviour
{
    [SerializeField]
    LoopVerticalScrollRect m_scrollRect;

    [SerializeField]
    Sprite m_spriteFirstCellBackground;

    [SerializeField]
    Sprite m_spriteSecondCellBackground;

    Action<BattleTotalListData> m_openListAction;
    bool m_isNormalDungeon;    
    
    public void Initialize(Action<BattleTotalListData> openListAction)
    {
        m_openListAction = openListAction;
        m_scrollRect.SetUpdateCellEvent(updateCell);
        m_scrollRect.prefabName = "DungeonList Cell";

        m_scrollRect.totalCount = TMonoSingleton<LogicDataManager>.Instance.BattleTotalListDataStorage.BattleTotalListDataList.Count;
        // An empty data list hides the scroll view instead of filling it.
        if(m_scrollRect.totalCount > 0)
        {
            m_scrollRect.gameObject.SetActive(true);
            m_scrollRect.RefillCells();
        }
        else
        {
            m_scrollRect.gameObject.SetActive(false);
        }
    }

    public void RefreshView(bool isNormalDungeon)
    {
        m_isNormalDungeon = isNormalDungeon;
        m_scrollRect.RefreshCells();
    }

    public void RefreshScrollView()
    {
        m_scrollRect.RefreshCells();
    }

    void updateCell(GameObject cellObject, int index)
    {
        UIDungeonListCell cell = cellObject.GetComponent<UIDungeonListCell>();
        cell.SetJoinEvent(joinButtonSelected);

        // Cell index maps directly to the position in the storage list.
        BattleTotalListData data = TMonoSingleton<LogicDataManager>.Instance.BattleTotalListDataStorage.BattleTotalListDataList[index];
        cell.SetBattleTotalListData(data);
    }

    void joinButtonSelected(BattleTotalListData data)
    {
        if(m_openListAction != null)
        {
            m_openListAction(data);
        }
    }
}
