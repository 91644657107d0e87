using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Altatro.VFB.UI {
    // Base view of the VFB select uis: a list of selectable items made from one item prefab, and a loading blocker.
    public class VfbSelectUiView : MonoBehaviour {
        [SerializeField]
        protected GameObject itemPrefab;
        [SerializeField]
        protected Transform itemParent;
        [SerializeField]
        protected GameObject loadingBlocker;

        protected List<VfbSingleSelectItemController> selectItems = new List<VfbSingleSelectItemController>();

        public List<VfbSingleSelectItemController> SelectItems { get { return selectItems; } }

        /// <summary>
        /// Replaces any earlier items. A count of zero or less leaves the list empty.
        /// </summary>
        public void GenerateItems(int inCount) {
            ClearItems();
            if (null == itemPrefab) {
                Debug.LogError("[VfbSelectUiView][GenerateItems] No item prefab");
                return;
            }
            for (int i = 0; i < inCount; i++) {
                // Items are parented to itemParent, or to this view when no parent is set.
                GameObject tempItem = Instantiate(itemPrefab, null == itemParent ? transform : itemParent);
                // Activates each copy so items still show when the prefab itself is inactive.
                tempItem.SetActive(true);
                VfbSingleSelectItemController tempController = tempItem.GetComponent<VfbSingleSelectItemController>();
                if (null == tempController) {
                    Debug.LogError("[VfbSelectUiView][GenerateItems] Item prefab has no VfbSingleSelectItemController");
                    Destroy(tempItem);
                    // If the prefab lacks the controller, every copy is destroyed. The list stays
                    // empty and one error is logged per count.
                    continue;
                }
                selectItems.Add(tempController);
            }
        }

        public void ClearItems() {
            for (int i = 0; i < selectItems.Count; i++) {
                // Unity makes destroyed objects compare equal to null, so entries that are already
                // gone are skipped.
                if (null != selectItems[i]) {
                    Destroy(selectItems[i].gameObject);
                }
            }
            // The list is cleared only after the loop, so indices stay valid while the items are
            // destroyed.
            selectItems.Clear();
        }

        public void ShowLoadingBlocker(bool inShow) {
            if (null != loadingBlocker) {
                loadingBlocker.SetActive(inShow);
            }
        }
    }
}
