using System;
using System.Collections.Generic;
using UnityEngine;
using PolyAndCode.UI;
using Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Data source of the recyclable example vertical list: fills each cell with its example list item.
    /// </summary>
    public class AddressBookExampleRecycleListDatasetHelper : MonoBehaviour, IRecyclableScrollRectDataSource
    {
        public Action<ExampleListItem> selectedCallback;

        private List<ExampleListItem> dataset = new List<ExampleListItem>();

        public int GetItemCount()
        {
            return dataset.Count;
        }

        /// <summary>
        /// Cells of another type, or indices outside the dataset, are left untouched. The callback
        /// is assigned again on every call because cells are reused for different rows.
        /// </summary>
        public void SetCell(ICell cell, int index)
        {
            var item = cell as AddressBookExampleListItemController;
            if (item != null && index >= 0 && index < dataset.Count)
            {
                item.selectedCallback = selectedCallback;
                item.SetItemInfo(dataset[index]);
            }
        }

        public void UpdateList(List<ExampleListItem> listItems)
        {
            Debug.Log(String.Format("[AddressBookExampleRecycleListDatasetHelper::UpdateList] count={0}", listItems != null ? listItems.Count : 0));
            // Null is stored as an empty list, so GetItemCount returns 0. The caller's list is
            // kept by reference.
            dataset = listItems ?? new List<ExampleListItem>();
        }
    }
}
