// Stand-in for the LoopScrollRect plug-in's UnityEngine.UI.LoopVerticalScrollRect (the real plug-in is not available here).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A vertical list whose cells are made from the prefab named prefabName and filled by the
    // update-cell event. Nothing is drawn or scrolled here, so all totalCount cells are made under content.
    // A list the game never filled fills itself when it starts, as the plug-in does.
    public class LoopVerticalScrollRect : UIBehaviour
    {
        public string prefabName;
        public int totalCount;
        public RectTransform content;

        private Action<GameObject, int> m_updateCell;
        private readonly List<GameObject> m_cells = new List<GameObject>();
        private bool m_filled;

        public void SetUpdateCellEvent(Action<GameObject, int> updateCell)
        {
            m_updateCell = updateCell;
        }

        // Makes the cells anew. offset is the index a scrolled list would show at the top; every cell exists here.
        public void RefillCells(int offset = 0)
        {
            foreach (GameObject cell in m_cells)
            {
                Destroy(cell);
            }
            m_cells.Clear();
            fill();
        }

        private void Start()
        {
            if (!m_filled) RefillCells();
        }

        // Gives every cell its data again, making or removing cells to match totalCount. As in the plug-in,
        // a list that is not active and enabled is left as it is, and no cell is made without a prefab.
        public void RefreshCells()
        {
            if (isActiveAndEnabled) fill();
        }

        private void fill()
        {
            m_filled = true;
            while (m_cells.Count > Math.Max(totalCount, 0))
            {
                Destroy(m_cells[m_cells.Count - 1]);
                m_cells.RemoveAt(m_cells.Count - 1);
            }
            while (m_cells.Count < totalCount && !string.IsNullOrEmpty(prefabName))
            {
                m_cells.Add(Instantiate(Resources.Load<GameObject>(prefabName), content != null ? content : transform));
            }
            for (int i = 0; i < m_cells.Count; i++)
            {
                m_updateCell?.Invoke(m_cells[i], i);
            }
        }

        // Stops the scrolling inertia; nothing moves here.
        public void StopMovement()
        {
        }
    }
}
