/*
 * Recycles a small pool of cell GameObjects in a Unity ScrollRect, so a list of any length needs
 * only about one view's worth of cells. Subclasses choose the scroll axis through the abstract
 * size, position and direction methods. The pool stays ordered by data index, and each cell's name
 * stores its index, which is parsed back into m_lastIndex. On each scroll change one cell moves
 * from one end of the list to the other, the content grows or shrinks by one interval, and
 * CellIndexChanged reports the cell's new index. Call SetScrollRect, SetCellPrefab and
 * SetMaxDataCount before SetProperties, because building the pool reads all three.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;

public abstract class AbstractReuseScrollViewHelper {
    /// <summary> 당겨질 CellObject에 DataIindex를 넘겨주고 있음 </summary>
    public Action<int, GameObject> CellIndexChanged;

    private GameObject m_cellPrefab;
    private ScrollRect m_scrollView;
    /// <summary>
    /// When set through SetCellParent, new cells are created under this transform instead of the
    /// ScrollRect content.
    /// </summary>
    private Transform m_parent;

    /// <summary>
    /// Data index shown by the last cell in m_cellObjects, kept in step with that cell's name.
    /// </summary>
    private int m_lastIndex = 0;

    /// <summary>
    /// Pool of cells, ordered from the lowest data index shown to the highest.
    /// </summary>
    protected List<GameObject> m_cellObjects;
    /// <summary>
    /// The larger of the pool's total length and the view length; scrolling back never shrinks the
    /// content below this.
    /// </summary>
    protected float m_baseContentSize;
    protected float m_cellInterval;

    private int m_MaxDataCount = 0;
    /// <summary>
    /// Set to dataCount - 1, so it is -1 for an empty list and MoveAt then rejects every index.
    /// </summary>
    private int m_LastDataIndex = 0;
    private RectTransform m_scrollViewRect;

    protected RectTransform ScrollViewRect {
        get {
            // The RectTransform is looked up once on first use and then cached.
            if (null == m_scrollViewRect) {
                m_scrollViewRect = m_scrollView.GetComponent<RectTransform>();
            }
            return m_scrollViewRect;
        }
    }
    protected RectTransform ContentRect {
        get { return m_scrollView.content; }
    }

    protected AbstractReuseScrollViewHelper() {
    }

    /// <summary> ScrollRect의 View의 Width 혹은 Height </summary>
    protected abstract float GetViewSize();
    /// <summary> ScrollRect의 Content의 Width 혹은 Height  </summary>
    protected abstract float GetContentSize();
    /// <summary> ScrollRect의 Content의 x 혹은 y좌표  </summary>
    protected abstract float GetContentPos();
    /// <summary> ScrollRect의 content의 UpLife인지 LefTRight인지에 대한 값 </summary>
    protected abstract int GetDirectionValue();
    /// <summary> ScrollRect의 Content의 Width 혹은 Height 설정 </summary>
    protected abstract void SetContentSize(float size);
    protected abstract void SetContentPos(float pos);
    protected abstract void SetCellPos(Transform cellTransform, float pos);
    protected abstract Vector3 GetFirstPosition();
    protected abstract Vector3 GetLastPosition();

    public int GetCurrentMaxData() {
        return m_MaxDataCount;
    }
    protected void SetMaxDataCount(int dataCount) {
        m_LastDataIndex = dataCount - 1;
        m_MaxDataCount = dataCount;
    }
    protected void SetScrollRect(ScrollRect scrollView) {
        m_scrollView = scrollView;
        m_scrollView.onValueChanged.AddListener(onValueChanged);
    }
    protected void SetCellPrefab(GameObject cellPrefab) {
        m_cellPrefab = cellPrefab;
    }
    protected void SetCellIndexChangedEvent(Action<int, GameObject> cellIndexChanged) {
        CellIndexChanged = cellIndexChanged;
    }

    /// <summary>
    /// cellInterval is the spacing between cells along the scroll axis. This builds the pool and
    /// sizes the content to the base size, then Refresh sends an index event for each cell.
    /// </summary>
    protected void SetProperties(int cellInterval) {
        m_cellInterval = cellInterval;

        m_cellObjects = new List<GameObject>();
        GenerateCellObjects();
        updateLastIndexValue();
        updateBaseContentSize();
        SetContentSize(m_baseContentSize);

        Refresh();
    }

    /// <summary> 모자르다 남는 CellObjects 생성 </summary>
    int GenerateCellObjects() {

        // Pool size is the number of intervals that fit in the view plus four spare, capped at the
        // data count: an 800 view with 100 spacing gives 12 cells, or 5 cells if only 5 items
        // exist.
        int maxCellObject = Mathf.Clamp((int)(GetViewSize() / m_cellInterval) + 4, 0, m_MaxDataCount);
        int currentCellObjectCount = maxCellObject - m_cellObjects.Count;

        GameObject cellClone;

        // If the pool is too large, cells are destroyed from the end of the list.
        if (currentCellObjectCount < 0) {
            currentCellObjectCount = Mathf.Abs(currentCellObjectCount);

            for (int i = 0; i < currentCellObjectCount; i++) {
                if (m_cellObjects.Count > 0) {
                    UnityEngine.Object.Destroy(m_cellObjects[m_cellObjects.Count - 1]);
                    m_cellObjects.RemoveAt(m_cellObjects.Count - 1);
                }
                else {
                    break;
                }
            }
        }
        else {
            Transform parent = (null != m_parent) ? m_parent : m_scrollView.content.transform;

            for (int i = 0; i < currentCellObjectCount; i++) {
                cellClone = InstantiationHelper.Instantiate(m_cellPrefab, parent, false);
                if (!cellClone.activeSelf) {
                    cellClone.SetActive(true);
                }
                // New cells are laid out one interval apart starting at the origin, and
                // GetDirectionValue gives the sign along the axis.
                SetCellPos(cellClone.transform, GetDirectionValue() * (m_cellInterval * i));
                
                m_cellObjects.Add(cellClone);
                // The cell's list position becomes its starting data index in the name, which
                // updateLastIndexValue reads back.
                m_cellObjects[m_cellObjects.Count - 1].name = (m_cellObjects.Count - 1).ToString();
            }
        }

        return m_cellObjects.Count;
    }
    void updateLastIndexValue() {
        if (m_cellObjects.Count > 0) {
            // If the name does not parse as a number, TryParse leaves m_lastIndex at 0.
            int.TryParse(m_cellObjects[m_cellObjects.Count - 1].name, out m_lastIndex);
        }
    }
    void updateBaseContentSize() {
        // Mathf.Clamp returns min when min is above max, so this is the larger of pool length and
        // view size: 5 cells of 100 in an 800 view give 800, and 12 cells give 1200.
        m_baseContentSize = Mathf.Clamp(m_cellObjects.Count * m_cellInterval, GetViewSize(), m_cellObjects.Count * m_cellInterval);
    }


    /// <summary> contentPosition 업데이트 할 때마다 불림 </summary>
    void onValueChanged(Vector2 vec2) {
        // With an empty pool there is nothing to recycle.
        if (m_cellObjects.Count == 0) {
            return;
        }

        // next
        if (GetContentSize() + GetDirectionValue() * GetContentPos() < GetViewSize() &&
            m_MaxDataCount > m_lastIndex + 1) {
            // This branch runs when the content's end has come inside the view and data remains
            // after m_lastIndex. The first cell is carried to the end, gets the next index, and
            // the content grows by one interval. Only one cell moves per callback.
            GameObject carriedCellObject = ChangeFirstCellToLastCell();

            m_lastIndex++;
            carriedCellObject.name = m_lastIndex.ToString();
            SetContentSize(GetContentSize() + m_cellInterval);
            SendCellIndexChangedEvent(m_lastIndex, carriedCellObject);
        }
        //prev
        else if (GetContentSize() > m_baseContentSize &&
            GetContentSize() + GetDirectionValue() * GetContentPos() > m_baseContentSize &&
            m_lastIndex - m_cellObjects.Count >= 0) {
            // Reverse case: the content is longer than the base size, its end lies beyond the base
            // size, and a data index exists before the first cell. After the decrement, the front
            // cell shows m_lastIndex - (count - 1); for example, 14 with 10 cells gives 5.
            GameObject carriedCellObject = ChangeLastCellToFirstCell();

            m_lastIndex--;
            int currentIndex = m_lastIndex - (m_cellObjects.Count - 1);
            carriedCellObject.name = currentIndex.ToString();
            SetContentSize(GetContentSize() - m_cellInterval);
            SendCellIndexChangedEvent(currentIndex, carriedCellObject);
        }
    }

    /// <summary> 마지막 위치에 있는 CellObject를 제일 앞에 있는 위치로 변경 </summary>
    GameObject ChangeLastCellToFirstCell() {
        GameObject carriedCellObject = m_cellObjects[m_cellObjects.Count - 1];

        // The subclass decides where the front slot is; moving the cell to list index 0 keeps list
        // order matching data order.
        carriedCellObject.transform.localPosition = GetFirstPosition();

        m_cellObjects.Remove(carriedCellObject);
        m_cellObjects.Insert(0, carriedCellObject);

        return carriedCellObject;
    }

    /// <summary> 제일 앞에 있는 CellObject를 제일 뒤로 보냄 </summary>
    GameObject ChangeFirstCellToLastCell() {
        GameObject carriedCellObject = m_cellObjects[0];

        carriedCellObject.transform.localPosition = GetLastPosition();
        m_cellObjects.Remove(carriedCellObject);
        m_cellObjects.Add(carriedCellObject);

        return carriedCellObject;
    }
    void SendCellIndexChangedEvent(int index, GameObject cellObject) {
        // Negative indices are dropped without invoking the callback.
        if (index < 0) {
            return;
        }

        if (null != CellIndexChanged) {
            CellIndexChanged(index, cellObject);
        }
    }

    /// <summary> 새로운 Cell 부모 설정 </summary>
    public void SetCellParent(Transform parent) {
        m_parent = parent;
    }

    /// <summary> 현재 데이터 Count 변경 </summary>
    public void ChangeData(int dataCount) {
        // Any remaining scroll momentum is halted before the count changes.
        StopScrollView();
        SetMaxDataCount(dataCount);
        Refresh();
    }

    /// <summary>
    /// 현재 포지션의 데이터 그대로 리프레쉬
    /// cellObject에 붙어있는 Index가 변경됨
    /// </summary>
    public void Reset() {
        StopScrollView();

        // Walks data indices downward from m_lastIndex across the pool, and listIndex maps each
        // index to its slot. With m_lastIndex 14 and 10 cells, index 14 maps to slot 9 and index 5
        // to slot 0.
        for (int i = m_lastIndex; i > m_lastIndex - m_cellObjects.Count; i--) {
            int listIndex = i - (m_lastIndex - (m_cellObjects.Count - 1));
            SetCellPos(m_cellObjects[listIndex].transform, GetDirectionValue() * (i * m_cellInterval));
            SendCellIndexChangedEvent(i, m_cellObjects[listIndex]);
            m_cellObjects[listIndex].name = i.ToString();
        }
        updateLastIndexValue();
    }

    /// <summary>
    /// ScrollView position을 처음상태로 되돌리고
    /// 현재 포지션의 데이터 그대로 리프레쉬
    /// cellObject에 붙어있는 Index가 변경됨
    /// </summary>
    public void ResetPosition() {
        StopScrollView();

        // Cells take data indices 0 to count - 1 again, and then the scroll and content are
        // returned to the start at base size.
        for (int i = 0; i < m_cellObjects.Count; i++) {
            SetCellPos(m_cellObjects[i].transform, GetDirectionValue() * (i * m_cellInterval));
            SendCellIndexChangedEvent(i, m_cellObjects[i]);
            m_cellObjects[i].name = i.ToString();
        }

        m_scrollView.horizontalNormalizedPosition = 0;
        m_scrollView.verticalNormalizedPosition = 0;
        SetContentSize(m_baseContentSize);
        SetContentPos(0);

        updateLastIndexValue();
    }

    /// <summary>
    /// 현재 포지션의 데이터 그대로 리프레쉬
    /// 안보이는 영역에 반영
    /// </summary>
    public void Refresh() {
        StopScrollView();

        GenerateCellObjects();
        updateLastIndexValue();
        updateBaseContentSize();

        // If the data shrank below the last shown index, the list jumps so the last cell shows the
        // last item: 12 items and 10 cells move to index 2. Otherwise cells keep their indices and
        // are only reported again.
        if (m_lastIndex > m_LastDataIndex) {
            MoveAt(m_MaxDataCount - m_cellObjects.Count);
        }
        else {
            int indexValue = m_lastIndex - (m_cellObjects.Count - 1);
            for (int i = 0; i < m_cellObjects.Count; i++) {
                SendCellIndexChangedEvent(indexValue + i, m_cellObjects[i]);
            }
        }
    }

    /// <summary> 원하는 위치에서 데이터 보여줌 </summary>
    public void MoveAt(int index) {
        if (index > m_LastDataIndex || index < 0) {
            return;
        }

        StopScrollView();

        // The last cell's index is capped at the last data index, so the first shown index can
        // fall below the requested one: index 8 with 10 cells and 12 items shows cells 2 to 11.
        int lastIndex = Mathf.Clamp(index + (m_cellObjects.Count - 1), 0, m_LastDataIndex);

        int currentIndex;
        for (int i = 0; i < m_cellObjects.Count; i++) {
            currentIndex = lastIndex + (i - (m_cellObjects.Count - 1));
            SetCellPos(m_cellObjects[i].transform, GetDirectionValue() * (currentIndex * m_cellInterval));
            m_cellObjects[i].name = currentIndex.ToString();
            SendCellIndexChangedEvent(currentIndex, m_cellObjects[i]);
        }
        // The content ends just after the last shown cell, and the view is scrolled to that end: a
        // lastIndex of 11 with 100 spacing gives size 1200, and with base 1000 the position is
        // 200.
        SetContentSize((lastIndex + 1) * m_cellInterval);
        SetContentPos(GetContentSize() - m_baseContentSize);

        updateLastIndexValue();
    }

    public void StopScrollView() {
        m_scrollView.StopMovement();
    }
}
