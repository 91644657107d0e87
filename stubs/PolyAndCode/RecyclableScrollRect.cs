// Stand-in for PolyAndCode's Recyclable Scroll Rect (PolyAndCode.UI): a scroll list that fills its cells from a data source.
using System;
using System.Collections;
using System.Collections.Generic;
using static PolyAndCode.UI.RecyclingSystem;
using UnityEngine;
using UnityEngine.UI;

namespace PolyAndCode.UI
{
    /// <summary>A list cell; the data source fills it in SetCell.</summary>
    public interface ICell
    {
    }

    public interface IRecyclableScrollRectDataSource
    {
        int GetItemCount();
        void SetCell(ICell cell, int index);
    }

    public enum RecyclingState { NO_RECYCLE, RECYCLE_HEAD, RECYCLE_TAIL, RECYCLE_MIDDLE }

    /// <summary>
    /// Scroll list over a data source. This version keeps one cell per item (cloned from the prototype
    /// cell under the content), so every item is laid out and nothing needs recycling while scrolling.
    /// </summary>
    public class RecyclableScrollRect : ScrollRect
    {
        public RectTransform PrototypeCell;
        public bool IsGrid;
        public int Segments = 1;
        /// <summary>
        /// Nothing here reads SelfInitialize, so no cells are built until Initialize or ReloadData
        /// is called. In PolyAndCode's class, Start initializes the list itself when this is set.
        /// </summary>
        public bool SelfInitialize;
        public int MinPoolSize = 10;

        private readonly List<ICell> cells = new List<ICell>();
        private readonly List<GameObject> cellObjects = new List<GameObject>();
        private Action<RecyclingState> onRecyclingStateChanged;
        private RecyclingState recyclingState = RecyclingState.NO_RECYCLE;

        public IRecyclableScrollRectDataSource DataSource { get; set; }
        public bool IsInitialized { get; private set; }
        public int ScrolledToIndex { get; private set; } = -1;
        public float ScrolledToOffset { get; private set; }

        public void Initialize(IRecyclableScrollRectDataSource dataSource, Action onInitialized = null, int minPoolSize = 10)
        {
            DataSource = dataSource;
            MinPoolSize = minPoolSize;
            Build();
            IsInitialized = true;
            onInitialized?.Invoke();
        }

        public void ReloadData(Action onReloaded = null)
        {
            ReloadData(DataSource, onReloaded, MinPoolSize);
        }

        public void ReloadData(IRecyclableScrollRectDataSource dataSource, Action onReloaded = null, int minPoolSize = 10)
        {
            DataSource = dataSource;
            MinPoolSize = minPoolSize;
            Build();
            IsInitialized = true;
            onReloaded?.Invoke();
        }

        /// <summary>Items were added at the head or the tail of the data: cells are filled again for the new count.</summary>
        public void RefreshData(AppendMode appendMode, Action onRefreshed = null)
        {
            Build();
            onRefreshed?.Invoke();
        }

        public bool ResetCell(int index)
        {
            if (DataSource == null || index < 0 || index >= cells.Count || cells[index] == null) return false;
            DataSource.SetCell(cells[index], index);
            return true;
        }

        public void ClearData()
        {
            foreach (var go in cellObjects) if (go != null) Destroy(go);
            cellObjects.Clear();
            cells.Clear();
            SetState(RecyclingState.NO_RECYCLE);
        }

        public void ScrollToData(int index, float offset = 0)
        {
            ScrolledToIndex = index;
            ScrolledToOffset = offset;
        }

        public IEnumerator ScrollToDataCoroutine(int index, float offset = 0, Action onScrolled = null)
        {
            yield return null;
            ScrollToData(index, offset);
            onScrolled?.Invoke();
        }

        public RecyclingState GetRecyclingState() { return recyclingState; }

        public void StartListenRecyclingStateChange(Action<RecyclingState> onChanged, int threshold = 0)
        {
            onRecyclingStateChanged = onChanged;
        }

        public void StopListenRecyclingStateChange()
        {
            onRecyclingStateChanged = null;
        }

        private void SetState(RecyclingState state)
        {
            if (recyclingState == state) return;
            recyclingState = state;
            onRecyclingStateChanged?.Invoke(state);
        }

        private void Build()
        {
            ClearData();
            if (DataSource == null || PrototypeCell == null) return;
            var parent = content != null ? content : PrototypeCell.parent;
            int count = DataSource.GetItemCount();
            for (int i = 0; i < count; i++)
            {
                var go = Instantiate(PrototypeCell.gameObject);
                go.transform.SetParent(parent, false);
                go.SetActive(true);
                cellObjects.Add(go);
                var cell = go.GetComponent<ICell>();
                cells.Add(cell);
                if (cell != null) DataSource.SetCell(cell, i);
            }
            if (PrototypeCell.gameObject.activeSelf && PrototypeCell.parent == parent) PrototypeCell.gameObject.SetActive(false);
        }
    }
}

namespace PolyAndCode.UI
{
    /// <summary>
    /// Base of the layouts that keep a small pool of cells under the content and refill them while scrolling.
    /// </summary>
    public abstract class RecyclingSystem
    {
        /// <summary>Where new items were added to the data.</summary>
        public enum AppendMode { HEAD, TAIL }

        public RectTransform PrototypeCell;
        public RectTransform Viewport;
        public RectTransform Content;
        public IRecyclableScrollRectDataSource DataSource;
        public bool IsGrid;

        /// <summary>The pool holds at least this many cells (fewer if the data is smaller).</summary>
        protected int MinPoolSize = 10;
        /// <summary>The pool covers at least this many viewport heights.</summary>
        protected float MinPoolCoverage = 1.5f;
        /// <summary>Part of the viewport size added on each side of it before a cell counts as out of view.</summary>
        protected float RecyclingThreshold = 0.2f;
        /// <summary>How many items from either end of the data count as reaching the head or the tail.</summary>
        protected int RecyclingStateThreshold;

        private Action<RecyclingState> recyclingStateListener;

        public RecyclingState CurrentRecyclingState { get; private set; } = RecyclingState.NO_RECYCLE;

        public abstract IEnumerator InitCoroutine(Action onInitialized);
        public abstract IEnumerator AppendDataCoroutine(bool appendHead, Action onAppended);
        public abstract IEnumerator OnValueChangedListener(Vector2 direction);
        public abstract bool ResetCell(int index);
        public abstract void ClearData();
        /// <summary>Content position that brings the item at index to the top of the viewport.</summary>
        public abstract float GetDataPosition(int index);

        public void StartListenRecyclingStateChange(Action<RecyclingState> onChanged, int threshold = 0)
        {
            recyclingStateListener = onChanged;
            RecyclingStateThreshold = threshold;
        }

        public void StopListenRecyclingStateChange()
        {
            recyclingStateListener = null;
        }

        /// <summary>Records the new state and tells the listener when it changed.</summary>
        protected void OnRecyclingStateChanged(RecyclingState state)
        {
            if (CurrentRecyclingState == state) return;
            CurrentRecyclingState = state;
            recyclingStateListener?.Invoke(state);
        }
    }
}

namespace PolyAndCode.UI.Example
{
    internal static class ExamplePlaceholder { }
}
