using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.SyncUiObj
{
    // Vertical scroll list that creates only the slots that fit in the viewport (plus a few) and
    // reuses them for the other items while scrolling. The items' data come from the data provider.
    public class UGUIVerticalPoolScrollHelper : MonoBehaviour
    {
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RectTransform content;
        [SerializeField] private IUGUIPoolScrollHelperDataProvider dataProvider;
        [SerializeField] private float itemHeight = 60f;
        [SerializeField] private float spacing = 0f;
        [SerializeField] private int visibleItemCount = 8;
        [SerializeField] private int extraSlotCount = 2;

        /// <summary>
        /// Slot i always shows item firstItemIndex + i.
        /// </summary>
        private List<IUGUIPoolScrollItemController> slots = new List<IUGUIPoolScrollItemController>();
        private int itemCount = 0;
        /// <summary>
        /// -1 never equals a clamped first index, so the next refresh always runs.
        /// </summary>
        private int firstItemIndex = -1;

        public int ItemCount { get { return itemCount; } }

        /// <summary>
        /// Listening only while enabled: a disabled list ignores scrolling, and re-enabling adds
        /// the listener once.
        /// </summary>
        private void OnEnable()
        {
            if (scrollRect != null)
            {
                scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
            }
        }

        private void OnDisable()
        {
            if (scrollRect != null)
            {
                scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
            }
        }

        // Removes all slots and empties the list.
        public void InitPool()
        {
            foreach (IUGUIPoolScrollItemController slot in slots)
            {
                if (slot != null)
                {
                    // Destroy runs at the end of the frame, but the list forgets the slots at
                    // once.
                    Destroy(slot.gameObject);
                }
            }
            slots.Clear();
            itemCount = 0;
            firstItemIndex = -1;
            SetContentHeight(0);
        }

        // Creates the slots from the item prefab and shows the first items of a list of inItemCount items.
        public void GenerateList(GameObject inItemPrefab, int inItemCount)
        {
            // Old slots go first, even when the arguments are rejected, which leaves an empty
            // list.
            InitPool();
            if (inItemPrefab == null || inItemCount <= 0)
            {
                return;
            }

            itemCount = inItemCount;
            SetContentHeight(itemCount);

            Transform tempParent = content != null ? content : transform;
            // Example: 8 visible + 2 extra gives 10 slots for 100 items, but only 3 slots for 3
            // items.
            int tempSlotCount = Mathf.Min(itemCount, visibleItemCount + extraSlotCount);
            for (int i = 0; i < tempSlotCount; i++)
            {
                GameObject tempObj = Instantiate(inItemPrefab, tempParent);
                // Made active even if the prefab is saved inactive.
                tempObj.SetActive(true);
                IUGUIPoolScrollItemController tempSlot = tempObj.GetComponent<IUGUIPoolScrollItemController>();
                if (tempSlot == null)
                {
                    Debug.LogError("[UGUIVerticalPoolScrollHelper][GenerateList] Item prefab has no IUGUIPoolScrollItemController.");
                    Destroy(tempObj);
                    // A slot without the controller is skipped, so there may be fewer slots than
                    // planned.
                    continue;
                }
                tempSlot.SetDataProvider(dataProvider);
                slots.Add(tempSlot);
            }

            // Forced, so the first items are drawn even though the first index starts at 0.
            RefreshSlots(0, true);
        }

        public void SetItemChecked(int inItemIndex)
        {
            SetItemCheckState(inItemIndex, true);
        }

        public void SetItemUnchecked(int inItemIndex)
        {
            SetItemCheckState(inItemIndex, false);
        }

        private void SetItemCheckState(int inItemIndex, bool inChecked)
        {
            if (inItemIndex < 0 || inItemIndex >= itemCount)
            {
                return;
            }

            foreach (IUGUIPoolScrollItemController slot in slots)
            {
                // A slot showing the item is updated directly.
                if (slot != null && slot.ItemData != null && slot.ItemData.ItemIndex == inItemIndex)
                {
                    slot.SetChecked(inChecked);
                    return;
                }
            }

            // Not shown now: keep the state in the data so the slot shows it when it scrolls in.
            if (dataProvider != null)
            {
                IUGUIPoolScrollItemData tempData = dataProvider.GetItemData(inItemIndex);
                if (tempData != null)
                {
                    tempData.IsChecked = inChecked;
                }
            }
        }

        private void OnScrollValueChanged(Vector2 inPos)
        {
            if (content == null || itemCount == 0)
            {
                return;
            }

            float tempStep = itemHeight + spacing;
            // Example: itemHeight 60, spacing 0, anchored y 250 gives first item 4.
            int tempFirst = tempStep > 0 ? Mathf.FloorToInt(content.anchoredPosition.y / tempStep) : 0;
            RefreshSlots(tempFirst, false);
        }

        private void RefreshSlots(int inFirstItemIndex, bool inForce)
        {
            // The last slot stays on the last item: 100 items and 10 slots let the first index go
            // no higher than 90; pulling past the top gives 0.
            int tempFirst = Mathf.Clamp(inFirstItemIndex, 0, Mathf.Max(0, itemCount - slots.Count));
            // Scrolling within one row changes nothing, so the slots are left alone.
            if (!inForce && tempFirst == firstItemIndex)
            {
                return;
            }
            firstItemIndex = tempFirst;

            for (int i = 0; i < slots.Count; i++)
            {
                IUGUIPoolScrollItemController tempSlot = slots[i];
                int tempItemIndex = firstItemIndex + i;
                if (tempItemIndex >= itemCount)
                {
                    tempSlot.gameObject.SetActive(false);
                    continue;
                }

                tempSlot.gameObject.SetActive(true);
                RectTransform tempRect = tempSlot.transform as RectTransform;
                if (tempRect != null)
                {
                    // Rows go down from the top: item 3 with step 60 sits at y = -180.
                    tempRect.anchoredPosition = new Vector2(tempRect.anchoredPosition.x, -tempItemIndex * (itemHeight + spacing));
                }

                if (dataProvider != null)
                {
                    tempSlot.SetItemData(dataProvider.GetItemData(tempItemIndex));
                    // Called after the slot has its new data.
                    dataProvider.OnItemShift(i, tempItemIndex);
                }
            }
        }

        private void SetContentHeight(int inItemCount)
        {
            if (content == null)
            {
                return;
            }
            // n items have n - 1 gaps: 10 items of 60 with spacing 4 give 636.
            float tempHeight = inItemCount > 0 ? inItemCount * itemHeight + (inItemCount - 1) * spacing : 0f;
            content.sizeDelta = new Vector2(content.sizeDelta.x, tempHeight);
        }
    }
}
