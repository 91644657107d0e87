/*
 * Drives a vertically scrolling Unity UI list or grid from a small pool of reused cell
 * RectTransforms, each bound to a data index through DataSource.SetCell. Cells are placed by
 * anchoredPosition, or by a VerticalLayoutGroup or GridLayoutGroup on Content whose padding is
 * enlarged to stand in for rows that have no cell. InitCoroutine fills the pool,
 * OnValueChangedListener moves cells between the two ends through RecycleFirstToLast and
 * RecycleLastToFirst, and AppendDataCoroutine absorbs items added at the head or the tail. The
 * pool is a ring addressed by firstCellIndex and lastCellIndex, with currentItemCount just past
 * the last pooled data index, and the methods that move cells update these three together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PolyAndCode.UI
{
    /// <summary>
    /// Vertical implementation of recycling system.
    /// </summary>
    public class VerticalRecyclingSystem : RecyclingSystem
    {
        #region Private Variables
        //Custom Fields
        private float _cellWidth;
        /// <summary>
        /// Row step used when cells are positioned by hand. UpdateCellPool derives it from the
        /// prototype's aspect ratio and _cellWidth, where _cellWidth is the Content width divided
        /// by _columns. It is only assigned when no layout component drives the cells.
        /// </summary>
        private float _cellHeight;
        /// <summary>
        /// Height of one row including the layout spacing, measured from the first pooled cell or
        /// its row container in non-expandable layout mode. It converts scroll distances into row
        /// counts and sizes the padding that stands in for unloaded rows.
        /// </summary>
        private float _rowHeight;
        /// <summary>
        /// Items per row. A list uses 1, a grid uses the requested count, and the constructor
        /// replaces it with the GridLayoutGroup's constraintCount when that component was found.
        /// </summary>
        private readonly int _columns;
        /// <summary>
        /// Rows needed for all data, ceil(item count / _columns); for example, 25 items in 3
        /// columns give 9 rows.
        /// </summary>
        private int _allRowsCount;
        /// <summary>
        /// Rows currently backed by pooled cells, ceil(pool size / _columns).
        /// </summary>
        private int _poolRowsCount;
        /// <summary>
        /// Rows with no cell, _allRowsCount minus _poolRowsCount; UpdateContentPadding divides by
        /// it when it shares the unloaded height between leading and trailing padding.
        /// </summary>
        private int _unloadRowsCount;
        /// <summary>
        /// Item count when the pool was last built or extended. AppendDataCoroutine subtracts it
        /// from the new count to learn how many items were added.
        /// </summary>
        private int _dataSize;
        /// <summary>
        /// Fixed at construction and true only when a VerticalLayoutGroup drives the layout,
        /// because varying row heights are applied through its padding and spacing.
        /// </summary>
        private readonly bool _isExpandable;
        /// <summary>
        /// Reusable List that stores the cells.
        /// </summary>
        private List<RectTransform> _cellPool;
        /// <summary>
        /// Parallel to _cellPool: the ICell component of the cell at the same index, handed to
        /// DataSource.SetCell. Every insert into one list is mirrored in the other so the indices
        /// stay aligned.
        /// </summary>
        private List<ICell> _cachedCells;
        /// <summary>
        /// Expandable mode only: for each row, the distance from the content's start edge (top, or
        /// bottom when reversed) to where that row begins. Row 0 holds the original padding, and
        /// row i is row i-1 plus that row's height plus spacing, so padding 20, heights 100 and
        /// 150, and spacing 10 give 20, 130, 290.
        /// </summary>
        private float[] _rowFirstPaddings;
        /// <summary>
        /// Height of the row measured last while walking rows. It is carried between the loops that
        /// extend _rowFirstPaddings and, once they finish, holds the height of the final row.
        /// </summary>
        private float _lastRowHeight;
        /// <summary>
        /// Bounds defined by the recycling threshold. Used to trigger Recyling.
        /// </summary>
        private Bounds _recyclableViewBounds;
        /// <summary>
        /// Row container template for a grid laid out by a VerticalLayoutGroup: the
        /// HorizontalLayoutGroup that holds the prototype. It is cloned once per row with its
        /// children destroyed, and it is hidden after the pool is built when it belongs to a scene.
        /// </summary>
        protected RectTransform _rowLayoutGroup;
        /// <summary>
        /// Content padding as configured before any change; the padding added for unloaded rows is
        /// put on top of these values.
        /// </summary>
        private int _contentOriginTopPadding;
        private int _contentOriginBottomPadding;
        /// <summary>
        /// Row container side padding as configured; UpdateRowPadding adds the space reserved for
        /// hidden cells on top of it.
        /// </summary>
        private int _rowOriginLeftPadding;
        private int _rowOriginRightPadding;
        /// <summary>
        /// Pixel height of the rows with no cell: _rowHeight times ceil((items minus pool size) /
        /// _columns), floored. For 100 items, 12 pooled cells, 3 columns, and rows of 120 this is
        /// 120 times 30, which is 3600.
        /// </summary>
        private int _totalUnloadRowsHeight;
        /// <summary>
        /// Expandable mode total content height: the last row's offset plus its height plus the
        /// trailing original padding. UpdateContentPadding derives the trailing padding from it.
        /// </summary>
        private float _contentExpandedHeight;
        /// <summary>
        /// The array is used to cache the local corner positions of the viewport.
        /// </summary>
        readonly Vector3[] _corners = new Vector3[4];
        /// <summary>
        /// Zero vector.
        /// </summary>
        Vector2 zeroVector = Vector2.zero;
        /// <summary>
        /// Set when Content has a VerticalLayoutGroup; its spacing enters the row-height sums
        /// throughout.
        /// </summary>
        private VerticalLayoutGroup _contentLayoutGroup;
        /// <summary>
        /// Set only when Content has no VerticalLayoutGroup and a grid was requested.
        /// </summary>
        private GridLayoutGroup _contentGridLayoutGroup;
        /// <summary>
        /// The layout group's own RectOffset. Because it is a reference type, writing its top and
        /// bottom here changes the padding the layout component uses.
        /// </summary>
        private RectOffset _contentPadding;
        //Protocol Fields
        private bool isContentReverseArranged;
        /// <summary>
        /// True while initialisation, appending or recycling runs across frames.
        /// OnValueChangedListener returns at once while it is set, so a scroll event cannot start a
        /// second pass over the same ring.
        /// </summary>
        private bool _recycling = false;
        /// <summary>
        /// One past the data index of the last pooled cell, so the pool shows items
        /// currentItemCount minus pool size up to currentItemCount minus 1. It can exceed the item
        /// count when the last grid row is only partly filled and its spare cells are hidden.
        /// </summary>
        private int currentItemCount;
        /// <summary>
        /// Pool slot holding the first shown data item. Each following slot, modulo the pool size,
        /// holds the next item.
        /// </summary>
        private int firstCellIndex;
        /// <summary>
        /// Pool slot holding the last shown item. It is normally the slot just before
        /// firstCellIndex in the ring.
        /// </summary>
        private int lastCellIndex;
        /// <summary>
        /// True when a layout component positions the cells instead of anchoredPosition. It is
        /// false if the VerticalLayoutGroup or the row group is disabled, or if no supported layout
        /// exists.
        /// </summary>
        private bool _isLayoutGroup;
        /// <summary>
        /// True only for a GridLayoutGroup that fills horizontally with a fixed column count above
        /// one.
        /// </summary>
        private bool _isGridLayoutGroup;
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes the RecyclingSystem with the required parameters.
        /// </summary>
        /// <param name="prototypeCell">Reference of prototype cell</param>
        /// <param name="viewport">Reference of viewport</param>
        /// <param name="content">Reference of content</param>
        /// <param name="dataSource">reference for interface to get cell counts,dimensions</param>
        /// <param name="isGrid">Is generated list a grid list</param>
        /// <param name="columns">Number of virtual columns in the Grid.Doesn't matter in list.</param>
        /// <param name="minPoolSize">The size of item pool</param>
        /// <param name="isExpandable">Is cell expandable</param>
        public VerticalRecyclingSystem(RectTransform prototypeCell, RectTransform viewport, RectTransform content,
            IRecyclableScrollRectDataSource dataSource, bool isGrid, int columns, int minPoolSize, bool isExpandable = false)
        {
            PrototypeCell = prototypeCell;
            Viewport = viewport;
            Content = content;
            DataSource = dataSource;
            IsGrid = isGrid;
            // A list is treated as a grid of one column, so the same row arithmetic serves both.
            _columns = isGrid ? columns : 1;
            MinPoolSize = minPoolSize;
            _recyclableViewBounds = new Bounds();
            // Must run before the next line, which reads _isLayoutGroup. It can also clear IsGrid
            // when the prototype's parent has no HorizontalLayoutGroup.
            CheckLayoutGroup();
            // Expandable cells are honoured only under a VerticalLayoutGroup, since their row
            // offsets are applied through its padding.
            _isExpandable = _isLayoutGroup && !_isGridLayoutGroup ? isExpandable : false;

            // When a GridLayoutGroup was found, its column count overrides the columns argument.
            if (_contentGridLayoutGroup)
            {
                _columns = _contentGridLayoutGroup.constraintCount;
            }
        }

		#endregion

		#region Implemented Methods
		/// <summary>
		/// Coroutine instead of Start Method holding all the first initilazing.
		/// </summary>
		/// <param name="onInitialized">Callback for completion.</param>
		/// <returns></returns>
		public override IEnumerator InitCoroutine(Action onInitialized)
        {
            // Blocks OnValueChangedListener until the pool exists.
            _recycling = true;

            if (!_isLayoutGroup)
            {
				//Set Content's anchor to top.
                SetTopAnchor(Content);
            }
            // Starts with the content scrolled to its origin.
            Content.anchoredPosition = Vector2.zero;

            // Waits one frame so the Viewport and Content rects are laid out before their sizes
            // and corners are read.
            yield return null;

            SetRecyclingBounds();

            // Total rows for the current data; 25 items in 3 columns give 9.
            _allRowsCount = (int)Mathf.Ceil((float)DataSource.GetItemCount() / _columns);
            if (_isExpandable)
            {
                // One offset slot per row. UpdateCellPool fills the pooled rows and
                // CheckExpandableItems completes the rest.
                _rowFirstPaddings = new float[_allRowsCount];
            }
            UpdateCellPool();
            // The pool begins at item 0, so one past its last item equals its size, and the ring
            // starts at slot 0.
            currentItemCount = _cellPool.Count;
            firstCellIndex = 0;
            lastCellIndex = _cellPool.Count - 1;

            if (!_isLayoutGroup)
            {
                // Manual mode sizes Content for every row; 9 rows of 150 give 1350.
                float contentHeight = _allRowsCount * _cellHeight;
                Content.sizeDelta = new Vector2(Content.sizeDelta.x, contentHeight);
				//Set Content's anchor to top.
                SetTopAnchor(Content);
            }

            // Runs before _recycling is cleared, so scroll events raised by the callback are still
            // ignored.
            onInitialized?.Invoke();

            _recycling = false;
        }

        /// <summary>
        /// Absorbs the items the data source has gained since _dataSize, either prepended
        /// (appendHead) or appended, and moves Content so the items already on screen keep their
        /// place.
        /// </summary>
        public override IEnumerator AppendDataCoroutine(bool appendHead, Action onAppended)
        {
            _recycling = true;
            // Number of new items; for example, 40 items after 33 gives 7.
            int countItems = DataSource.GetItemCount() - _dataSize;
            _allRowsCount = (int)Mathf.Ceil((float)DataSource.GetItemCount() / _columns);
            float oldFirstPadding = 0;
            // Row offsets grow with the row count while keeping the entries already measured.
            if (_isExpandable && _allRowsCount > _rowFirstPaddings.Length)
            {
                var newFirstPaddings = new float[_allRowsCount];
                if (appendHead)
                {
                    // When the new items fill whole rows, old rows keep their offsets and only
                    // move to higher row indices. Otherwise every row boundary shifts, so the
                    // entries stay zero until they are recomputed.
                    if (countItems % _columns == 0)
                    {
                        int offset = _allRowsCount - _rowFirstPaddings.Length;
                        for (int i = 0; i < _rowFirstPaddings.Length; i++)
                        {
                            newFirstPaddings[i + offset] = _rowFirstPaddings[i];
                        }
                    }
                    // Offset of the pool's first row before the change, read from the old array.
                    // It is subtracted later so the visible rows do not jump.
                    oldFirstPadding = _rowFirstPaddings[(currentItemCount - _cellPool.Count) / _columns];
                }
                else
                {
                    for (int i = 0; i < _rowFirstPaddings.Length; i++)
                    {
                        newFirstPaddings[i] = _rowFirstPaddings[i];
                    }
                }
                _rowFirstPaddings = newFirstPaddings;
            }
            if (appendHead)
            {
                // Every existing item moves down by countItems indices, so the pool's range moves
                // with it.
                currentItemCount += countItems;
            }
            // The whole data set was pooled, so cells are added rather than recycled.
            if (CurrentRecyclingState == RecyclingState.NO_RECYCLE)
            {
                if (appendHead)
                {
                    UpdateCellPoolForAppendHead(countItems);
                    firstCellIndex = 0;
                    lastCellIndex = _cellPool.Count - 1;

                    // Waits until layout has run before compensating the scroll position.
                    yield return new WaitForEndOfFrame();
                    if (_isExpandable)
                    {
                        // Row now holding the first old item. Content shifts by that row's offset
                        // minus the original padding; reversed content grows from the bottom,
                        // hence the downward move.
                        int rowCount = countItems / _columns;
                        if (isContentReverseArranged)
                        {
                            Content.anchoredPosition += Vector2.down * (_rowFirstPaddings[rowCount] - _contentOriginBottomPadding);
                        }
                        else
                        {
                            Content.anchoredPosition += Vector2.up * (_rowFirstPaddings[rowCount] - _contentOriginTopPadding);
                        }
                    }
                    else
                    {
                        if (isContentReverseArranged)
                        {
                            // Without expandable rows, the shift is the number of whole new rows
                            // times _rowHeight. Six new items in 3 columns with rows of 120 move
                            // Content by 240, and integer division ignores a partial new row.
                            Content.anchoredPosition += Vector2.down * (countItems / _columns) * _rowHeight;
                        }
                        else
                        {
                            Content.anchoredPosition += Vector2.up * (countItems / _columns) * _rowHeight;
                        }
                    }
                }
                else
                {
                    // Tail append while everything is pooled: extends the existing pool without
                    // destroying it and restarts the ring at slot 0.
                    UpdateCellPool(true);
                    currentItemCount = _cellPool.Count;
                    firstCellIndex = 0;
                    lastCellIndex = _cellPool.Count - 1;
                }
            }
            else
            {
                if (_isExpandable)
                {
                    // The prototype must be active to be cloned and measured for the new rows.
                    PrototypeCell.gameObject.SetActive(true);
                    if (_isLayoutGroup)
                    {
                        if (IsGrid && _rowLayoutGroup)
                        {
                            _rowLayoutGroup.gameObject.SetActive(true);
                        }
                        // Lays out Content so the prototype has its layout size before it is used
                        // as a template.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                    }
                    if (appendHead)
                    {
                        // A head append remeasures the rows before the pool, and a tail append
                        // continues measuring from the old data size.
                        CheckExpandableItemsForAppendHead(countItems);
                    }
                    else
                    {
                        CheckExpandableItems(true);
                    }
                    // Only a prototype placed in a scene is hidden again; a prefab asset is left
                    // as it is.
                    if (PrototypeCell.gameObject.scene.IsValid())
                    {
                        PrototypeCell.gameObject.SetActive(false);
                        if (_isLayoutGroup && IsGrid && _rowLayoutGroup)
                        {
                            _rowLayoutGroup.gameObject.SetActive(false);
                        }
                    }
                    if (appendHead)
                    {
                        yield return new WaitForEndOfFrame();
                        // First pool row under the new indexing. Moving by its new offset minus
                        // the old one keeps it on screen where it was.
                        int rowCount = (currentItemCount - _cellPool.Count) / _columns;
                        if (isContentReverseArranged)
                        {
                            Content.anchoredPosition += Vector2.down * (_rowFirstPaddings[rowCount] - oldFirstPadding);
                        }
                        else
                        {
                            Content.anchoredPosition += Vector2.up * (_rowFirstPaddings[rowCount] - oldFirstPadding);
                        }
                    }
                }
                else
                {
                    // Recomputes the unloaded height and rows for the larger data set before any
                    // cell moves.
                    _totalUnloadRowsHeight = Mathf.FloorToInt(_rowHeight * Mathf.CeilToInt((float)(DataSource.GetItemCount() - _cellPool.Count) / _columns));
                    _unloadRowsCount = _allRowsCount - _poolRowsCount;

                    if (appendHead)
                    {
                        // Realigns the pool's rows to the shifted indices first, then compensates
                        // the scroll by whole new rows, and then refills from the top.
                        ReloadCurrentPool(countItems, true);
                        yield return new WaitForEndOfFrame();
                        if (isContentReverseArranged)
                        {
                            Content.anchoredPosition += Vector2.down * (countItems / _columns) * _rowHeight;
                        }
                        else
                        {
                            Content.anchoredPosition += Vector2.up * (countItems / _columns) * _rowHeight;
                        }
                        yield return RecycleLastToFirst();
                    }
                    else
                    {
                        // A tail append first fills the hidden cells of a partial last row, then
                        // recycles toward the end as far as the bounds require.
                        yield return RecycleFirstToLast(true);
                    }
                }
                UpdateRecyclingState();
            }

            if (!_isLayoutGroup)
            {
                // Manual mode resizes Content to the new row count.
                float contentHeight = _allRowsCount * _cellHeight;
                Content.sizeDelta = new Vector2(Content.sizeDelta.x, contentHeight);
            }

            onAppended?.Invoke();
            _recycling = false;

            yield return null;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Decides how cells will be placed by inspecting Content, and records the original
        /// paddings and the arrangement direction.
        /// </summary>
        private void CheckLayoutGroup()
        {
            // A VerticalLayoutGroup takes precedence; a GridLayoutGroup is looked up only when it
            // is absent and a grid was requested.
            _contentLayoutGroup = Content.GetComponent<VerticalLayoutGroup>();
            if (_contentLayoutGroup)
            {
                // With reversed arrangement the first item sits at the bottom, so the padding and
                // direction tests elsewhere are mirrored.
                isContentReverseArranged = _contentLayoutGroup.reverseArrangement;
                _contentPadding = _contentLayoutGroup.padding;
                _contentOriginTopPadding = _contentPadding.top;
                _contentOriginBottomPadding = _contentPadding.bottom;

                if (IsGrid)
                {
                    // A grid under a VerticalLayoutGroup needs the prototype inside a
                    // HorizontalLayoutGroup row, which becomes the row template. Without that row,
                    // the system runs as a list.
                    if (PrototypeCell && PrototypeCell.parent)
                    {
                        HorizontalLayoutGroup rowLayout = PrototypeCell.parent.GetComponent<HorizontalLayoutGroup>();
                        if (rowLayout)
                        {
                            _rowLayoutGroup = rowLayout.transform as RectTransform;
                            _rowOriginLeftPadding = rowLayout.padding.left;
                            _rowOriginRightPadding = rowLayout.padding.right;
                        }
                        else
                        {
                            IsGrid = false;
                        }
                        // Layout mode needs both the row group and the content group enabled.
                        _isLayoutGroup = rowLayout && rowLayout.enabled && _contentLayoutGroup.enabled;
                    }
                    else
                    {
                        _isLayoutGroup = false;
                    }
                }
                else
                {
                    _isLayoutGroup = _contentLayoutGroup.enabled;
                }
                // Returns early so the final assignment does not overwrite _isLayoutGroup.
                return;
            }
            else if (IsGrid)
            {
                _contentGridLayoutGroup = Content.GetComponent<GridLayoutGroup>();
                // Only horizontally filled grids with a fixed column count above one are handed to
                // the GridLayoutGroup.
                if (_contentGridLayoutGroup && _contentGridLayoutGroup.startAxis == GridLayoutGroup.Axis.Horizontal
                    && _contentGridLayoutGroup.constraint == GridLayoutGroup.Constraint.FixedColumnCount
                    && _contentGridLayoutGroup.constraintCount > 1)
                {
                    // Starting at a lower corner fills rows bottom-up, the same as a reversed
                    // VerticalLayoutGroup.
                    isContentReverseArranged = _contentGridLayoutGroup.startCorner == GridLayoutGroup.Corner.LowerLeft
                        || _contentGridLayoutGroup.startCorner == GridLayoutGroup.Corner.LowerRight;
                    _contentPadding = _contentGridLayoutGroup.padding;
                    _contentOriginTopPadding = _contentPadding.top;
                    _contentOriginBottomPadding = _contentPadding.bottom;

                    _isGridLayoutGroup = true;
                }
            }

            // Without a supported layout component both flags end false, and cells are positioned
            // by hand.
            _isLayoutGroup = _isGridLayoutGroup;
        }

        /// <summary>
        /// Sets the bounds with which the recycling works.
        /// </summary>
        private void SetRecyclingBounds()
        {
            // Corner 0 is bottom-left and corner 2 is top-right; both are converted to viewport
            // local space.
            Viewport.GetWorldCorners(_corners);
            _corners[0] = Viewport.InverseTransformPoint(_corners[0]);
            _corners[2] = Viewport.InverseTransformPoint(_corners[2]);
            // Margin added above and below the viewport. A threshold of 0.2 on a viewport 1000
            // high gives 200, so the bounds span 1400.
            float extendedSize = RecyclingThreshold * (_corners[2].y - _corners[0].y);

            //Set the bounds
            _recyclableViewBounds.min = new Vector3(_corners[0].x, _corners[0].y - extendedSize);
            _recyclableViewBounds.max = new Vector3(_corners[2].x, _corners[2].y + extendedSize);
            // The extension is symmetric, so the centre stays at the viewport's middle; the
            // out-of-bound tests compare the pool's edges with this centre.
            _recyclableViewBounds.center = new Vector3((_corners[0].x + _corners[2].x) / 2, (_corners[0].y + _corners[2].y) / 2);
        }
        /// <summary>
        /// Top edge of a cell in viewport local y, taken from its top-left world corner.
        /// </summary>
        private float GetMaxY(RectTransform cellRectTransform)
        {
            Vector3[] corners = new Vector3[4];
            cellRectTransform.GetWorldCorners(corners);
            return Viewport.InverseTransformPoint(corners[1]).y;
        }

        /// <summary>
        /// Bottom edge of a cell in viewport local y, taken from its bottom-left world corner.
        /// </summary>
        private float GetMinY(RectTransform cellRectTransform)
        {
            Vector3[] corners = new Vector3[4];
            cellRectTransform.GetWorldCorners(corners);
            return Viewport.InverseTransformPoint(corners[0]).y;
        }

        /// <summary>
        /// Fills the cell pool initially.
        /// </summary>
        private void UpdateCellPool(bool isAppend = false)
        {
            // A call without isAppend rebuilds from scratch. Existing cells are destroyed first,
            // or in a VerticalLayoutGroup grid their row containers, one per _columns cells,
            // together with the cells inside them.
            if (_cellPool != null)
            {
                if (!isAppend)
                {
                    if (IsGrid && _rowLayoutGroup)
                    {
                        for (int i = 0; i < _cellPool.Count; i += _columns)
                        {
                            GameObject.Destroy(_cellPool[i].parent.gameObject);
                        }
                    }
                    else
                    {
                        _cellPool.ForEach((item) => { GameObject.Destroy(item.gameObject); });
                    }
                    _cellPool.Clear();
                    _cachedCells.Clear();
                    // After a rebuild the state starts over as if nothing recycles; the end of
                    // this method sets the real state.
                    OnRecyclingStateChanged(RecyclingState.NO_RECYCLE);
                }
            }
            else
            {
                _cachedCells = new List<ICell>();
                _cellPool = new List<RectTransform>();
            }

            // Instantiate copies the active state, so the prototype is switched on before cloning.
            PrototypeCell.gameObject.SetActive(true);
            if (_isExpandable)
            {
                if (PrototypeCell.gameObject.scene.IsValid())
                {
                    // Expandable cells size themselves from their content, so the prototype is
                    // laid out first to give a valid base height.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(PrototypeCell);
                }
            }
            if (_isLayoutGroup)
            {
                if (IsGrid && _rowLayoutGroup)
                {
                    _rowLayoutGroup.gameObject.SetActive(true);
                }
                // Lays out Content so the prototype's size reflects the layout before it is
                // measured.
                LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
            }
            else if (IsGrid)
            {
                SetTopLeftAnchor(PrototypeCell);
            }
            else
            {
                SetTopAnchor(PrototypeCell);
            }

            //Add cells until the Vierport's height is covered.
            float cellsRangeSum = 0;
            var count = _cellPool.Count;
            if (!_isLayoutGroup)
            {
                // Manual sizing: a width of 900 in 3 columns gives cells 300 wide, and a 200 by
                // 100 prototype then gives height 150.
                _cellWidth = Content.rect.width / _columns;
                //The dimensions defined in prototype cell has been taken as reference to get size of other cells.
                _cellHeight = (PrototypeCell.sizeDelta.y / PrototypeCell.sizeDelta.x) * _cellWidth;
            }

            // Height the pool must cover: the larger of MinPoolCoverage viewports and one viewport
            // plus two prototype heights. With coverage 1.5, viewport 800 and prototype 100, the
            // result is 1200.
            float viewportHeight = (MinPoolCoverage * Viewport.rect.height) > (Viewport.rect.height + PrototypeCell.sizeDelta.y * 2)
                ? MinPoolCoverage * Viewport.rect.height : Viewport.rect.height + PrototypeCell.sizeDelta.y * 2;
            // Never asks for more cells than there are items.
            int minPoolSize = Math.Min(MinPoolSize, DataSource.GetItemCount());
            RectTransform rowLayout = null;
            RectTransform lastRowLayout = null;
            RectTransform lastFirstRowLayout = null;
            // Starts true so a list, which never updates it, treats each cell as a finished row.
            bool rowEnd = true;
            // When appending, the covered height starts from what the pool already spans. In a
            // layout grid, a partly filled last row is reopened so the new cells join it.
            if (isAppend)
            {
                if (IsGrid)
                {
                    int prevRowCount = (int)Mathf.Ceil((float)currentItemCount / _columns);
                    if (_isLayoutGroup)
                    {
                        if (!_isGridLayoutGroup)
                        {
                            // Last row partial: it is reopened as rowLayout, and lastRowLayout and
                            // lastFirstRowLayout become the two complete rows before it. With 7
                            // cells in 3 columns, these are the rows holding cells 3 to 5 and
                            // cells 0 to 2.
                            if (_cellPool.Count % _columns != 0)
                            {
                                if (_cellPool.Count - _columns * 2 > 0)
                                {
                                    lastFirstRowLayout = _cellPool[_cellPool.Count - _columns * 2 - 1].parent.GetComponent<RectTransform>();
                                }
                                if (_cellPool.Count - _columns > 0)
                                {
                                    lastRowLayout = _cellPool[_cellPool.Count - _columns - 1].parent.GetComponent<RectTransform>();
                                }

                                rowLayout = _cellPool[_cellPool.Count - 1].parent.GetComponent<RectTransform>();
                                // Drops the padding that reserved room for the reopened row's
                                // hidden cells.
                                UpdateRowPadding(rowLayout, 0);

                                // The reopened row is not counted yet; its height is added when it
                                // completes.
                                cellsRangeSum = (PrototypeCell.sizeDelta.y + _contentLayoutGroup.spacing) * (prevRowCount - 1);
                            }
                            else
                            {
                                // Last row full: the last two rows become the row history that the
                                // loop maintains.
                                if (_cellPool.Count - _columns * 2 > 0)
                                {
                                    lastFirstRowLayout = _cellPool[_cellPool.Count - _columns - 1].parent.GetComponent<RectTransform>();
                                }
                                if (_cellPool.Count - _columns > 0)
                                {
                                    lastRowLayout = _cellPool[_cellPool.Count - 1].parent.GetComponent<RectTransform>();
                                }
                                cellsRangeSum = (PrototypeCell.sizeDelta.y + _contentLayoutGroup.spacing) * prevRowCount;
                            }
                        }
                    }
                    else
                    {
                        cellsRangeSum = PrototypeCell.rect.height * prevRowCount;
                    }
                }
                else if (!_isLayoutGroup)
                {
                    cellsRangeSum = PrototypeCell.rect.height * currentItemCount;
                }
                else
                {
                    cellsRangeSum = (PrototypeCell.sizeDelta.y + _contentLayoutGroup.spacing) * currentItemCount;
                }
            }
            _dataSize = DataSource.GetItemCount();
            // Adds cells while below the minimum count, below the coverage height, or in the
            // middle of a row, but never past the data. A partly built grid row is therefore
            // completed whenever data allows.
            while ((count < minPoolSize || cellsRangeSum < viewportHeight || rowLayout != null) && count < _dataSize)
            {
                //Instantiate the cell.
                RectTransform cellRectTransform = GameObject.Instantiate(PrototypeCell.gameObject).GetComponent<RectTransform>();
                cellRectTransform.name = "Cell";
                if (!_isLayoutGroup)
                {
                    cellRectTransform.sizeDelta = new Vector2(_cellWidth, _cellHeight);
                }
                _cellPool.Add(cellRectTransform);

                if (IsGrid)
                {
                    // True for the last cell of a row; with 3 columns, that is at counts 2, 5 and
                    // 8.
                    rowEnd = (count + 1) % _columns == 0;
                    if (_isLayoutGroup)
                    {
                        if (_isGridLayoutGroup)
                        {
                            cellRectTransform.SetParent(Content, false);
                        }
                        else
                        {
                            if (rowLayout == null)
                            {
                                // New row from the template; its cloned children are removed so
                                // that only pool cells live in it.
                                rowLayout = GameObject.Instantiate(_rowLayoutGroup.gameObject).GetComponent<RectTransform>();
                                foreach (Transform child in rowLayout)
                                {
                                    GameObject.Destroy(child.gameObject);
                                }
                                rowLayout.SetParent(Content, false);
                            }
                            cellRectTransform.SetParent(rowLayout, false);
                            if (rowEnd)
                            {
                                // Keeps the last two completed rows; lastFirstRowLayout supplies
                                // the height used for the next offset.
                                lastFirstRowLayout = lastRowLayout;
                                lastRowLayout = rowLayout;
                                rowLayout = null;
                            }
                        }
                    }
                    else
                    {
                        cellRectTransform.SetParent(Content, false);
                        //The cells' anchor and pivot is set to Top and Left for Grid.
                        cellRectTransform.anchoredPosition = new Vector2(_cellWidth * (count % _columns), -_cellHeight * (count / _columns));
                        if (rowEnd)
                        {
                            // A row's height is counted once, at its last cell.
                            cellsRangeSum += cellRectTransform.rect.height;
                        }
                    }
                }
                else
                {
                    cellRectTransform.SetParent(Content, false);
                    if (!_isLayoutGroup)
                    {
                        //Heighten the bounds for next cell's arrangement.
                        cellRectTransform.anchoredPosition = new Vector2(0, -_cellHeight * count);
                        cellsRangeSum += cellRectTransform.rect.height;
                    }
                }

                _cachedCells.Add(cellRectTransform.GetComponent<ICell>());
                // Binds the new cell to data index count.
                DataSource.SetCell(_cachedCells[_cachedCells.Count - 1], count);

                if (_isLayoutGroup)
                {
                    if (_isExpandable)
                    {
                        // Lets an expandable cell take its content-driven size before its row is
                        // measured.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(cellRectTransform);
                    }
                    if (rowEnd)
                    {
                        if (lastRowLayout)
                        {
                            LayoutRebuilder.ForceRebuildLayoutImmediate(lastRowLayout);
                        }
                        // Content is rebuilt after each finished row so the measurements below see
                        // current positions.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                        if (_isExpandable)
                        {
                            // In expandable mode, coverage is estimated with one prototype height
                            // per row.
                            cellsRangeSum += PrototypeCell.sizeDelta.y + _contentLayoutGroup.spacing;

                            // The first row starts at the original padding.
                            if (count < _columns)
                            {
                                if (isContentReverseArranged)
                                {
                                    _rowFirstPaddings[0] = _contentOriginBottomPadding;
                                }
                                else
                                {
                                    _rowFirstPaddings[0] = _contentOriginTopPadding;
                                }
                            }
                            else if (lastRowLayout)
                            {
                                // When row r completes, its offset is row r-1's offset plus the
                                // height of row r-1 (held in lastFirstRowLayout) plus spacing.
                                int rowIndex = count / _columns;
                                _rowFirstPaddings[rowIndex] = _rowFirstPaddings[rowIndex - 1]
                                                              + lastFirstRowLayout.sizeDelta.y + _contentLayoutGroup.spacing;
                            }
                            else
                            {
                                // A list has one cell per row, so count is the row index and the
                                // previous cell gives the height.
                                _rowFirstPaddings[count] = _rowFirstPaddings[count - 1]
                                                            + _cellPool[count - 1].sizeDelta.y + _contentLayoutGroup.spacing;
                            }
                        }
                        else
                        {
                            if (isContentReverseArranged)
                            {
                                // Non-expandable coverage is measured from placed cells: from the
                                // top of the first row to the bottom of the last row, mirrored
                                // when reversed.
                                cellsRangeSum = GetMaxY(_cellPool[_cellPool.Count - _columns]) - GetMinY(_cellPool[0]);
                            }
                            else
                            {
                                cellsRangeSum = GetMaxY(_cellPool[0]) - GetMinY(_cellPool[_cellPool.Count - _columns]);
                            }
                        }
                    }
                }
                count++;
            }

            // More data than cells means recycling is needed, and the pool starts at the head.
            if (DataSource.GetItemCount() > count)
            {
                OnRecyclingStateChanged(RecyclingState.RECYCLE_HEAD);
            }
            else
            {
                OnRecyclingStateChanged(RecyclingState.NO_RECYCLE);
            }

            _poolRowsCount = (int)Mathf.Ceil((float)_cellPool.Count / _columns);
            _unloadRowsCount = _allRowsCount - _poolRowsCount;
            if (_isLayoutGroup)
            {
                if (_isExpandable)
                {
                    // Expandable rows outside the pool are measured before the padding is set.
                    CheckExpandableItems();
                }
                else
                {
                    if (_cellPool.Count > 0)
                    {
                        if (IsGrid)
                        {
                            if (_isGridLayoutGroup)
                            {
                                // The row height comes from the first cell or its row container
                                // plus spacing, so all rows are taken as equal in this mode.
                                _rowHeight = _cellPool[0].sizeDelta.y + _contentGridLayoutGroup.spacing.y;
                            }
                            else
                            {
                                _rowHeight = (_cellPool[0].parent as RectTransform).sizeDelta.y + _contentLayoutGroup.spacing;
                            }
                        }
                        else
                        {
                            _rowHeight = _cellPool[0].sizeDelta.y + _contentLayoutGroup.spacing;
                        }
                    }
                    _totalUnloadRowsHeight = Mathf.FloorToInt(_rowHeight * Mathf.CeilToInt((float)(DataSource.GetItemCount() - _cellPool.Count) / _columns));
                    // The pool starts at row 0, so all unloaded height goes into the trailing
                    // padding.
                    UpdateContentPadding(0);
                }

                // The loop ended inside a row because the data ran out. The missing cells' share
                // of width is reserved one frame later; for example, 7 cells in 3 columns leave 2.
                if (IsGrid && rowLayout)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayout);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                    int disableCount = _columns - _cellPool.Count % _columns;
                    disableCount = disableCount < _columns ? disableCount : 0;
                    // The coroutine runs on a MonoBehaviour found on Content, so Content needs
                    // one.
                    Content.GetComponent<MonoBehaviour>().StartCoroutine(DelayUpdateRowPadding(rowLayout, disableCount));
                }
            }
            // Only a scene prototype and row template are hidden after cloning.
            if (PrototypeCell.gameObject.scene.IsValid())
            {
                PrototypeCell.gameObject.SetActive(false);
                if (_isLayoutGroup && IsGrid && _rowLayoutGroup)
                {
                    _rowLayoutGroup.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Adds cells for items prepended while the whole data set was pooled. It realigns rows for
        /// a partial new row, builds whole rows upward from the newest index until coverage is met,
        /// then pads the last row with hidden cells if recycling becomes necessary.
        /// </summary>
        private void UpdateCellPoolForAppendHead(int countItems)
        {
            PrototypeCell.gameObject.SetActive(true);
            if (_isExpandable)
            {
                if (PrototypeCell.gameObject.scene.IsValid())
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(PrototypeCell);
                }
            }
            if (_isLayoutGroup)
            {
                if (IsGrid && _rowLayoutGroup)
                {
                    _rowLayoutGroup.gameObject.SetActive(true);
                }
                LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
            }

            //Add cells until the Vierport's height is covered.
            float cellsRangeSum = 0;
            float contentDiff = 0;
            float viewportHeight = (MinPoolCoverage * Viewport.rect.height) > (Viewport.rect.height + PrototypeCell.sizeDelta.y * 2)
                ? MinPoolCoverage * Viewport.rect.height : Viewport.rect.height + PrototypeCell.sizeDelta.y * 2;
            int minPoolSize = Math.Min(MinPoolSize, DataSource.GetItemCount());
            // New cells are collected here from the bottom up, in descending data order, and
            // reversed before they join the pool.
            List<RectTransform> tmpPool = new List<RectTransform>();
            List<ICell> tmpCachedCells = new List<ICell>();
            _dataSize = DataSource.GetItemCount();
            int count;
            RectTransform newCellRT = null;
            RectTransform rowLayoutRT = null;
            // Creates cells for the new items that share a row with old ones and regroups all
            // pooled cells into rows.
            ReloadCurrentPool(countItems);
            if (IsGrid)
            {
                int prevRowCount = (int)Mathf.Ceil((float)_cellPool.Count / _columns);
                if (_isLayoutGroup)
                {
                    if (_isGridLayoutGroup)
                    {
                        if (isContentReverseArranged)
                        {
                            cellsRangeSum = GetMaxY(_cellPool[_cellPool.Count - _columns]) - GetMinY(_cellPool[0]);
                        }
                        else
                        {
                            cellsRangeSum = GetMaxY(_cellPool[0]) - GetMinY(_cellPool[_cellPool.Count - _columns]);
                        }
                    }
                    else
                    {
                        cellsRangeSum = (PrototypeCell.sizeDelta.y + _contentLayoutGroup.spacing) * prevRowCount;
                    }
                }
                else
                {
                    cellsRangeSum = PrototypeCell.rect.height * prevRowCount;
                }
            }
            else if (_isLayoutGroup)
            {
                cellsRangeSum = (PrototypeCell.sizeDelta.y + _contentLayoutGroup.spacing) * currentItemCount;
            }
            else
            {
                cellsRangeSum = PrototypeCell.rect.height * currentItemCount;
            }
            // Only whole new rows are built here. Seven new items in 3 columns leave 6, and item 6
            // was handled by ReloadCurrentPool.
            count = countItems - countItems % _columns;

            // Builds one full row per pass, walking upward until coverage and the minimum count
            // are met or no new items remain.
            while ((_cellPool.Count + tmpPool.Count < minPoolSize || cellsRangeSum + contentDiff < viewportHeight) && count > 0)
            {
                if (IsGrid && _isLayoutGroup && !_isGridLayoutGroup)
                {
                    rowLayoutRT = GameObject.Instantiate(_rowLayoutGroup.gameObject).GetComponent<RectTransform>();
                    foreach (Transform child in rowLayoutRT)
                    {
                        GameObject.Destroy(child.gameObject);
                    }
                    rowLayoutRT.SetParent(Content, false);
                    // Each new row goes above the existing ones.
                    rowLayoutRT.SetAsFirstSibling();
                }
                for (int i = 0; i < _columns; i++)
                {
                    //Instantiate the cell.
                    newCellRT = GameObject.Instantiate(PrototypeCell.gameObject).GetComponent<RectTransform>();
                    newCellRT.name = "Cell";
                    if (!_isLayoutGroup)
                    {
                        newCellRT.sizeDelta = new Vector2(_cellWidth, _cellHeight);
                    }
                    tmpPool.Add(newCellRT);
                    if (rowLayoutRT)
                    {
                        newCellRT.SetParent(rowLayoutRT, false);
                    }
                    else
                    {
                        newCellRT.SetParent(Content, false);
                    }
                    // Cells are created in descending index order, so putting each first keeps the
                    // siblings in ascending order.
                    newCellRT.SetAsFirstSibling();

                    if (!_isLayoutGroup)
                    {
                        if (IsGrid)
                        {
                            // A manual grid keeps cells directly under Content.
                            newCellRT.SetParent(Content, false);
                            newCellRT.SetAsFirstSibling();
                            //The cells' anchor and pivot is set to Top and Left for Grid.
                            newCellRT.anchoredPosition = new Vector2(_cellWidth * ((count - 1) % _columns), -_cellHeight * ((count - 1) / _columns));
                        }
                        else
                        {
                            newCellRT.anchoredPosition = new Vector2(0, -_cellHeight * (count - 1));
                            cellsRangeSum += newCellRT.rect.height;
                        }
                    }
                    tmpCachedCells.Add(newCellRT.GetComponent<ICell>());
                    // count is one past the index being built, hence count minus 1.
                    DataSource.SetCell(tmpCachedCells[tmpCachedCells.Count - 1], count - 1);
                    if (_isLayoutGroup && _isExpandable)
                    {
                        LayoutRebuilder.ForceRebuildLayoutImmediate(newCellRT);
                    }

                    count--;
                }
                if (_isLayoutGroup)
                {
                    if (rowLayoutRT)
                    {
                        LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayoutRT);
                    }
                    LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                    if (_isExpandable)
                    {
                        // Expandable offsets are filled backwards: the row just built starts its
                        // own height plus spacing before the row below it.
                        cellsRangeSum += PrototypeCell.sizeDelta.y + _contentLayoutGroup.spacing;
                        int rowCount = count / _columns;

                        // The final row of the data starts at the original padding;
                        // CheckExpandableItemsForAppendHead later shifts all offsets so row 0
                        // starts there instead.
                        if (rowCount == _rowFirstPaddings.Length - 1)
                        {
                            if (isContentReverseArranged)
                            {
                                _rowFirstPaddings[rowCount] = _contentOriginBottomPadding;
                            }
                            else
                            {
                                _rowFirstPaddings[rowCount] = _contentOriginTopPadding;
                            }
                        }
                        else if (rowLayoutRT)
                        {
                            _rowFirstPaddings[rowCount] = _rowFirstPaddings[rowCount + 1]
                                                          - rowLayoutRT.sizeDelta.y - _contentLayoutGroup.spacing;
                        }
                        else
                        {
                            _rowFirstPaddings[rowCount] = _rowFirstPaddings[rowCount + 1]
                                                          - tmpPool[tmpPool.Count - 1].sizeDelta.y - _contentLayoutGroup.spacing;
                        }
                    }
                    else
                    {
                        if (isContentReverseArranged)
                        {
                            // Covered height is the span of the new cells, from the first one made
                            // at the bottom to the top row.
                            cellsRangeSum = GetMaxY(tmpPool[0]) - GetMinY(tmpPool[tmpPool.Count - _columns]);
                        }
                        else
                        {
                            cellsRangeSum = GetMaxY(tmpPool[tmpPool.Count - _columns]) - GetMinY(tmpPool[0]);
                        }
                    }
                }
                else if (IsGrid)
                {
                    // A manual grid adds one cell height per built row.
                    cellsRangeSum += newCellRT.rect.height;
                }
            }
            tmpPool.Reverse();
            tmpCachedCells.Reverse();
            _cellPool.InsertRange(0, tmpPool);
            _cachedCells.InsertRange(0, tmpCachedCells);
            // Data index of the first pooled item: 0 if all new rows were built, otherwise the
            // number of new items left without cells.
            int firstIndex = count;
            if (!_isLayoutGroup)
            {
                // Manual mode places every pooled cell again from its data index, since all
                // indices shifted.
                for (int i = 0; i < _cellPool.Count; i++)
                {
                    if (IsGrid)
                    {
                        _cellPool[i].anchoredPosition = new Vector2(_cellWidth * ((firstIndex + i) % _columns), -_cellHeight * ((firstIndex + i) / _columns));
                    }
                    else
                    {
                        _cellPool[i].anchoredPosition = new Vector2(0, -_cellHeight * (firstIndex + i));
                    }
                }
            }
            // When recycling will be needed, the pool is padded to whole rows with hidden cells,
            // each counted in currentItemCount; 13 cells in 3 columns gain 2.
            if (DataSource.GetItemCount() > _cellPool.Count)
            {
                count = _cellPool.Count % _columns;
                if (count > 0)
                {
                    if (_isLayoutGroup && !_isGridLayoutGroup)
                    {
                        rowLayoutRT = _cellPool[_cellPool.Count - 1].parent as RectTransform;
                    }
                    else
                    {
                        rowLayoutRT = null;
                    }
                    while (count < _columns)
                    {
                        newCellRT = GameObject.Instantiate(PrototypeCell.gameObject).GetComponent<RectTransform>();
                        newCellRT.name = "Cell";
                        _cellPool.Add(newCellRT);
                        _cachedCells.Add(newCellRT.GetComponent<ICell>());
                        if (rowLayoutRT)
                        {
                            newCellRT.SetParent(rowLayoutRT, false);
                        }
                        else
                        {
                            newCellRT.SetParent(Content, false);
                        }
                        newCellRT.gameObject.SetActive(false);
                        currentItemCount++;
                        count++;
                    }
                }
                OnRecyclingStateChanged(RecyclingState.RECYCLE_HEAD);
            }

            _poolRowsCount = (int)Mathf.Ceil((float)_cellPool.Count / _columns);
            _unloadRowsCount = _allRowsCount - _poolRowsCount;
            if (_isLayoutGroup)
            {
                if (_isExpandable)
                {
                    // Passes the number of unpooled head items so their rows are measured.
                    CheckExpandableItemsForAppendHead(firstIndex);
                }
                else
                {
                    if (_cellPool.Count > 0)
                    {
                        if (IsGrid)
                        {
                            if (_isGridLayoutGroup)
                            {
                                _rowHeight = _cellPool[0].sizeDelta.y + _contentGridLayoutGroup.spacing.y;
                            }
                            else
                            {
                                _rowHeight = (_cellPool[0].parent as RectTransform).sizeDelta.y + _contentLayoutGroup.spacing;
                            }
                        }
                        else
                        {
                            _rowHeight = _cellPool[0].sizeDelta.y + _contentLayoutGroup.spacing;
                        }
                    }
                    _totalUnloadRowsHeight = Mathf.FloorToInt(_rowHeight * Mathf.CeilToInt((float)(DataSource.GetItemCount() - _cellPool.Count) / _columns));
                    // The rows above firstIndex get their height in the leading padding.
                    UpdateContentPadding(firstIndex / _columns);
                }
            }
            if (PrototypeCell.gameObject.scene.IsValid())
            {
                PrototypeCell.gameObject.SetActive(false);
                if (_isLayoutGroup && IsGrid && _rowLayoutGroup)
                {
                    _rowLayoutGroup.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Completes _rowFirstPaddings for rows past the pool by building throwaway cells,
        /// measuring each row and destroying it, then sets the content padding. On append it starts
        /// from the old data size and first fills any hidden cells of the partial last row.
        /// </summary>
        private void CheckExpandableItems(bool isAppend = false)
        {
            // Every row is pooled and already measured, so only the total height is computed.
            if (CurrentRecyclingState == RecyclingState.NO_RECYCLE)
            {
                if (IsGrid)
                {
                    _lastRowHeight = (_cellPool[_cellPool.Count - 1].parent as RectTransform).sizeDelta.y;
                }
                else
                {
                    _lastRowHeight = _cellPool[_cellPool.Count - 1].sizeDelta.y;
                }
                // For example, a last row at 2400 that is 150 high, with trailing padding 20,
                // gives 2570.
                _contentExpandedHeight = _rowFirstPaddings[_rowFirstPaddings.Length - 1] + _lastRowHeight
                    + (isContentReverseArranged ? _contentOriginTopPadding : _contentOriginBottomPadding);
                UpdateContentPadding(0);
            }
            else
            {
                RectTransform rowLayout = null;
                RectTransform lastRowLayout = null;
                RectTransform newCellRT;
                var isRowEnd = false;
                var isNotFull = false;
                // First row whose offset the loop below computes.
                int i = _cellPool.Count / _columns;
                List<RectTransform> tmpRowPool = new List<RectTransform>();
                int count;
                if (isAppend)
                {
                    int oldRowCount = (int)Mathf.Ceil((float)_dataSize / _columns);
                    count = _dataSize;

                    if (IsGrid && count % _columns != 0)
                    {
                        // The pool already holds hidden cells past the old data, so new items go
                        // into them instead of temporary cells.
                        isNotFull = currentItemCount > count;
                        if (isNotFull)
                        {
                            i = count / _columns;
                            // The partial row is measured like a new one but kept: it sits in slot
                            // 0 of tmpRowPool, which the destroy loop skips.
                            rowLayout = _cellPool[lastCellIndex].parent.GetComponent<RectTransform>();
                            // Slot of data item count, counted back from lastCellIndex, which
                            // holds currentItemCount minus 1. With 15 slots, lastCellIndex 4,
                            // currentItemCount 30 and count 28, the slot is 3.
                            int poolCount = (lastCellIndex - currentItemCount + count + 1 + _cellPool.Count) % _cellPool.Count;
                            tmpRowPool.Add(rowLayout);
                            UpdateRowPadding(rowLayout, 0);
                            while (count < DataSource.GetItemCount())
                            {
                                DataSource.SetCell(_cachedCells[poolCount], count);
                                _cellPool[poolCount].gameObject.SetActive(true);
                                LayoutRebuilder.ForceRebuildLayoutImmediate(_cellPool[poolCount]);
                                poolCount = (poolCount + 1) % _cellPool.Count;
                                count++;
                                // Stops at the end of the row; the rest of the data gets temporary
                                // cells.
                                if (count % _columns == 0)
                                {
                                    LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayout);
                                    rowLayout = null;
                                    break;
                                }
                            }
                            if (rowLayout)
                            {
                                // If the row is still incomplete, space is reserved for the cells
                                // that stay hidden.
                                UpdateRowPadding(rowLayout, (_columns - count % _columns) % _columns);
                            }
                            // Height of the row before the partial one, recovered from stored
                            // offsets, so the loop below recomputes the partial row's offset from
                            // it.
                            _lastRowHeight = _rowFirstPaddings[oldRowCount - 1] - _rowFirstPaddings[oldRowCount - 2]
                                - _contentLayoutGroup.spacing;
                        }
                        else
                        {
                            // Otherwise the partial last row is rebuilt in full from its first
                            // item.
                            count -= count % _columns;
                            i = count / _columns;
                        }
                    }
                    else
                    {
                        i = count / _columns;
                    }
                    _dataSize = DataSource.GetItemCount();
                }
                else
                {
                    if (IsGrid)
                    {
                        _lastRowHeight = (_cellPool[_cellPool.Count - 1].parent as RectTransform).sizeDelta.y;
                    }
                    else
                    {
                        _lastRowHeight = _cellPool[_cellPool.Count - 1].sizeDelta.y;
                    }
                    // Without append the pool starts at item 0, so measuring continues right after
                    // it.
                    count = _cellPool.Count;
                }

                while (count < DataSource.GetItemCount())
                {
                    newCellRT = GameObject.Instantiate(PrototypeCell.gameObject).GetComponent<RectTransform>();
                    newCellRT.name = "Cell";
                    if (IsGrid)
                    {
                        isRowEnd = (count + 1) % _columns == 0;
                        if (rowLayout == null)
                        {
                            rowLayout = GameObject.Instantiate(_rowLayoutGroup.gameObject).GetComponent<RectTransform>();
                            foreach (Transform child in rowLayout)
                            {
                                GameObject.Destroy(child.gameObject);
                            }
                            rowLayout.SetParent(Content, false);
                            tmpRowPool.Add(rowLayout);
                        }
                        newCellRT.SetParent(rowLayout, false);
                        if (isRowEnd)
                        {
                            lastRowLayout = rowLayout;
                            rowLayout = null;
                        }
                    }
                    else
                    {
                        newCellRT.SetParent(Content, false);
                        // In a list every cell is its own row.
                        tmpRowPool.Add(newCellRT);
                    }
                    DataSource.SetCell(newCellRT.GetComponent<ICell>(), count);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(newCellRT);
                    if (isRowEnd)
                    {
                        LayoutRebuilder.ForceRebuildLayoutImmediate(lastRowLayout);
                    }
                    count++;
                }
                if (rowLayout)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayout);
                }
                LayoutRebuilder.ForceRebuildLayoutImmediate(Content);

                // For example, a previous offset of 600, a previous row of 150 and spacing 10 give
                // 760. The loop reads index i minus 1, so i must be at least 1.
                for (int j = 0; j < tmpRowPool.Count; j++)
                {
                    _rowFirstPaddings[i + j] = _rowFirstPaddings[i + j - 1] +
                        _lastRowHeight + _contentLayoutGroup.spacing;
                    _lastRowHeight = tmpRowPool[j].sizeDelta.y;
                }
                _contentExpandedHeight = _rowFirstPaddings[_rowFirstPaddings.Length - 1] + _lastRowHeight
                    + (isContentReverseArranged ? _contentOriginTopPadding : _contentOriginBottomPadding);
                // Temporary rows are destroyed; a kept partial pool row is skipped.
                for (int j = isNotFull ? 1 : 0; j < tmpRowPool.Count; j++)
                {
                    GameObject.Destroy(tmpRowPool[j].gameObject);
                }
                if (isAppend)
                {
                    // Padding is set from the pool's first row.
                    int firstRow = (currentItemCount - _cellPool.Count) / _columns;
                    UpdateContentPadding(firstRow > 0 ? firstRow : 0);
                }
                else
                {
                    UpdateContentPadding(0);
                }
            }
        }
        /// <summary>
        /// Recomputes row offsets after items were prepended. If all data is pooled, the existing
        /// offsets only need shifting; otherwise the rows before the pool, and after it when rows
        /// regrouped, are built as temporary cells, measured and destroyed.
        /// </summary>
        private void CheckExpandableItemsForAppendHead(int countItems)
        {
            if (CurrentRecyclingState == RecyclingState.NO_RECYCLE)
            {
                // Offsets were filled backwards from the bottom, so all are shifted until row 0
                // starts at the original padding; a row 0 at -480 with padding 20 moves everything
                // by 500.
                float deltaSpace = (isContentReverseArranged ? _contentOriginBottomPadding : _contentOriginTopPadding) - _rowFirstPaddings[0];
                for (int i = 0; i < _rowFirstPaddings.Length; i++)
                {
                    _rowFirstPaddings[i] += deltaSpace;
                }
                _contentExpandedHeight = _rowFirstPaddings[_rowFirstPaddings.Length - 1] + _lastRowHeight +
                    (isContentReverseArranged ? _contentOriginTopPadding : _contentOriginBottomPadding);
            }
            else
            {
                RectTransform rowLayout = null;
                RectTransform newCellRT;
                // j walks the data indices to build, and k ends the range before the pool.
                int j = 0, k = countItems;
                List<RectTransform> tmpRowPool = new List<RectTransform>();
                _dataSize = DataSource.GetItemCount();
                // Realigns the pool's cells to the shifted row boundaries.
                ReloadCurrentPool(countItems, true);
                // When the new items do not fill whole rows every row regroups, so the pooled rows
                // and any rows after them are measured again. This needs more than one column,
                // since one column leaves no remainder.
                if (countItems % _columns > 0)
                {
                    // k becomes the pool's first data index. Offsets from its row onward are first
                    // laid out from the original padding and shifted afterwards.
                    k = currentItemCount - _cellPool.Count;
                    var start = k / _columns;
                    var end = currentItemCount / _columns;
                    var poolCount = firstCellIndex;
                    if (isContentReverseArranged)
                    {
                        _rowFirstPaddings[start] = _contentOriginBottomPadding;
                    }
                    else
                    {
                        _rowFirstPaddings[start] = _contentOriginTopPadding;
                    }
                    // Pooled rows are read one slot per row, stepping _columns slots around the
                    // ring.
                    _lastRowHeight = (_cellPool[poolCount].parent as RectTransform).sizeDelta.y;
                    poolCount = (poolCount + _columns) % _cellPool.Count;
                    start++;
                    for (int i = start; i < end; i++)
                    {
                        _rowFirstPaddings[i] = _rowFirstPaddings[i - 1] + _lastRowHeight
                            + _contentLayoutGroup.spacing;
                        _lastRowHeight = (_cellPool[poolCount].parent as RectTransform).sizeDelta.y;
                        poolCount = (poolCount + _columns) % _cellPool.Count;
                    }

                    j = currentItemCount;
                    if (j < _dataSize)
                    {
                        // Rows past the pool are built, measured and destroyed.
                        while (j < _dataSize)
                        {
                            rowLayout = GameObject.Instantiate(_rowLayoutGroup.gameObject).GetComponent<RectTransform>();
                            foreach (Transform child in rowLayout)
                            {
                                GameObject.Destroy(child.gameObject);
                            }
                            rowLayout.SetParent(Content, false);
                            tmpRowPool.Add(rowLayout);
                            for (int i = 0; i < _columns && j < _dataSize; i++, j++)
                            {
                                newCellRT = GameObject.Instantiate(PrototypeCell.gameObject).GetComponent<RectTransform>();
                                newCellRT.name = "Cell";
                                newCellRT.SetParent(rowLayout, false);
                                DataSource.SetCell(newCellRT.GetComponent<ICell>(), j);
                                LayoutRebuilder.ForceRebuildLayoutImmediate(newCellRT);
                            }
                            if (rowLayout)
                            {
                                LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayout);
                            }
                        }
                        LayoutRebuilder.ForceRebuildLayoutImmediate(Content);

                        for (int i = 0; i < tmpRowPool.Count; i++)
                        {
                            _rowFirstPaddings[i + end] = _rowFirstPaddings[i + end - 1] +
                                _lastRowHeight + _contentLayoutGroup.spacing;
                            _lastRowHeight = tmpRowPool[i].sizeDelta.y;
                        }

                        for (int i = 0; i < tmpRowPool.Count; i++)
                        {
                            GameObject.Destroy(tmpRowPool[i].gameObject);
                        }
                        tmpRowPool.Clear();
                    }
                    // Next, every row before the pool is built, starting at item 0.
                    j = 0;
                }
                while (j < k)
                {
                    if (IsGrid)
                    {
                        rowLayout = GameObject.Instantiate(_rowLayoutGroup.gameObject).GetComponent<RectTransform>();
                        foreach (Transform child in rowLayout)
                        {
                            GameObject.Destroy(child.gameObject);
                        }
                        rowLayout.SetParent(Content, false);
                        tmpRowPool.Add(rowLayout);
                    }
                    for (int i = 0; i < _columns && j < k; i++, j++)
                    {
                        newCellRT = GameObject.Instantiate(PrototypeCell.gameObject).GetComponent<RectTransform>();
                        newCellRT.name = "Cell";
                        if (rowLayout)
                        {
                            newCellRT.SetParent(rowLayout, false);
                        }
                        else
                        {
                            newCellRT.SetParent(Content, false);
                            tmpRowPool.Add(newCellRT);
                        }
                        DataSource.SetCell(newCellRT.GetComponent<ICell>(), j);
                        LayoutRebuilder.ForceRebuildLayoutImmediate(newCellRT);
                    }
                    if (rowLayout)
                    {
                        LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayout);
                    }
                }
                LayoutRebuilder.ForceRebuildLayoutImmediate(Content);

                // Head rows start at the original padding.
                if (isContentReverseArranged)
                {
                    _rowFirstPaddings[0] = _contentOriginBottomPadding;
                }
                else
                {
                    _rowFirstPaddings[0] = _contentOriginTopPadding;
                }
                float rowHeight = tmpRowPool[0].sizeDelta.y;
                for (int i = 1; i < tmpRowPool.Count; i++)
                {
                    _rowFirstPaddings[i] = _rowFirstPaddings[i - 1] +
                        rowHeight + _contentLayoutGroup.spacing;
                    rowHeight = tmpRowPool[i].sizeDelta.y;
                }
                // Gap between where the measured head rows end and where the next stored offset
                // begins, which is then added to all later rows; head rows ending at 340 with the
                // next row stored at 20 give 320.
                float deltaSpace = _rowFirstPaddings[tmpRowPool.Count - 1] + rowHeight + _contentLayoutGroup.spacing - _rowFirstPaddings[tmpRowPool.Count];
                for (int i = tmpRowPool.Count; i < _rowFirstPaddings.Length; i++)
                {
                    _rowFirstPaddings[i] += deltaSpace;
                }
                _contentExpandedHeight = _rowFirstPaddings[_rowFirstPaddings.Length - 1] + _lastRowHeight
                    + (isContentReverseArranged ? _contentOriginTopPadding : _contentOriginBottomPadding);
                for (int i = 0; i < tmpRowPool.Count; i++)
                {
                    GameObject.Destroy(tmpRowPool[i].gameObject);
                }
                // Leading padding comes from the pool's first row.
                UpdateContentPadding((currentItemCount - _cellPool.Count) / _columns);
            }
        }
        /// <summary>
        /// Handles a head insert whose size is not a multiple of _columns, which moves every row
        /// boundary. Outside recycling it creates cells for the new items sharing the first row;
        /// during recycling it moves tail cells to the front until the pool ends on a row boundary.
        /// It then regroups pooled cells into row containers in data order.
        /// </summary>
        private void ReloadCurrentPool(int countItems, bool inRecycle = false)
        {
            // For example, 7 new items in 3 columns give an offset of 1.
            int offset = countItems % _columns;
            if (offset > 0)
            {
                // First index of the new items that share a row with old items.
                int firstIndex = countItems - offset;
                RectTransform rowLayout = null;
                if (_isLayoutGroup && !_isGridLayoutGroup)
                {
                    rowLayout = _cellPool[0].parent as RectTransform;
                }
                if (inRecycle)
                {
                    // Data index just before the pool's first item.
                    int poolCount = currentItemCount - _cellPool.Count - 1;
                    // Moves the last cell to the front with the previous data index until the pool
                    // ends on a row boundary; currentItemCount 31 in 3 columns moves one cell.
                    while (currentItemCount % _columns > 0)
                    {
                        var cellRT = _cellPool[lastCellIndex];
                        if (_isLayoutGroup && !_isGridLayoutGroup)
                        {
                            cellRT.SetParent(rowLayout, false);
                        }
                        if (_isLayoutGroup)
                        {
                            cellRT.SetAsFirstSibling();
                        }
                        DataSource.SetCell(_cachedCells[lastCellIndex], poolCount);
                        // The moved cell may have been a hidden spare.
                        cellRT.gameObject.SetActive(true);
                        firstCellIndex = lastCellIndex;
                        lastCellIndex = (lastCellIndex - 1 + _cellPool.Count) % _cellPool.Count;
                        poolCount--;
                        currentItemCount--;
                    }
                    _dataSize = DataSource.GetItemCount();
                }
                else
                {
                    int i = firstIndex;
                    List<RectTransform> tmpList = new List<RectTransform>();
                    List<ICell> tmpCacheCells = new List<ICell>();
                    _dataSize = DataSource.GetItemCount();
                    for (; i < countItems; i++)
                    {
                        RectTransform cellRT = GameObject.Instantiate(PrototypeCell.gameObject).GetComponent<RectTransform>();
                        cellRT.name = "Cell";
                        tmpList.Add(cellRT);
                        if (_isLayoutGroup)
                        {
                            if (_isGridLayoutGroup)
                            {
                                cellRT.SetParent(Content, false);
                            }
                            else
                            {
                                cellRT.SetParent(rowLayout, false);
                            }
                        }
                        else
                        {
                            cellRT.SetParent(Content, false);
                        }
                        tmpCacheCells.Add(cellRT.GetComponent<ICell>());
                        DataSource.SetCell(tmpCacheCells[tmpCacheCells.Count - 1], i);
                    }
                    _cellPool.InsertRange(0, tmpList);
                    _cachedCells.InsertRange(0, tmpCacheCells);
                    // Placing the cells first, from last to first, leaves them in ascending order.
                    for (i = tmpList.Count; i > 0; i--)
                    {
                        tmpList[i - 1].SetAsFirstSibling();
                    }
                    tmpList.Clear();
                    tmpCacheCells.Clear();
                    firstCellIndex = 0;
                    lastCellIndex = _cellPool.Count - 1;
                }
                if (_isLayoutGroup)
                {
                    if (!_isGridLayoutGroup)
                    {
                        // Walks the pool in data order from firstCellIndex, putting each run of
                        // _columns cells into one row container.
                        int j = currentItemCount - _cellPool.Count;
                        int i = firstCellIndex;
                        int firstRow = j / _columns;
                        List<RectTransform> rowsList = new List<RectTransform>();
                        while (j < currentItemCount)
                        {
                            // A trailing partial run is left alone during recycling. Otherwise it
                            // uses the last cell's row if the previous run did not already take
                            // it, or else a new row.
                            if (j + _columns > currentItemCount)
                            {
                                if (inRecycle) break;
                                RectTransform tmpLayout = _cellPool[lastCellIndex].parent as RectTransform;
                                if (rowLayout != tmpLayout)
                                {
                                    rowLayout = tmpLayout;
                                }
                                else
                                {
                                    rowLayout = GameObject.Instantiate(_rowLayoutGroup.gameObject).GetComponent<RectTransform>();
                                    foreach (Transform child in rowLayout)
                                    {
                                        GameObject.Destroy(child.gameObject);
                                    }
                                    rowLayout.SetParent(Content, false);
                                }
                            }
                            else
                            {
                                // A full run reuses the row that holds its last cell.
                                int tmpIndex = (i + _columns - 1) % _cellPool.Count;
                                rowLayout = _cellPool[tmpIndex].parent as RectTransform;
                            }
                            for (int k = 0; k < _columns && j < currentItemCount; k++, j++)
                            {
                                _cellPool[i].SetParent(rowLayout, false);
                                // Appending in walk order keeps the cells in data order within the
                                // row.
                                _cellPool[i].SetAsLastSibling();
                                if (_isExpandable)
                                {
                                    LayoutRebuilder.ForceRebuildLayoutImmediate(_cellPool[i]);
                                }
                                i = (i + 1) % _cellPool.Count;
                            }

                            if (rowLayout)
                            {
                                UpdateRowPadding(rowLayout, 0);
                            }
                            if (!inRecycle && _isExpandable)
                            {
                                rowsList.Add(rowLayout);
                            }
                        }
                        // Expandable offsets restart at the pool's first row with the original
                        // padding.
                        if (rowsList.Count > 0)
                        {
                            LayoutRebuilder.ForceRebuildLayoutImmediate(rowsList[0]);
                            if (isContentReverseArranged)
                            {
                                _rowFirstPaddings[firstRow] = _contentOriginBottomPadding;
                            }
                            else
                            {
                                _rowFirstPaddings[firstRow] = _contentOriginTopPadding;
                            }
                            _lastRowHeight = rowsList[0].sizeDelta.y;
                            for (int k = 1; k < rowsList.Count; k++)
                            {
                                LayoutRebuilder.ForceRebuildLayoutImmediate(rowsList[k]);
                                _rowFirstPaddings[k + firstRow] = _rowFirstPaddings[k + firstRow - 1]
                                    + _lastRowHeight + _contentLayoutGroup.spacing;
                                _lastRowHeight = rowsList[k].sizeDelta.y;
                            }
                        }
                        if (rowLayout)
                        {
                            LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                            // Reserves room for the empty slots of the final row one frame later;
                            // j of 31 in 3 columns gives 2 slots.
                            int disableCount = _columns - j % _columns;
                            disableCount = disableCount < _columns ? disableCount : 0;
                            if (disableCount > 0)
                            {
                                Content.GetComponent<MonoBehaviour>().StartCoroutine(DelayUpdateRowPadding(rowLayout, disableCount));
                            }
                        }
                        if (inRecycle && rowLayout)
                        {
                            // Hidden spares are the pooled slots past the item count.
                            UpdateRowPadding(rowLayout, currentItemCount - DataSource.GetItemCount() > 0
                                ? currentItemCount - DataSource.GetItemCount() : 0);
                        }
                    }
                    LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                }
            }
            if (inRecycle && _isLayoutGroup && !_isExpandable)
            {
                UpdateContentPadding((currentItemCount - _cellPool.Count) / _columns);
                LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
            }
            // Manual mode places each pooled cell again from its data index.
            if (!_isLayoutGroup)
            {
                int j = currentItemCount - _cellPool.Count;
                int i = firstCellIndex;
                while (j < currentItemCount)
                {
                    var view = _cellPool[i];
                    //The cells' anchor and pivot is set to Top and Left for Grid.
                    if (IsGrid)
                    {
                        view.anchoredPosition = new Vector2(_cellWidth * (j % _columns), -_cellHeight * (j / _columns));
                    }
                    else
                    {
                        view.anchoredPosition = new Vector2(0, -_cellHeight * j);
                    }
                    i = (i + 1) % _cellPool.Count;
                    j++;
                }
            }
        }
        /// <summary>
        /// Chooses the recycling state from where the pool sits in the data, unless nothing
        /// recycles. With 15 cells and a threshold of 3, a currentItemCount up to 18 is the head;
        /// with 100 items, 97 or more is the tail.
        /// </summary>
        private void UpdateRecyclingState()
        {
            if (CurrentRecyclingState != RecyclingState.NO_RECYCLE)
            {
                if (currentItemCount <= _cellPool.Count + RecyclingStateThreshold)
                {
                    OnRecyclingStateChanged(RecyclingState.RECYCLE_HEAD);
                }
                else if (currentItemCount >= DataSource.GetItemCount() - RecyclingStateThreshold)
                {
                    OnRecyclingStateChanged(RecyclingState.RECYCLE_TAIL);
                }
                else
                {
                    OnRecyclingStateChanged(RecyclingState.RECYCLE_MIDDLE);
                }
            }
        }
        /// <summary>
        /// Listener method to Viewport's OnValueChanged method.
        /// Used for triggering recycling when pivot reaches threshold.
        /// </summary>
        public override IEnumerator OnValueChangedListener(Vector2 direction)
        {
            //Don't check for positions if the pool hasn't been fully initialized
            if (_recycling || _cellPool == null || _cellPool.Count == 0) yield break;
            var poolCount = lastCellIndex;
            if (currentItemCount > DataSource.GetItemCount())
            {
                poolCount = (poolCount - currentItemCount + DataSource.GetItemCount() + _cellPool.Count) % _cellPool.Count;
            }
            // Reversed content puts the first items at the bottom, so each scroll direction
            // triggers the opposite recycling.
            if (isContentReverseArranged)
            {
                //Scrolling Down
                if (direction.y >= zeroVector.y && IsLastCellOutOfBound())
                {
                    yield return RecycleLastToFirst();
                }
                //Scrolling Up
                else if (direction.y < zeroVector.y && IsFirstCellOutOfBound())
                {
                    yield return RecycleFirstToLast();
                }
            }
            else
            {
                //Scrolling Down
                if (direction.y > zeroVector.y && IsFirstCellOutOfBound())
                {
                    yield return RecycleFirstToLast();
                }
                //Scrolling Up
                else if (direction.y <= zeroVector.y && IsLastCellOutOfBound())
                {
                    yield return RecycleLastToFirst();
                }
            }
            // The state is refreshed after any movement so the base class sees where the pool now
            // sits.
            UpdateRecyclingState();
            yield return null;
        }

        /// <summary>
        /// Sets the content padding so the pooled cells sit where their rows belong and the padding
        /// fills the space of rows without cells. firstRowIndex is the pool's first row; a
        /// non-negative firstCellIndex also remeasures the pooled rows in expandable mode.
        /// </summary>
        private void UpdateContentPadding(int firstRowIndex, int firstCellIndex = -1)
        {
            if (_isExpandable && _isLayoutGroup)
            {
                if (firstCellIndex >= 0)
                {
                    float rowHeight;
                    float cellHeight;
                    float diff;
                    var endRowIndex = firstRowIndex + _cellPool.Count / _columns;
                    for (int i = firstRowIndex; i < _rowFirstPaddings.Length && i < endRowIndex; i++)
                    {
                        if (i == _rowFirstPaddings.Length - 1)
                        {
                            // The last row has no following offset, so its stored height is
                            // derived from the total height.
                            rowHeight = _contentExpandedHeight - _rowFirstPaddings[i] -
                                (isContentReverseArranged ? _contentOriginTopPadding : _contentOriginBottomPadding)
                                - _contentLayoutGroup.spacing;
                        }
                        else
                        {
                            rowHeight = _rowFirstPaddings[i + 1] - _rowFirstPaddings[i] - _contentLayoutGroup.spacing;
                        }
                        if (IsGrid)
                        {
                            cellHeight = (_cellPool[firstCellIndex].parent as RectTransform).sizeDelta.y;
                        }
                        else
                        {
                            cellHeight = _cellPool[firstCellIndex].sizeDelta.y;
                        }
                        // A pooled row whose real height differs from its stored height by more
                        // than 0.01 shifts every later row and the total.
                        diff = cellHeight - rowHeight;
                        if (!(diff <= 0.01f && diff >= -0.01f))
                        {
                            for (int j = i + 1; j < _rowFirstPaddings.Length; j++)
                            {
                                _rowFirstPaddings[j] += diff;
                            }
                            _contentExpandedHeight += diff;
                        }
                        // Steps one row forward in the ring.
                        firstCellIndex = (firstCellIndex + _columns) % _cellPool.Count;
                    }
                }
                if (isContentReverseArranged)
                {
                    _contentPadding.bottom = Mathf.CeilToInt(_rowFirstPaddings[firstRowIndex]);
                    int lastRow = firstRowIndex + _poolRowsCount;
                    if (lastRow < _rowFirstPaddings.Length)
                    {
                        // Trailing padding is the total minus the end of the last pooled row,
                        // which lies one spacing before the next row's offset; a total of 3000,
                        // next offset 1210 and spacing 10 give 1800.
                        _contentPadding.top = Mathf.FloorToInt(_contentExpandedHeight - _rowFirstPaddings[lastRow]
                            + _contentLayoutGroup.spacing);
                    }
                    else
                    {
                        _contentPadding.top = _contentOriginTopPadding;
                    }
                }
                else
                {
                    _contentPadding.top = Mathf.CeilToInt(_rowFirstPaddings[firstRowIndex]);
                    int lastRow = firstRowIndex + _poolRowsCount;
                    if (lastRow < _rowFirstPaddings.Length)
                    {
                        _contentPadding.bottom = Mathf.FloorToInt(_contentExpandedHeight - _rowFirstPaddings[lastRow]
                            + _contentLayoutGroup.spacing);
                    }
                    else
                    {
                        _contentPadding.bottom = _contentOriginBottomPadding;
                    }
                }
            }
            else
            {
                // With nothing unloaded, the original padding applies, which also avoids dividing
                // by zero.
                if (_unloadRowsCount == 0)
                {
                    _contentPadding.top = _contentOriginTopPadding;
                    _contentPadding.bottom = _contentOriginBottomPadding;
                    return;
                }
                // Unloaded height is split in proportion to the rows above the pool; 3600 over 30
                // rows with the pool at row 10 gives 1200 leading and 2400 trailing.
                int innerPadding = _totalUnloadRowsHeight * firstRowIndex / _unloadRowsCount;
                if (isContentReverseArranged)
                {
                    _contentPadding.top = _contentOriginTopPadding + _totalUnloadRowsHeight - innerPadding;
                    _contentPadding.bottom = _contentOriginBottomPadding + innerPadding;
                }
                else
                {
                    _contentPadding.top = _contentOriginTopPadding + innerPadding;
                    _contentPadding.bottom = _contentOriginBottomPadding + _totalUnloadRowsHeight - innerPadding;
                }
            }
        }

        /// <summary>
        /// Reserves the width of disabledCount hidden cells on the row's trailing side, the left
        /// when reversed, so the visible cells keep full-row widths.
        /// </summary>
        private void UpdateRowPadding(RectTransform rowLayout, int disabledCount)
        {
            var rowLG = rowLayout.GetComponent<HorizontalLayoutGroup>();
            // For a row 900 wide with side paddings of 10, spacing 20, 3 columns and 2 hidden
            // cells: (900 - 20 + 20) times 2 divided by 3 gives 600.
            int space = Mathf.FloorToInt(((rowLayout.sizeDelta.x - _rowOriginLeftPadding - _rowOriginRightPadding + rowLG.spacing)
                * disabledCount) / _columns);
            if (rowLG.reverseArrangement)
            {
                rowLG.padding.left = _rowOriginLeftPadding + space;
                rowLG.padding.right = _rowOriginRightPadding;
            }
            else
            {
                rowLG.padding.left = _rowOriginLeftPadding;
                rowLG.padding.right = _rowOriginRightPadding + space;
            }
        }

        /// <summary>
        /// Updates the row padding one frame later.
        /// </summary>
        private IEnumerator DelayUpdateRowPadding(RectTransform rowLayout, int disabledCount)
        {
            // Waits one frame before applying the padding.
            yield return null;
            UpdateRowPadding(rowLayout, disabledCount);
        }

        /// <summary>
        /// Distance by which the last real cell has passed the far side of the recycling bounds. A
        /// positive value means the whole pool is out, and RecycleFirstToLast then skips rows at
        /// once.
        /// </summary>
        private float GetLastDiffY()
        {
            var poolCount = lastCellIndex;
            // With hidden spares present, the slot of the last real item is used instead of
            // lastCellIndex.
            if (currentItemCount > DataSource.GetItemCount())
            {
                poolCount = (poolCount - currentItemCount + DataSource.GetItemCount() + _cellPool.Count) % _cellPool.Count;
            }
            if (isContentReverseArranged)
            {
                return _recyclableViewBounds.min.y - GetMaxY(_cellPool[poolCount]);
            }
            else
            {
                return GetMinY(_cellPool[poolCount]) - _recyclableViewBounds.max.y;
            }
        }

        //if front cell out of bound
        private bool IsFirstCellOutOfBound()
        {
            // The pool has drifted toward the start side when the averaged bottom edges (top edges
            // when reversed) of the first and last real cells pass the bounds' centre, so cells
            // should move from the start to the end.
            var poolCount = lastCellIndex;
            if (currentItemCount > DataSource.GetItemCount())
            {
                poolCount = (poolCount - currentItemCount + DataSource.GetItemCount() + _cellPool.Count) % _cellPool.Count;
            }
            if (isContentReverseArranged)
            {
                return (GetMaxY(_cellPool[poolCount]) + GetMaxY(_cellPool[firstCellIndex])) / 2
                    < _recyclableViewBounds.center.y;
            }
            else
            {
                return (GetMinY(_cellPool[poolCount]) + GetMinY(_cellPool[firstCellIndex])) / 2
                    > _recyclableViewBounds.center.y;
            }
        }

        /// <summary>
        /// Performs the Cell position swapping and updating the cell.
        /// </summary>
        private IEnumerator RecycleFirstToLast(bool isAppend = false)
        {
            _recycling = true;
            // On tail append, new items first go into the hidden spares of a partial last row; the
            // slot is found as in CheckExpandableItems.
            if (isAppend)
            {
                int oldDataSize = _dataSize;
                if (IsGrid && _isLayoutGroup && oldDataSize % _columns != 0)
                {
                    if (currentItemCount > oldDataSize)
                    {
                        int poolCount = (lastCellIndex - currentItemCount + oldDataSize + 1 + _cellPool.Count) % _cellPool.Count;
                        while (oldDataSize < DataSource.GetItemCount())
                        {
                            DataSource.SetCell(_cachedCells[poolCount], oldDataSize);
                            LayoutRebuilder.ForceRebuildLayoutImmediate(_cellPool[poolCount]);
                            _cellPool[poolCount].gameObject.SetActive(true);
                            poolCount = (poolCount + 1) % _cellPool.Count;
                            oldDataSize++;
                            if (oldDataSize % _columns == 0)
                            {
                                break;
                            }
                        }
                        if (!_isGridLayoutGroup)
                        {
                            RectTransform lastRowLayout = _cellPool[lastCellIndex].parent as RectTransform;
                            LayoutRebuilder.ForceRebuildLayoutImmediate(lastRowLayout);
                            UpdateRowPadding(lastRowLayout, (_columns - oldDataSize % _columns) % _columns);
                        }
                    }
                }
                _dataSize = DataSource.GetItemCount();
                if (_isLayoutGroup)
                {
                    // The unloaded height and padding are recomputed for the larger data set
                    // before cells move.
                    _totalUnloadRowsHeight = Mathf.FloorToInt(_rowHeight * Mathf.CeilToInt((float)(DataSource.GetItemCount() - _cellPool.Count) / _columns));
                    UpdateContentPadding((currentItemCount - _cellPool.Count) / _columns);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                }
            }

            // A large scroll first skips whole rows: currentItemCount advances without rebinding,
            // so only cells that will be seen are filled. Without expandable rows, diff 1000 with
            // rows of 120 skips 8 rows, capped by the items lying beyond one more pool length.
            var diff = GetLastDiffY();
            var unloadingCount = DataSource.GetItemCount() - (currentItemCount + _cellPool.Count);
            if (0 < diff && unloadingCount > 0)
            {
                if (_isLayoutGroup)
                {
                    if (_isExpandable)
                    {
                        // Expandable mode walks the offsets from the first row after the pool
                        // until the distance reaches diff.
                        int rowCount = currentItemCount / _columns;
                        int rowFinal = rowCount + 1;
                        while (rowFinal < _rowFirstPaddings.Length
                            && _rowFirstPaddings[rowFinal] - _rowFirstPaddings[rowCount] < diff)
                        {
                            rowFinal++;
                        }
                        currentItemCount += (rowFinal - rowCount - 1) * _columns;
                    }
                    else
                    {
                        int unloadingRows = Math.Min(Mathf.FloorToInt(diff / _rowHeight),
                            Mathf.FloorToInt((float)unloadingCount / _columns));
                        currentItemCount += unloadingRows * _columns;
                    }
                }
                else
                {
                    int unloadingRows = Math.Min(Mathf.FloorToInt(diff / _cellHeight),
                        Mathf.FloorToInt((float)unloadingCount / _columns));
                    currentItemCount += unloadingRows * _columns;
                }
            }
            // Once a grid row starts to move, the loop continues to its last cell so the row moves
            // whole.
            bool inRecycleRow = false;
            RectTransform rowLayout = null;
            bool rowEnd = isAppend;
            while ((inRecycleRow || IsFirstCellOutOfBound()) && currentItemCount < DataSource.GetItemCount())
            {
                if (_isLayoutGroup)
                {
                    if (IsGrid)
                    {
                        rowEnd = (currentItemCount + 1) % _columns == 0;
                        if (rowEnd)
                        {
                            inRecycleRow = false;
                            if (_isGridLayoutGroup)
                            {
                                _cellPool[firstCellIndex].SetAsLastSibling();
                                // A GridLayoutGroup places the cells itself; the padding steps
                                // down a row when the row completes.
                                UpdateContentPadding((currentItemCount - _cellPool.Count + 1) / _columns);
                            }
                        }
                        else if (currentItemCount % _columns == 0)
                        {
                            // First cell of a row: under a VerticalLayoutGroup the whole row
                            // container moves to the end, and the leading padding grows by the row
                            // that left.
                            inRecycleRow = true;
                            if (_isGridLayoutGroup)
                            {
                                _cellPool[firstCellIndex].SetAsLastSibling();
                            }
                            else
                            {
                                rowLayout = _cellPool[firstCellIndex].parent as RectTransform;
                                rowLayout.SetAsLastSibling();
                                UpdateContentPadding(((currentItemCount - _cellPool.Count) / _columns) + 1);
                            }
                        }
                        else if (_isGridLayoutGroup)
                        {
                            _cellPool[firstCellIndex].SetAsLastSibling();
                        }
                    }
                    else
                    {
                        _cellPool[firstCellIndex].SetAsLastSibling();
                        // In a list each moved cell is a whole row, so the padding follows the new
                        // first item.
                        UpdateContentPadding(currentItemCount - _cellPool.Count + 1);
                    }
                }
                else
                {
                    if (IsGrid)
                    {
                        // Manual mode places the cell at its new data index.
                        _cellPool[firstCellIndex].anchoredPosition = new Vector2(_cellWidth * (currentItemCount % _columns),
                            -_cellHeight * (currentItemCount / _columns));
                    }
                    else
                    {
                        _cellPool[firstCellIndex].anchoredPosition = new Vector2(0, -_cellHeight * currentItemCount);
                    }
                }

                // Binds the moved cell to the next item after the pool.
                DataSource.SetCell(_cachedCells[firstCellIndex], currentItemCount);
                if (_isExpandable)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(_cellPool[firstCellIndex]);
                }
                if (rowEnd && _isLayoutGroup)
                {
                    if (rowLayout)
                    {
                        LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayout);
                    }
                    LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                }
                // The moved slot becomes the last, and the ring advances by one.
                lastCellIndex = firstCellIndex;
                firstCellIndex = (firstCellIndex + 1) % _cellPool.Count;
                currentItemCount++;
                if (!isAppend)
                {
                    // While scrolling, one cell moves per frame; during an append the loop runs
                    // straight through.
                    yield return new WaitForEndOfFrame();
                }
                if (_isLayoutGroup)
                {
                    UpdateContentPadding((currentItemCount - _cellPool.Count) / _columns, firstCellIndex);
                }
            }

            // The data ended inside a row, so the ring advances past the remaining slots. Those
            // slots are hidden, the row padding reserves their width, and currentItemCount ends
            // ahead of the item count.
            if (currentItemCount == DataSource.GetItemCount() && inRecycleRow)
            {
                int unloadCount = 0;
                var poolCount = firstCellIndex;
                while (currentItemCount % _columns != 0)
                {
                    if (_isGridLayoutGroup)
                    {
                        _cellPool[firstCellIndex].SetAsLastSibling();
                    }
                    lastCellIndex = firstCellIndex;
                    firstCellIndex = (firstCellIndex + 1) % _cellPool.Count;
                    currentItemCount++;
                    unloadCount++;
                }
                if (_isGridLayoutGroup)
                {
                    UpdateContentPadding((currentItemCount - _cellPool.Count) / _columns);
                }
                if (rowLayout)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayout);
                    UpdateRowPadding(rowLayout, unloadCount);
                }
                LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                while (unloadCount > 0)
                {
                    _cellPool[poolCount].gameObject.SetActive(false);
                    poolCount = (poolCount + 1) % _cellPool.Count;
                    unloadCount--;
                }
            }
            _recycling = false;
            yield return null;
        }
        /// <summary>
        /// Distance by which the first cell lies beyond the near side of the bounds. A positive
        /// value means the whole pool is out toward the end, and RecycleLastToFirst then skips
        /// rows.
        /// </summary>
        private float GetFirstDiffY()
        {
            if (isContentReverseArranged)
            {
                return GetMinY(_cellPool[firstCellIndex]) - _recyclableViewBounds.max.y;
            }
            else
            {
                return _recyclableViewBounds.min.y - GetMaxY(_cellPool[firstCellIndex]);
            }
        }

        /// <summary>
        /// Is back cell or bottom cell out of bound?
        /// </summary>
        private bool IsLastCellOutOfBound()
        {
            // As in IsFirstCellOutOfBound, the slot of the last real item is used when hidden
            // spares exist.
            var poolCount = lastCellIndex;
            if (currentItemCount > DataSource.GetItemCount())
            {
                poolCount = (poolCount - currentItemCount + DataSource.GetItemCount() + _cellPool.Count) % _cellPool.Count;
            }
            // The pool has drifted toward the end side when the averaged top edges (bottom edges
            // when reversed) of the first and last real cells pass the bounds' centre.
            if (isContentReverseArranged)
            {
                return (GetMinY(_cellPool[poolCount]) + GetMinY(_cellPool[firstCellIndex])) / 2
                    > _recyclableViewBounds.center.y;
            }
            else
            {
                return (GetMaxY(_cellPool[poolCount]) + GetMaxY(_cellPool[firstCellIndex])) / 2
                    < _recyclableViewBounds.center.y;
            }
        }

        /// <summary>
        /// Performs the Cell position swapping and updating the cell.
        /// </summary>
        private IEnumerator RecycleLastToFirst()
        {
            _recycling = true;
            var diff = GetFirstDiffY();
            // Items before the pool minus one more pool length; this caps how far a large scroll
            // may jump back.
            int preRecyclingItemCount = currentItemCount - _cellPool.Count * 2;
            if (0 < diff && preRecyclingItemCount > 0)
            {
                if (_isLayoutGroup)
                {
                    if (_isExpandable)
                    {
                        int rowCount = (currentItemCount - _cellPool.Count) / _columns;
                        int rowFinal = rowCount - 1;
                        while (rowFinal >= 0 && _rowFirstPaddings[rowCount] - _rowFirstPaddings[rowFinal] < diff)
                        {
                            rowFinal--;
                        }
                        // rowFinal is at most rowCount minus 1, so this subtracts; with rowCount
                        // 20 and rowFinal 16, it moves back 3 rows.
                        currentItemCount += (rowFinal - rowCount + 1) * _columns;
                    }
                    else
                    {
                        int unloadingRows = Math.Min(Mathf.FloorToInt(diff / _rowHeight),
                        Mathf.FloorToInt((float)preRecyclingItemCount / _columns));
                        currentItemCount -= unloadingRows * _columns;
                    }
                }
                else
                {
                    int unloadingRows = Math.Min(Mathf.FloorToInt(diff / _cellHeight),
                        Mathf.FloorToInt((float)preRecyclingItemCount / _columns));
                    currentItemCount -= unloadingRows * _columns;
                }
            }
            bool inRecycleRow = false;
            RectTransform rowLayout = null;
            bool rowStart = false;
            // Continues only while items remain before the pool.
            while ((inRecycleRow || IsLastCellOutOfBound()) && currentItemCount > _cellPool.Count)
            {
                currentItemCount--;
                // After the decrement, this is the data index just before the current first item,
                // which the moved cell takes.
                var poolNo = currentItemCount - _cellPool.Count;
                if (_isLayoutGroup)
                {
                    if (IsGrid)
                    {
                        rowStart = poolNo % _columns == 0;
                        if (rowStart)
                        {
                            inRecycleRow = false;
                            if (_isGridLayoutGroup)
                            {
                                _cellPool[lastCellIndex].SetAsFirstSibling();
                                UpdateContentPadding(poolNo / _columns);
                            }
                        }
                        else if ((poolNo + 1) % _columns == 0)
                        {
                            // The last cell of a row is the first one moved backward into it. Its
                            // row container goes to the top with the original row padding
                            // restored, since it may have been the partial trailing row.
                            inRecycleRow = true;
                            if (_isGridLayoutGroup)
                            {
                                _cellPool[lastCellIndex].SetAsFirstSibling();
                            }
                            else
                            {
                                rowLayout = _cellPool[lastCellIndex].parent as RectTransform;
                                HorizontalLayoutGroup hLayout = rowLayout.GetComponent<HorizontalLayoutGroup>();
                                hLayout.padding.left = _rowOriginLeftPadding;
                                hLayout.padding.right = _rowOriginRightPadding;
                                rowLayout.SetAsFirstSibling();
                                UpdateContentPadding(poolNo / _columns);
                            }
                        }
                        else if (_isGridLayoutGroup)
                        {
                            _cellPool[lastCellIndex].SetAsFirstSibling();
                        }
                    }
                    else
                    {
                        _cellPool[lastCellIndex].SetAsFirstSibling();
                        UpdateContentPadding(poolNo);
                    }
                    // Shows cells that were hidden spares again.
                    _cellPool[lastCellIndex].gameObject.SetActive(true);
                }
                else
                {
                    if (IsGrid)
                    {
                        _cellPool[lastCellIndex].anchoredPosition = new Vector2(_cellWidth * (poolNo % _columns),
                            -_cellHeight * (poolNo / _columns));
                    }
                    else
                    {
                        _cellPool[lastCellIndex].anchoredPosition = new Vector2(0, -_cellHeight * poolNo);
                    }
                }
                DataSource.SetCell(_cachedCells[lastCellIndex], poolNo);
                if (_isExpandable)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(_cellPool[lastCellIndex]);
                }
                if (rowStart && _isLayoutGroup)
                {
                    if (rowLayout)
                    {
                        LayoutRebuilder.ForceRebuildLayoutImmediate(rowLayout);
                    }
                    LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
                }
                // The moved slot becomes the first, and the ring steps backward by one.
                firstCellIndex = lastCellIndex;
                lastCellIndex = (lastCellIndex - 1 + _cellPool.Count) % _cellPool.Count;
                // One cell moves per frame.
                yield return new WaitForEndOfFrame();
                if (_isLayoutGroup)
                {
                    UpdateContentPadding((currentItemCount - _cellPool.Count) / _columns, firstCellIndex);
                }
            }
            _recycling = false;
            yield return null;
        }

        /// <summary>
        /// Sets the Content's anchor to top.
        /// </summary>
        private void SetTopAnchor(RectTransform rectTransform)
        {
            // The size is read first and reapplied, since with equal anchors sizeDelta is the
            // size, and changing the anchors would otherwise alter it.
            float width = rectTransform.rect.width;
            float height = rectTransform.rect.height;

            rectTransform.anchorMin = new Vector2(0.5f, 1);
            rectTransform.anchorMax = new Vector2(0.5f, 1);
            rectTransform.pivot = new Vector2(0.5f, 1);

            rectTransform.sizeDelta = new Vector2(width, height);
        }
        /// <summary>
        /// Manual grid cells are anchored at the top-left so their anchoredPosition counts from the
        /// content's top-left corner.
        /// </summary>
        private void SetTopLeftAnchor(RectTransform rectTransform)
        {
            float width = rectTransform.rect.width;
            float height = rectTransform.rect.height;

            rectTransform.anchorMin = new Vector2(0, 1);
            rectTransform.anchorMax = new Vector2(0, 1);
            rectTransform.pivot = new Vector2(0, 1);

            rectTransform.sizeDelta = new Vector2(width, height);
        }

        public override bool ResetCell(int index)
        {
            // A pooled item range ends at the item count, because hidden spares hold no data.
            var firstIndex = currentItemCount - _cellPool.Count;
            var lastIndex = currentItemCount > DataSource.GetItemCount() ? DataSource.GetItemCount() : currentItemCount;
            if (index >= firstIndex && index < lastIndex)
            {
                // With firstCellIndex 5, the pool starting at item 30 and 15 slots, item 33 is in
                // slot 8. Items without a cell return false.
                int poolIndex = (firstCellIndex + index - firstIndex) % _cellPool.Count;
                DataSource.SetCell(_cachedCells[poolIndex], index);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Clears the whole pool.
        /// </summary>
        public override void ClearData()
        {
            // Destroys the cells and any row containers they sit in, resets the counters and
            // paddings, and reports NO_RECYCLE.
            if (_cellPool != null)
            {
                _cellPool.ForEach((item) =>
                {
                    if (item.parent != Content)
                    {
                        GameObject.Destroy(item.parent.gameObject);
                    }
                    GameObject.Destroy(item.gameObject);
                });
                _cellPool.Clear();
                _cachedCells.Clear();
                currentItemCount = 0;
                firstCellIndex = 0;
                lastCellIndex = 0;
                _allRowsCount = 0;
                _poolRowsCount = 0;
                _unloadRowsCount = 0;
                _dataSize = 0;
                _rowFirstPaddings = new float[0];
                _lastRowHeight = 0;
                if (_contentPadding != null)
                {
                    _contentPadding.top = _contentOriginTopPadding;
                    _contentPadding.bottom = _contentOriginBottomPadding;
                }
                OnRecyclingStateChanged(RecyclingState.NO_RECYCLE);
            }
        }

        /// <summary>
        /// Returns the y offset of an item's row from the content start edge: negative for top-down
        /// content and positive when reversed. Rows of 120, row 5 and top padding 20 give -620.
        /// </summary>
        public override float GetDataPosition(int index)
        {
            if (_isLayoutGroup)
            {
                var row = index / _columns;
                if (_isExpandable)
                {
                    if (isContentReverseArranged)
                    {
                        return _rowFirstPaddings[row];
                    }
                    return -_rowFirstPaddings[row];
                }
                else
                {
                    if (isContentReverseArranged)
                    {
                        return _rowHeight * row + _contentOriginBottomPadding;
                    }
                    return -_rowHeight * row - _contentOriginTopPadding;
                }
                
            }
            else
            {
                if (IsGrid)
                {
                    return -_cellHeight * (index / _columns);
                }
                return - _cellHeight * index;
            }
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(_recyclableViewBounds.min - new Vector3(2000,0), _recyclableViewBounds.min + new Vector3(2000, 0));
            Gizmos.color = Color.red;
            Gizmos.DrawLine(_recyclableViewBounds.max - new Vector3(2000, 0), _recyclableViewBounds.max + new Vector3(2000, 0));
        }
        #endregion
    }
}
