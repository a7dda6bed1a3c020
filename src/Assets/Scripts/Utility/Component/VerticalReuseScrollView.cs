/*
 * Supplies the vertical axis for AbstractReuseScrollViewHelper, where each getter and setter reads
 * or writes only the y component of the content, view or cell transform. The constructor passes
 * the data count, scroll rect, prefab, index-changed callback and cell interval to the base
 * setters, and sets the cell parent only when one is given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VerticalReuseScrollView : AbstractReuseScrollViewHelper
{
    public VerticalReuseScrollView(int dataCount, ScrollRect scrollView, GameObject cellPrefab, int cellInterval, Action<int, GameObject> OnCellIndexChanged, Transform parent = null)
    {
        SetScrollRect(scrollView);
        SetMaxDataCount(dataCount);
        SetCellPrefab(cellPrefab);
        SetCellIndexChangedEvent(OnCellIndexChanged);
        SetProperties(cellInterval);

        if (null != parent)
        {
            SetCellParent(parent);
        }
    }

    protected override void SetContentSize(float size)
    {
        Vector2 temp = ContentRect.sizeDelta;
        temp.y = size;

        // 컨텐츠사이즈 설정
        if (temp.y >= m_baseContentSize || size > 0)
        {
            ContentRect.sizeDelta = temp;
        }
    }

    protected override void SetContentPos(float pos)
    {
        Vector3 temp = this.ContentRect.localPosition;
        temp.y = pos;
        this.ContentRect.localPosition = temp;

    }

    protected override void SetCellPos(Transform cellTransform, float cellPos)
    {
        cellTransform.localPosition = Vector3.up * cellPos;
    }

    protected override float GetContentSize()
    {
        return ContentRect.sizeDelta.y;
    }

    protected override float GetContentPos()
    {
        return this.ContentRect.localPosition.y;
    }

    protected override float GetViewSize()
    {
        return this.ScrollViewRect.sizeDelta.y;
    }

    protected override int GetDirectionValue()
    {
        return -1;
    }

    protected override Vector3 GetFirstPosition()
    {
        Vector3 v = m_cellObjects[0].transform.localPosition;
        // The slot before the first cell is one interval higher: a first cell at y=0 with an
        // interval of 100 gives y=100.
        v.y = v.y + m_cellInterval;

        return v;
    }

    protected override Vector3 GetLastPosition()
    {
        Vector3 v = m_cellObjects[m_cellObjects.Count - 1].transform.localPosition;
        // The slot after the last cell is one interval lower, the mirror of GetFirstPosition.
        v.y = v.y - m_cellInterval;

        return v;
    }
}
