// Stand-in for the lab maker's modified EnhancedUI.EnhancedScroller: a list that asks its delegate for the
// number of cells, their sizes and their views, and lays the views out in a row (or a column) in its
// content, a child "Container" that InitAwake makes (the maker's change: the set-up of Awake, called by
// hand for a scroller added at run time). Views are recycled by their cell identifier. The stand-in lays
// out every cell; it draws and scrolls nothing itself.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        /// <summary>Whether the view shows a cell (false once recycled).</summary>
        public bool active;
        public int dataIndex;
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum
        {
            Vertical,
            Horizontal,
        }

        public ScrollDirectionEnum scrollDirection;
        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;
        RectTransform m_Container;
        readonly List<EnhancedScrollerCellView> m_Active = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> m_Recycled = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate { get; set; }

        /// <summary>Makes the content the cell views are laid out in.</summary>
        public void InitAwake()
        {
            m_Container = new GameObject("Container", typeof(RectTransform)).GetComponent<RectTransform>();
            m_Container.SetParent(transform, false);
        }

        /// <summary>Recycles the shown views, then lays out a view for every cell, end to end from the content's origin, and sizes the content to hold them.</summary>
        public void ReloadData()
        {
            foreach (EnhancedScrollerCellView view in m_Active)
            {
                view.active = false;
                cellViewVisibilityChanged?.Invoke(view);
                view.gameObject.SetActive(false);
                m_Recycled.Add(view);
            }
            m_Active.Clear();
            bool horizontal = scrollDirection == ScrollDirectionEnum.Horizontal;
            float offset = 0f;
            for (int i = 0; i < Delegate.GetNumberOfCells(this); i++)
            {
                float size = Delegate.GetCellViewSize(this, i);
                EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
                view.transform.SetParent(m_Container, false);
                view.transform.localPosition = horizontal ? new Vector3(offset, 0f, 0f) : new Vector3(0f, -offset, 0f);
                if (view.transform is RectTransform rect)
                    rect.sizeDelta = horizontal ? new Vector2(size, rect.sizeDelta.y) : new Vector2(rect.sizeDelta.x, size);
                offset += size;
                view.dataIndex = i;
                view.active = true;
                m_Active.Add(view);
                cellViewVisibilityChanged?.Invoke(view);
            }
            Vector2 content = m_Container.sizeDelta;
            m_Container.sizeDelta = horizontal ? new Vector2(offset, content.y) : new Vector2(content.x, offset);
        }

        /// <summary>A recycled view made from a prefab of the same cell identifier, or a new copy of the prefab.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView view = m_Recycled.Find(v => v && v.cellIdentifier == cellPrefab.cellIdentifier);
            if (view == null)
                return Instantiate(cellPrefab);
            m_Recycled.Remove(view);
            view.gameObject.SetActive(true);
            return view;
        }
    }

    /// <summary>The stock asset's list of rows (namespace EnhancedUI there), seen from this namespace as the maker's callers expect.</summary>
    public class SmallList<T>
    {
        readonly List<T> m_Items = new List<T>();

        public int Count => m_Items.Count;

        public T this[int index] => m_Items[index];

        public void Add(T item) => m_Items.Add(item);
    }
}
