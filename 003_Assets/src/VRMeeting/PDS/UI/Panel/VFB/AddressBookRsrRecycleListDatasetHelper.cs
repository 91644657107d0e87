/*
 * Supplies the notes of one chat to a recyclable scroll list and binds each reused cell to the
 * note at its index. One index at a time can be highlighted until a deadline measured in
 * Time.realtimeSinceStartup. Cells move between indices as the list scrolls, so the class
 * remembers which cell last showed the highlighted index and which index that cell holds now. That
 * lets SetHighLightedItem clear or refresh the highlight at once, without waiting for the next
 * bind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PolyAndCode.UI;
using FriendGraph.Business;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookRsrRecycleListDatasetHelper : MonoBehaviour, IRecyclableScrollRectDataSource
    {
        public Action<IBusinessNote> selectedCallback;

        private List<IBusinessNote> dataset = new List<IBusinessNote>();

        /// <summary>
        /// The index the remembered cell is currently bound to; it can differ from highLightedIndex
        /// after the cell is reused.
        /// </summary>
        private int highLightedItemIndex = -1;
        /// <summary>
        /// The index to highlight; -1 means none has been requested yet.
        /// </summary>
        private int highLightedIndex = -1;
        /// <summary>
        /// Absolute realtimeSinceStartup value after which the highlight is no longer passed to
        /// cells.
        /// </summary>
        private float highLightedTime = -1.0f;
        private AddressBookRsrRecycleListItemHelper highLightedItem;
        private const float HIGHLIGHT_DURATION = 3.0f;

        private IBusinessChat currentChat;

        public IBusinessChat CurrentChat
        {
            get { return currentChat; }
        }

        public int GetItemCount()
        {
            return dataset.Count;
        }

        public void SetCell(ICell cell, int index)
        {
            var item = cell as AddressBookRsrRecycleListItemHelper;
            if (item)
            {
                // -1 tells the cell not to highlight.
                float highlightTime = -1.0f;
                if (highLightedIndex == index)
                {
                    // Example: SetHighLightedItem(5) at time 10 sets the deadline to 13. A cell
                    // bound to index 5 at time 11 receives 13; one bound at time 14 receives -1
                    // but is still remembered as the highlighted cell.
                    if (Time.realtimeSinceStartup < highLightedTime)
                    {
                        highlightTime = highLightedTime;
                    }

                    highLightedItem = item;
                    highLightedItemIndex = index;
                }
                else if (highLightedItem == item)
                {
                    highLightedItemIndex = index;
                }

                // dataset[index] throws ArgumentOutOfRangeException if the list reports more items
                // than the dataset holds.
                item.ConfigureCell(currentChat, dataset[index], highlightTime, selectedCallback);
            }
        }

        public void ClearList(IBusinessChat chat)
        {
            Debug.Log("[AddressBookRsrRecycleListDatasetHelper::UpdateList] ");
            currentChat = chat;
            // A new empty list replaces the old one; the highlight index and deadline stay as they
            // were, and only the remembered cell is dropped.
            dataset = new List<IBusinessNote>();
            highLightedItem = null;
        }

        public void UpdateList(IBusinessChat chat, List<IBusinessNote> listItems)
        {
            Debug.Log(String.Format("[AddressBookRsrRecycleListDatasetHelper::UpdateList] IBusinessNote={0}", listItems.Count));
            currentChat = chat;
            // The caller's list is kept by reference, so later changes to it show up in the scroll
            // list.
            dataset = listItems;
            highLightedItem = null;
        }

        public void UpdateList(IBusinessChat chat, IBusinessNote listItem)
        {
            Debug.Log(String.Format("[AddressBookRsrRecycleListDatasetHelper::UpdateList] IBusinessNote=listItems"));
            currentChat = chat;
            // Each existing note moves up one index; the stored highlight indices keep their
            // numbers.
            dataset.Insert(0, listItem);
        }

        public void SetHighLightedItem(int index, bool ignoreAlreadyHighLighted = false)
        {
            // Switching to a different index redraws the remembered cell without highlight only if
            // it still shows the old index, then forgets that cell.
            if (highLightedIndex >= 0 && highLightedIndex != index)
            {
                if (highLightedItem != null && highLightedItemIndex == highLightedIndex)
                {
                    highLightedItem.ConfigureCell(currentChat, dataset[highLightedIndex], -1.0f, selectedCallback);
                }

                highLightedItem = null;
            }

            highLightedIndex = index;

            // With no known cell, only the deadline is set; SetCell applies it when some cell is
            // bound to this index.
            if (highLightedItem == null)
            {
                // Set highlight action for the next render.
                highLightedTime = Time.realtimeSinceStartup + HIGHLIGHT_DURATION;
            }
            else if (ignoreAlreadyHighLighted == false)
            {
                // Set highlight action for the next render and update current item as well.
                highLightedTime = Time.realtimeSinceStartup + HIGHLIGHT_DURATION;
                // When ignoreAlreadyHighLighted is true and the same cell is still known, neither
                // the deadline nor the cell changes; otherwise the known cell is redrawn at once
                // if it shows this index.
                if (highLightedItemIndex == index)
                {
                    highLightedItem.ConfigureCell(currentChat, dataset[index], highLightedTime, selectedCallback);
                }
            }
        }
    }
}
