/*
 * Base for a virtualized scroll list that keeps item objects only for entries inside the viewport.
 * Each entry is measured with a hidden instance of the prefab, its extent along the scroll axis is
 * stored, and cumulative start–end ranges with spacing between them give every entry's offset and
 * the content length. On each scroll change the visible window in content units is computed,
 * mapped to an index range by binary search, and indices without an object get one, reused from an
 * index outside the window or newly instantiated, then positioned and filled. AddData and Clear
 * run the one-time CheckInit before measuring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VRMeeting.ScrollList
{
    public static class ScrollDirectionExtensions
    {
        public static bool IsVertical(this ScrollDirection direction)
        {
            return direction == ScrollDirection.TopToBottom || direction == ScrollDirection.BottomToTop;
        }
    }

    public abstract class ListManager<T> : MonoBehaviour
    {
        /// <summary>
        /// Each direction anchors items at the middle of the edge where the list starts, with a
        /// matching pivot, so an item's anchoredPosition along the axis is simply its offset from
        /// that edge.
        /// </summary>
        private static readonly Vector2 TopAnchorMin = new Vector2(0.5f, 1f);
        private static readonly Vector2 TopAnchorMax = new Vector2(0.5f, 1f);
        private static readonly Vector2 TopPivot = new Vector2(0.5f, 1f);

        private static readonly Vector2 BottomAnchorMin = new Vector2(0.5f, 0f);
        private static readonly Vector2 BottomAnchorMax = new Vector2(0.5f, 0f);
        private static readonly Vector2 BottomPivot = new Vector2(0.5f, 0f);

        private static readonly Vector2 LeftAnchorMin = new Vector2(0f, 0.5f);
        private static readonly Vector2 LeftAnchorMax = new Vector2(0f, 0.5f);
        private static readonly Vector2 LeftPivot = new Vector2(0f, 0.5f);

        private static readonly Vector2 RightAnchorMin = new Vector2(1f, 0.5f);
        private static readonly Vector2 RightAnchorMax = new Vector2(1f, 0.5f);
        private static readonly Vector2 RightPivot = new Vector2(1f, 0.5f);

        [SerializeField]
        protected ScrollRect scrollRect;

        [SerializeField]
        private GameObject prefab;

        [SerializeField]
        private float spacing = 5f;

        [SerializeField]
        private ScrollDirection scrollDirection;

        /// <summary>
        /// These three lists are parallel by index: itemSizes holds only the extent along the
        /// scroll axis, and itemRanges holds each entry's start and end offset from the list's
        /// start edge.
        /// </summary>
        protected readonly List<T> itemDatas = new List<T>();
        private readonly List<float> itemSizes = new List<float>();
        private readonly List<Range<float>> itemRanges = new List<Range<float>>();
        /// <summary>
        /// Maps a data index to the instance currently displaying it; instances whose key falls
        /// outside the visible window are taken for reuse.
        /// </summary>
        private readonly Dictionary<int, ListItem<T>> listItems = new Dictionary<int, ListItem<T>>();

        private RectTransform viewportRect;
        private RectTransform contentRect;

        /// <summary>
        /// Hidden instance of the prefab used only to measure entries, never shown in the list.
        /// </summary>
        private GameObject calculatorGameObject;
        private ListItem<T> calculatorCustomListItem;
        private RectTransform calculatorRectTransform;

        private bool isInit;
        /// <summary>
        /// Last visible index window; -1 to -1 means nothing visible, and an unchanged window lets
        /// scroll handling return early.
        /// </summary>
        private readonly Range<int> currentShowingIndexRange = new Range<int>(-1, -1);

        public int Size => itemDatas.Count;

        /// <summary>
        /// Empties all data, shrinks the content to zero length and destroys every displayed
        /// instance; resetting the window makes the next scroll event rebuild from scratch.
        /// </summary>
        public void Clear()
        {
            CheckInit();
            itemDatas.Clear();
            itemSizes.Clear();
            itemRanges.Clear();
            UpdateContentSize();

            foreach (ListItem<T> listItem in listItems.Values)
            {
                if (listItem != null && listItem.gameObject != null)
                {
                    Destroy(listItem.gameObject);
                }
            }
            listItems.Clear();
            currentShowingIndexRange.Start = -1;
            currentShowingIndexRange.End = -1;
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Changing one size shifts every later offset, so ranges
        /// are recomputed from index onward; e.g. sizes 40 and 60 with spacing 5 give ranges 0–40
        /// and 45–105, and if the first grows to 50 the second moves to 55–115. The scroll handler
        /// then runs to fill any newly visible entries.
        /// </summary>
        public void UpdateData(int index, T data)
        {
            if (index < 0 || index >= itemDatas.Count)
            {
                return;
            }

            itemDatas[index] = data;
            Vector2 itemSize = CalculateItemSize(data);
            itemSizes[index] = scrollDirection.IsVertical() ? itemSize.y : itemSize.x;
            UpdateItemRanges(itemRanges, itemSizes, spacing, index);
            UpdateContentSize();
            RefreshItemsFromIndex(index);

            OnScrollValueChanged(scrollRect.normalizedPosition);
        }

        public int AddData(T data)
        {
            CheckInit();
            // The new entry's index is the count before adding; it is returned to the caller.
            int addenIndex = itemDatas.Count;

            itemDatas.Add(data);
            Vector2 itemSize = CalculateItemSize(data);
            itemSizes.Add(scrollDirection.IsVertical() ? itemSize.y : itemSize.x);
            // Passing the last index makes UpdateItemRanges append just one range after the
            // previous end plus spacing; with an empty list the index is 0 and the ranges are
            // rebuilt.
            UpdateItemRanges(itemRanges, itemSizes, spacing, itemDatas.Count - 1);

            UpdateContentSize();
            RefreshItemsFromIndex(addenIndex);

            // Invoked directly so the visible window is recomputed against the new ranges and
            // content size.
            OnScrollValueChanged(scrollRect.normalizedPosition);

            return addenIndex;
        }

        /// <summary>
        /// Re-measures the entries at the given indexes from their current data, skipping invalid
        /// ones, then recomputes ranges once from the smallest valid index.
        /// </summary>
        protected void RefreshDatas(IReadOnlyList<int> indexes)
        {
            if (indexes == null || indexes.Count <= 0)
            {
                return;
            }

            // int.MaxValue stays as a marker that no listed index was valid.
            var minIndex = int.MaxValue;
            for (var i = 0; i < indexes.Count; i++)
            {
                var index = indexes[i];
                // skip invalid index
                if (index < 0 || index >= itemDatas.Count)
                {
                    continue;
                }

                var data = itemDatas[index];
                var itemSize = CalculateItemSize(data);
                itemSizes[index] = scrollDirection.IsVertical() ? itemSize.y : itemSize.x;
                minIndex = Mathf.Min(minIndex, index);
            }

            // no need to update content size
            if (minIndex == int.MaxValue)
            {
                return;
            }

            UpdateItemRanges(itemRanges, itemSizes, spacing, minIndex);
            UpdateContentSize();
            RefreshItemsFromIndex(minIndex);
        }

        /// <summary>
        /// One-time lazy setup: caches the viewport and content rects, subscribes to scroll changes
        /// and builds the inactive measuring instance.
        /// </summary>
        private void CheckInit()
        {
            if (isInit)
            {
                return;
            }
            isInit = true;

            viewportRect = scrollRect.viewport;
            contentRect = scrollRect.content;
            scrollRect.onValueChanged.AddListener(OnScrollValueChanged);

            calculatorGameObject = Instantiate(prefab);
            calculatorCustomListItem = calculatorGameObject.GetComponent<ListItem<T>>();
            calculatorRectTransform = calculatorGameObject.GetComponent<RectTransform>();
            calculatorGameObject.SetActive(false);
        }

        private void OnScrollValueChanged(Vector2 scrollPosition)
        {
            if (scrollDirection.IsVertical())
            {
                OnScrollPositionChanged(scrollPosition.y);
            }
            else
            {
                OnScrollPositionChanged(scrollPosition.x);
            }
        }

        private void OnScrollPositionChanged(float pos)
        {
            // Position is clamped to 0–1 before being turned into a window in content units.
            Range<float> startEnd = CalculateScrollStartEnd(Mathf.Clamp01(pos));

            // calculate indexes
            Range<int> indexes = FindItemsInSizeRange(itemRanges, startEnd.Start, startEnd.End);
            if (indexes == null)
            {
                currentShowingIndexRange.Start = -1;
                currentShowingIndexRange.End = -1;
                return;
            }

            if (currentShowingIndexRange.Start == indexes.Start && currentShowingIndexRange.End == indexes.End)
            {
                return;
            }
            currentShowingIndexRange.Start = indexes.Start;
            currentShowingIndexRange.End = indexes.End;

            // Except is lazy over listItems.Keys, so the result is copied to a list first;
            // InstantiateOrReuseListItem changes listItems while these indices are walked.
            HashSet<int> showingIds = new HashSet<int>(Enumerable.Range(indexes.Start, indexes.End - indexes.Start + 1));
            foreach (int addId in showingIds.Except(listItems.Keys).ToList())
            {
                InstantiateOrReuseListItem(showingIds, addId);
                UpdateItemPositionAndContent(addId);
            }
        }

        /// <summary>
        /// Activates the measuring instance, fills it with the data (flag true here, false when
        /// displaying), forces an immediate layout rebuild so sizeDelta reflects the content now,
        /// then hides it again. Both axes are returned; callers keep the one on the scroll axis.
        /// </summary>
        private Vector2 CalculateItemSize(T data)
        {
            calculatorGameObject.SetActive(true);
            calculatorCustomListItem.UpdateContent(data, true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(calculatorRectTransform);
            calculatorGameObject.SetActive(false);
            return calculatorRectTransform.sizeDelta;
        }

        private void UpdateContentSize()
        {
            // Content length is the end of the last range, i.e. all sizes plus spacing between
            // items with none after the last: sizes 40 and 60 with spacing 5 give 105. The
            // cross-axis size is left unchanged.
            float size = 0;
            if (itemRanges.Count > 0)
            {
                size = itemRanges[itemRanges.Count - 1].End;
            }

            if (scrollDirection.IsVertical())
            {
                contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, size);

            }
            else
            {
                contentRect.sizeDelta = new Vector2(size, contentRect.sizeDelta.y);
            }
        }

        /// <summary>
        /// Turns a normalized scroll position into the visible window measured from the list's
        /// start edge. Content no longer than the viewport gives the window from 0 to the viewport
        /// length.
        /// </summary>
        private Range<float> CalculateScrollStartEnd(float pos)
        {
            bool isVertical = scrollDirection.IsVertical();

            float contentEdgeDis =
                isVertical ?
                contentRect.rect.height
                :
                contentRect.rect.width;

            float viewPortEdgeDis =
                isVertical ?
                viewportRect.rect.height
                :
                viewportRect.rect.width;

            if (contentEdgeDis <= viewPortEdgeDis)
            {
                return new Range<float>(0, viewPortEdgeDis);
            }

            float scrollableDis = contentEdgeDis - viewPortEdgeDis;

            // ScrollRect's normalized y is 1 at the top and normalized x is 0 at the left, so
            // top-down and right-to-left lists invert pos. Example: content 1000, viewport 300
            // gives 700 scrollable; TopToBottom at pos 0.25 gives start 525 and end 825.
            float st =
                scrollDirection switch
                {
                    ScrollDirection.TopToBottom => scrollableDis * (1 - pos),
                    ScrollDirection.BottomToTop => scrollableDis * pos,
                    ScrollDirection.LeftToRight => scrollableDis * pos,
                    ScrollDirection.RightToLeft => scrollableDis * (1 - pos),
                    _ => throw new ArgumentException("Invalid scrollDirection")
                };

            float en = st + viewPortEdgeDis;

            return new Range<float>(st, en);
        }

        /// <summary>
        /// Takes the first instance whose key is outside the showing set and re-keys it to addId;
        /// the loop breaks right after changing the dictionary, so enumeration does not continue
        /// over it.
        /// </summary>
        private void InstantiateOrReuseListItem(HashSet<int> showingIds, int addId)
        {
            ListItem<T> listItem = null;

            // reuse unused list items
            foreach (var pair in listItems)
            {
                if (!showingIds.Contains(pair.Key))
                {
                    listItem = pair.Value;
                    listItems.Remove(pair.Key);
                    listItems[addId] = listItem;
                    break;
                }
            }

            // if no hide item exist, instantiate new one
            if (listItem == null)
            {
                // New instances are parented to the content and their local transform reset so
                // they sit in content space at unit scale before positioning.
                var instantiated = Instantiate(prefab);
                instantiated.transform.SetParent(contentRect.transform);
                instantiated.transform.localScale = Vector3.one;
                instantiated.transform.localPosition = Vector3.zero;
                instantiated.transform.localRotation = Quaternion.identity;

                listItem = instantiated.GetComponent<ListItem<T>>();
                listItems[addId] = listItem;
            }
        }

        /// <summary>
        /// Does nothing when the index has no instance. For an index outside the data the instance
        /// is hidden and re-keyed under the negated index; otherwise it is filled and placed.
        /// </summary>
        private void UpdateItemPositionAndContent(int targetId)
        {
            if (!listItems.ContainsKey(targetId))
            {
                return;
            }

            ListItem<T> listItem = listItems[targetId];
            if (targetId < 0 || targetId >= itemDatas.Count)
            {
                listItem.gameObject.SetActive(false);
                listItems[-targetId] = listItem;
                listItems.Remove(targetId);
                return;
            }

            listItem.UpdateContent(itemDatas[targetId], false);

            RectTransform itemRectTransform = listItem.transform as RectTransform;
            if (itemRectTransform == null)
            {
                return;
            }

            listItem.gameObject.SetActive(true);
            // Items sit at their range start from the start edge; top-down and right-to-left
            // negate it because anchoredPosition grows up and right, so a TopToBottom item
            // starting at 45 gets anchoredPosition (0, -45).
            float pos = itemRanges[targetId].Start;

            switch (scrollDirection)
            {
                case ScrollDirection.TopToBottom:
                    itemRectTransform.anchorMin = TopAnchorMin;
                    itemRectTransform.anchorMax = TopAnchorMax;
                    itemRectTransform.pivot = TopPivot;
                    itemRectTransform.anchoredPosition = new Vector2(0f, -pos);
                    break;

                case ScrollDirection.BottomToTop:
                    itemRectTransform.anchorMin = BottomAnchorMin;
                    itemRectTransform.anchorMax = BottomAnchorMax;
                    itemRectTransform.pivot = BottomPivot;
                    itemRectTransform.anchoredPosition = new Vector2(0f, pos);
                    break;

                case ScrollDirection.LeftToRight:
                    itemRectTransform.anchorMin = LeftAnchorMin;
                    itemRectTransform.anchorMax = LeftAnchorMax;
                    itemRectTransform.pivot = LeftPivot;
                    itemRectTransform.anchoredPosition = new Vector2(pos, 0f);
                    break;

                case ScrollDirection.RightToLeft:
                    itemRectTransform.anchorMin = RightAnchorMin;
                    itemRectTransform.anchorMax = RightAnchorMax;
                    itemRectTransform.pivot = RightPivot;
                    itemRectTransform.anchoredPosition = new Vector2(-pos, 0f);
                    break;
            }
        }

        /// <summary>
        /// Refills and repositions every displayed instance at or after targetId, since only ranges
        /// from that index onward can have moved.
        /// </summary>
        private void RefreshItemsFromIndex(int targetId)
        {
            foreach (int addId in listItems.Keys)
            {
                if (addId >= targetId)
                {
                    UpdateItemPositionAndContent(addId);
                }
            }
        }

        /// <summary>
        /// Recomputes ranges from changedIndex to the end, adjusting existing Range objects in
        /// place and appending new ones, then trims any surplus beyond sizes. Index 0 clears
        /// everything first; a later index needs ranges up to changedIndex - 1 already valid, since
        /// it starts from that range's end plus space.
        /// </summary>
        private static void UpdateItemRanges(List<Range<float>> itemRanges, List<float> sizes, float space, int changedIndex = 0)
        {
            if (changedIndex == 0)
            {
                itemRanges.Clear();
            }

            float st = changedIndex > 0 ? itemRanges[changedIndex - 1].End + space : 0;

            for (int i = changedIndex; i < sizes.Count; i++)
            {
                if (i < itemRanges.Count)
                {
                    itemRanges[i].Start = st;
                    itemRanges[i].End = st + sizes[i];
                }
                else
                {
                    itemRanges.Add(new Range<float>(st, st + sizes[i]));
                }

                st += sizes[i] + space;
            }

            // remove not used range (backward)
            while (itemRanges.Count > sizes.Count)
            {
                itemRanges.RemoveAt(itemRanges.Count - 1);
            }
        }

        /// <summary>
        /// Ranges are cumulative and so sorted, letting a binary search find the first one whose
        /// end reaches startSize; null means no entry ends at or after the window start. A forward
        /// scan then stops at the first start beyond endSize. Example: ranges 0–40, 45–105, 110–150
        /// with window 50–100 give start 1 (40 &lt; 50, 105 &gt;= 50) and end 1, because 110 &gt;
        /// 100.
        /// </summary>
        private static Range<int> FindItemsInSizeRange(List<Range<float>> itemRanges, float startSize, float endSize)
        {
            // find start index
            int startIndex = -1;
            int l = 0, r = itemRanges.Count - 1;
            while (l <= r)
            {
                int mid = l + ((r - l) / 2);
                if (itemRanges[mid].End >= startSize)
                {
                    startIndex = mid;
                    r = mid - 1;
                }
                else
                {
                    l = mid + 1;
                }
            }

            if (startIndex < 0)
            {
                return null;
            }

            // from startIndex search endIndex
            int endIndex = -1;
            for (int i = startIndex; i < itemRanges.Count; i++)
            {
                if (itemRanges[i].Start > endSize)
                {
                    endIndex = i - 1;
                    break;
                }
            }

            // all remain is listed
            if (endIndex == -1)
            {
                endIndex = itemRanges.Count - 1;
            }

            return new Range<int>(startIndex, endIndex);
        }
    }

    /// <summary>
    /// Mutable start–end pair, so ranges can be adjusted in place and the readonly
    /// currentShowingIndexRange field can still change its values.
    /// </summary>
    public class Range<T>
    {
        public T Start { get; set; }
        public T End { get; set; }

        public Range(T start, T end)
        {
            Start = start;
            End = end;
        }
    }
}
