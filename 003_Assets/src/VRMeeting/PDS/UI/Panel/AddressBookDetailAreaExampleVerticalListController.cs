/*
 * Fills the address book detail area's vertical example list from a selected grid item. Selecting
 * a grid item stores it, hides and empties the list, then rebuilds it. The grid item's id becomes
 * the number of placeholder list items. Those items go either to a recyclable scroll rect through
 * its dataset helper or to a coroutine that adds one view row per item. The selected item, the
 * item list and the running coroutine are fields shared across these calls, and selecting a row
 * only logs its id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PolyAndCode.UI;
using UnityEngine;
using Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Example;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookDetailAreaExampleVerticalListController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;

        /// <summary>
        /// Rebuilt on each selection. CleanExampleVerticalList must empty it before
        /// CreateFakeListItems appends, or the old items stay in the list.
        /// </summary>
        private List<ExampleListItem> exampleVerticalListItems = new List<ExampleListItem>();

        /// <summary>
        /// Kept so that a new build can stop the previous coroutine before starting its own.
        /// </summary>
        private IEnumerator generateExampleVerticalListItemsCoroutine;

        private ExampleGridItem currentSelectedExampleGridItem;
        private int FAKE_GRID_ITEM_COUNT = 120;

        void Awake()
        {
            ;
        }

        // Use this for initialization
        void Start()
        {
            ;
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }


        void OnDestroy()
        {
            ;
        }

        /// <summary>
        /// Order matters: cleaning first hides the list and removes the old items and rows, so the
        /// following enable builds from an empty list.
        /// </summary>
        public void SetSelectedExampleGridItem(ExampleGridItem exampleGridItem)
        {
            currentSelectedExampleGridItem = exampleGridItem;

            CleanExampleVerticalList();
            EnableExampleVerticalList();
        }

        /// <summary>
        /// Adds one item per unit of the grid item's id, with ids 0 to n-1. For id 3 the list gets
        /// items 0, 1 and 2, and an id of zero or below adds nothing.
        /// </summary>
        private void CreateFakeListItems(ExampleGridItem item)
        {
            int n = item.GetId();
            for (int i = 0; i < n; i++)
            {
                ExampleListItem ExampleListItem = new ExampleListItem();
                ExampleListItem.SetId(i);
                exampleVerticalListItems.Add(ExampleListItem);
            }
        }

        /// <summary>
        /// Always resizes and shows the list, but builds rows only once a grid item has been
        /// selected.
        /// </summary>
        public void EnableExampleVerticalList()
        {
            void OnComplete()
            {
                Debug.Log("AddressBookDetailAreaExampleVerticalListController:EnableExampleVerticalList  OnComplete");

            };

            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
            addressBookDetailAreaView.ShowExampleVerticalList(true);
            if (currentSelectedExampleGridItem != null)
            {
                CreateFakeListItems(currentSelectedExampleGridItem);
                GenerateExampleListItems(this.exampleVerticalListItems, OnComplete);
            }
        }

        public void CleanExampleVerticalList()
        {
            addressBookDetailAreaView.ShowExampleVerticalList(false);
            this.exampleVerticalListItems.Clear();
            addressBookDetailAreaView.CleanExampleListContentView();
        }

        private void GenerateExampleListItems(List<ExampleListItem> ExampleListItems, Action completedCallback)
        {
            // The view decides which of the two ways is used to display the items.
            if (addressBookDetailAreaView.IsRecycleScrollRect())
            {
                AddressBookExampleRecycleListDatasetHelper recycleListHelper = addressBookDetailAreaView.GetRecycleDatasetHelper();
                RecyclableScrollRect recycleScrollRect = addressBookDetailAreaView.GetRecycleScrollRect();

                recycleListHelper.UpdateList(ExampleListItems);
                // Rows selected in the recycled list report back to the same handler as
                // coroutine-built rows.
                recycleListHelper.selectedCallback = OnExampleListItemSelected;

                // The recyclable scroll rect is set up once with Initialize; later builds reuse it
                // through ReloadData.
                if (recycleScrollRect.IsInitialized)
                {
                    recycleScrollRect.ReloadData(recycleListHelper, completedCallback);
                }
                else
                {
                    recycleScrollRect.Initialize(recycleListHelper, completedCallback);
                }
            }
            else
            {
                // Stops a build that is still running, so rows from two selections are not added
                // together.
                if (generateExampleVerticalListItemsCoroutine != null)
                {
                    StopCoroutine(generateExampleVerticalListItemsCoroutine);
                }
                this.generateExampleVerticalListItemsCoroutine = DoGenerateExampleListItemsCoroutine(exampleVerticalListItems, completedCallback);
                StartCoroutine(this.generateExampleVerticalListItemsCoroutine);
            }
        }

        /// <summary>
        /// No yield happens inside the loop, so all rows are added in the frame the coroutine
        /// starts. The callback runs before the single yield at the end.
        /// </summary>
        private IEnumerator DoGenerateExampleListItemsCoroutine(List<ExampleListItem> ExampleListItems, Action completedCallback)
        {
            foreach (ExampleListItem aExampleListItem in ExampleListItems)
            {
                GameObject addressBookExampleListItemObject = addressBookDetailAreaView.addExampleVerticalListItem(aExampleListItem.GetId().ToString());
                if (addressBookExampleListItemObject != null)
                {
                    AddressBookExampleListItemController item = addressBookExampleListItemObject.GetComponent<AddressBookExampleListItemController>();
                    if (item != null)
                    {
                        item.selectedCallback = OnExampleListItemSelected;
                        item.SetItemInfo(aExampleListItem);
                    }
                }
            }
            completedCallback?.Invoke();
            yield return null;
        }

        private void OnExampleListItemSelected(ExampleListItem item)
        {
            Debug.Log(string.Format("[AddressBookDetailAreaExampleVerticalListController][OnExampleListItemSelected] Select item {0}", item.GetId()));
        }

    }
}
