/*
 * Builds a custom drop-down of GroupDropDownItem entries by cloning an inactive-or-active template
 * next to it, keyed by group index. Items call back here to clear every check icon, to read the
 * object focused in the panel view and, through SilentlySwitchToAnGroupItem, to restore a
 * selection after a failed server update. ClearAllOptions destroys the entries so the list can be
 * built again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.Gizmo3D;
using VRMeeting.PDS.UI;

namespace VRMeeting.PlacedObjects
{
    public class VisibleGroupDropDownList : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI selectedText;
        [SerializeField]
        private GameObject dropDownItemObjTemplate;

        /// <summary>
        /// Created on the first AddDropDownItemObject, so HideCheckIconForAllItems and
        /// SilentlySwitchToAnGroupItem need at least one item added first; adding the same group
        /// index twice throws ArgumentException.
        /// </summary>
        private Dictionary<int, GroupDropDownItem> dropDownItemDict;
        private PlacedObjectsPanelView placedObjectsPanelView;

        public void SetPlacedObjectsPanelView(PlacedObjectsPanelView panelView)
        {
            placedObjectsPanelView = panelView;
        }

        public PlacedObjectInfo GetFocusedPlacedObjectInfo()
        {
            if (placedObjectsPanelView.focusedPlacedObjectInfo != null &&
                placedObjectsPanelView.focusedPlacedObjectInfo.Value != null)
            {
                return placedObjectsPanelView.focusedPlacedObjectInfo.Value;
            }
            return null;
        }

        public void AddDropDownItemObject(string itemText, int groupIndex, int currentSelectedGroupIndex)
        {
            // The clone gets the template's parent and local position, rotation and scale, so it
            // sits where the template does; SetActive(true) shows it whatever the template's own
            // state.
            GameObject itemObj = Instantiate(dropDownItemObjTemplate);
            itemObj.transform.SetParent(dropDownItemObjTemplate.transform.parent);
            itemObj.transform.localPosition = dropDownItemObjTemplate.transform.localPosition;
            itemObj.transform.localRotation = dropDownItemObjTemplate.transform.localRotation;
            itemObj.transform.localScale = dropDownItemObjTemplate.transform.localScale;
            itemObj.SetActive(true);

            GroupDropDownItem groupDropDownItem = itemObj.GetComponent<GroupDropDownItem>();
            if (groupDropDownItem != null)
            {
                groupDropDownItem.SetDropDownList(this);
                groupDropDownItem.SetItemText(itemText);
                groupDropDownItem.SetGroupIndex(groupIndex);
                groupDropDownItem.SetSelectedTextField(selectedText);
                // Only the item whose index equals the current selection starts with its check
                // icon visible.
                groupDropDownItem.ShowHideCheckIcon(currentSelectedGroupIndex == groupIndex);
            }

            if (dropDownItemDict == null)
            {
                dropDownItemDict = new Dictionary<int, GroupDropDownItem>();
            }
            dropDownItemDict.Add(groupIndex, groupDropDownItem);
        }

        public void HideCheckIconForAllItems()
        {
            foreach (var pair in dropDownItemDict)
            {
                pair.Value.ShowHideCheckIcon(false);
            }
        }

        public void SilentlySwitchToAnGroupItem(int groupIndex)
        {
            // The index must have been added; an unknown index throws KeyNotFoundException.
            dropDownItemDict[groupIndex].SilentlySwitchToThisItem();
        }

        public void ClearAllOptions()
        {
            if (dropDownItemDict == null)
            {
                return;
            }

            foreach (var pair in dropDownItemDict)
            {
                // Destroys each entry's GameObject and empties the dictionary, so the same indices
                // can be added again.
                Destroy(pair.Value.gameObject);
            }
            dropDownItemDict.Clear();
        }
    }
}
