/*
 * Adapts an abstract reusable-cell scroll view to the horizontal axis. The constructor passes the
 * ScrollRect, item count, cell prefab, index-change callback and cell interval to base setters.
 * The overrides read and write only the x component of content size, content position and cell
 * positions, and report a direction value of 1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HorizontalReuseScrollView : AbstractReuseScrollViewHelper {

	public HorizontalReuseScrollView(int dataCount,
		ScrollRect scrollView, GameObject cellPrefab,
		int cellInterval, Action<int, GameObject> 
		OnCellIndexChanged) : base()
	{
		SetScrollRect(scrollView);
		SetMaxDataCount (dataCount);
		SetCellPrefab (cellPrefab);

		SetCellIndexChangedEvent (OnCellIndexChanged);

		SetProperties (cellInterval);
	}

	protected override void SetContentSize (float size)
	{
		Vector2 sizeDelta = ContentRect.sizeDelta;
		sizeDelta.x = size;

		// A size of zero or less is applied only when it still reaches m_baseContentSize; any
		// positive size is always applied.
		if (sizeDelta.x >= m_baseContentSize || size > 0) {
			ContentRect.sizeDelta = sizeDelta;
		}
	}

	protected override void SetContentPos (float pos)
	{
		Vector3 localPos = ContentRect.localPosition;
		localPos.x = pos;
		ContentRect.localPosition = localPos;
	}

	protected override void SetCellPos (Transform cellTransform, float cellPos)
	{
		cellTransform.localPosition = Vector3.right * cellPos;
	}

	protected override float GetContentSize ()
	{
		return ContentRect.sizeDelta.x;
	}

	protected override float GetContentPos ()
	{
		return ContentRect.localPosition.x;
	}

	protected override float GetViewSize ()
	{
		return ScrollViewRect.sizeDelta.x;
	}

	protected override int GetDirectionValue ()
	{
		return 1;
	}

	protected override Vector3 GetFirstPosition()
	{
		// Returns the slot one interval left of the first cell object, so m_cellObjects must be
		// non-empty.
		Vector3 firstPos = m_cellObjects[0].transform.localPosition;
		firstPos.x -= m_cellInterval;
		return firstPos;
	}

	protected override Vector3 GetLastPosition ()
	{
		Vector3 lastPos = m_cellObjects[m_cellObjects.Count - 1].transform.localPosition;
		lastPos.x += m_cellInterval;
		return lastPos;
	}
}
