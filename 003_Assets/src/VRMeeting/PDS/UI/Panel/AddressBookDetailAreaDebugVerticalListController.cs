/*
 * Builds a debug vertical list in the address-book detail area from a selected debug grid item.
 * Selecting an item clears the view and the cached entries, then creates one entry for each index
 * from zero up to the item's id and hands each to a row controller in the view. SetDebugGridItem
 * is the entry point, and it runs CleanDebugVerticalList before EnableDebugVerticalList so the
 * cached list holds only the new entries. Each row's selection callback leads back into
 * SetDebugGridItem, so choosing a row rebuilds the list for that row. A stored coroutine handle
 * lets each new generation pass stop the previous one first.
 */
using Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Debug;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookDetailAreaDebugVerticalListController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;
        /// <summary>
        /// Cached entries: CreateFakeListItems appends to this list, CleanDebugVerticalList empties
        /// it, and the generation coroutine reads from it.
        /// </summary>
        private List<DebugListItem> debugVerticalListItems = new List<DebugListItem>();
        private int FAKE_GRID_ITEM_COUNT = 120;
        /// <summary>
        /// Handle of the latest generation coroutine, kept so GenerateDebugListItems can stop it
        /// before starting another pass.
        /// </summary>
        private IEnumerator generateDebugVerticalListItemsCoroutine = null;
        /// <summary>
        /// Last selected grid item. EnableDebugVerticalList only builds entries while this is
        /// non-null.
        /// </summary>
        private DebugGridItem currentSelectedDebugGridItem = null;
        private void Awake()
        {
        }

        void Start()
        {

        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        private void OnDestroy()
        {
        }

        public void SetDebugGridItem(DebugGridItem debugGridItem)
        {
            // Cleaning must come before enabling: CreateFakeListItems only appends, so without the
            // Clear in CleanDebugVerticalList old entries would pile up with the new ones.
            currentSelectedDebugGridItem = debugGridItem;
            CleanDebugVerticalList();
            EnableDebugVerticalList();
        }

        /// <summary>
        /// Appends item.GetId() entries with ids 0 to n-1. For example, id 3 gives 0, 1, 2, while
        /// an id of 0 or below gives none. It never clears the list first.
        /// </summary>
        private void CreateFakeListItems(DebugGridItem item)
        {
            for (int i = 0; i < item.GetId(); i++)
            {
                var newListItem = new DebugListItem();
                newListItem.SetId(i);
                debugVerticalListItems.Add(newListItem);
            }

        }

        /// <summary>
        /// Always sets the normal layout width and shows the list. With no selected item, the list
        /// stays empty.
        /// </summary>
        public void EnableDebugVerticalList()
        {
            addressBookDetailAreaView.changeRightViewLayoutWidthForNormal();
            addressBookDetailAreaView.ShowDebugVerticalList(true);
            if (currentSelectedDebugGridItem != null)
            {
                CreateFakeListItems(currentSelectedDebugGridItem);
                GenerateDebugListItems(debugVerticalListItems, OnComplete);
            }
            
            // Local function used as the completion callback; it only logs.
            void OnComplete()
            {
                Debug.Log("AddressBookDetailAreaDebugVerticalListController:EnableDebugVerticalList  OnComplete");
            }
        }

        /// <summary>
        /// Hides the list, drops the cached entries and clears the rows already in the view.
        /// </summary>
        public void CleanDebugVerticalList()
        {
            addressBookDetailAreaView.ShowDebugVerticalList(false);
            debugVerticalListItems.Clear();
            addressBookDetailAreaView.CleanDebugListContentView();
        }

        /// <summary>
        /// Stops any earlier pass before starting a new one, so two passes cannot add rows for the
        /// same entries at once.
        /// </summary>
        private void GenerateDebugListItems(List<DebugListItem> debugListItems, System.Action completedCallback)
        {
            if (generateDebugVerticalListItemsCoroutine != null)
            {
                StopCoroutine(generateDebugVerticalListItemsCoroutine);
            }

            generateDebugVerticalListItemsCoroutine = DoGenerateDebugListItemsCoroutine(debugVerticalListItems, completedCallback);
            StartCoroutine(generateDebugVerticalListItemsCoroutine);
        }

        /// <summary>
        /// Every row is added and the callback is invoked in the coroutine's first step, before its
        /// single yield. All the work therefore happens in the frame in which StartCoroutine is
        /// called.
        /// </summary>
        IEnumerator DoGenerateDebugListItemsCoroutine(List<DebugListItem> debugListItems, System.Action completedCallback)
        {
            foreach (var item in debugVerticalListItems)
            {
                GameObject newItem = addressBookDetailAreaView.addDebugVerticalListItem(item.GetId().ToString());
                // The view may return null, and a row without the controller component is left
                // without data or a callback.
                if (newItem != null)
                {
                    AddressBookDebugListItemController itemController = newItem.GetComponent<AddressBookDebugListItemController>();
                    if (itemController != null)
                    {
                        itemController.selectedCallback = OnDebugGridItemSelected;
                        itemController.SetItemInfo(item);
                    }
                }
            }

            completedCallback?.Invoke();

            yield return null;
        }

        /// <summary>
        /// Row selection: stores the item and rebuilds the list through SetDebugGridItem, which
        /// sets the same field again.
        /// </summary>
        private void OnDebugGridItemSelected(global::Assets.Themes.VRMeeting.Scripts.Menus.AddressBook.Debug.DebugGridItem item)
        {
            Debug.Log(string.Format("[AddressBookDetailAreaDebugVerticalListController][OnDebugGridItemSelected] Select item {0}", item.GetId()));

            currentSelectedDebugGridItem = item;
            SetDebugGridItem(item); 
        }
    }
}
